/*
 * Checks how GroupedItems keeps its selection when Items is replaced. It uses a test item that
 * records the last PaintMode it was given, so the painting can be read back afterwards.
 */
using EvdaRen.Controls;
using EvdaRen.Views;
using Xamarin.Forms;
using Xunit;

namespace EvdaRen.Tests
{
    /// <summary>
    /// GroupedItems, the row of the bottom bar and of a match's odds.
    /// </summary>
    public class ControlTests
    {
        /// <summary>An item that keeps how GroupedItems last painted it.</summary>
        class Item : ContentView, IColorizable
        {
            /// <summary>
            /// Stays null until GroupedItems paints the item, so the NotEqual check on items[0]
            /// also passes for an item that was never painted.
            /// </summary>
            public PaintMode? Mode;
            public void Paint(ContentView instance, PaintMode mode) => ((Item)instance).Mode = mode;
        }

        static ContentView[] Items(int count)
        {
            var items = new ContentView[count];
            for (int i = 0; i < count; i++) items[i] = new Item();
            return items;
        }

        [Fact]
        public void GroupedItems_NewItemsHighlightTheSelectedOneAndTakeShorterEmptyOrNoArrays()
        {
            var group = new GroupedItems { Items = Items(3) };
            // Index 1 is selected before the second array is assigned, so the selection must carry
            // over and be applied to the new items: items[1] is highlighted and items[0] is not.
            group.SelectedIndex = 1;
            var items = Items(3);
            group.Items = items;
            Assert.NotEqual(PaintMode.Highlight, ((Item)items[0]).Mode);
            Assert.Equal(PaintMode.Highlight, ((Item)items[1]).Mode);

            // With index 2 selected, a two-item array, an empty array and null are assigned in
            // turn; none of them may throw or reset the index, which stays 2.
            group.SelectedIndex = 2;
            group.Items = Items(2);
            group.Items = new ContentView[0];
            group.Items = null;
            Assert.Equal(2, group.SelectedIndex);
        }
    }
}
