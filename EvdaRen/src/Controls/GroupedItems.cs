/*
 * Lays out a bound array of ContentViews as equal-width columns of one grid, tracks which one is
 * selected, and paints items through IColorizable. Setting Items rebuilds the grid, gives each
 * item a tap handler, and repaints the item at SelectedIndex. A tap sets SelectedIndex to that
 * item's position and then runs Command with CommandParameter. Changing SelectedIndex paints the
 * old item Normal and the new one Highlight, and a negative index paints every item Normal.
 * IsToggled switches the selected item between Highlight and Normal.
 */
using EvdaRen.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    public class GroupedItems : ContentView
    {
        /// <summary>
        /// Defaults to false; OnToggleSwitched runs only when the value actually changes.
        /// </summary>
        public static BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(GroupedItems), false,
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(GroupedItems.OnToggleSwitched));
        public static BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(ContentView[]), typeof(GroupedItems), null,
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(GroupedItems.OnItemsChanged), null, null, null);
        /// <summary>
        /// Defaults to 0, so the first item is highlighted once Items is first set; a negative
        /// value means no selection.
        /// </summary>
        public static BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(GroupedItems), 0,
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(GroupedItems.OnSelectedIndexChanged), null, null, null);
        public static BindableProperty ToggledColorProperty = BindableProperty.Create(nameof(ToggledColor), typeof(Color), typeof(GroupedItems), Color.Gray,
            BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// Executed after every tap, once SelectedIndex has been updated; when it is null the tap
        /// only changes the selection.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(BadgeButton), null, BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object),
            typeof(BadgeButton), null, BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// Created once in the constructor and refilled by OnItemsChanged; it becomes Content only
        /// after Items is set to a non-null array.
        /// </summary>
        private Grid _itemsGrid;

        public bool IsToggled
        {
            get => (bool)this.GetValue(GroupedItems.IsToggledProperty);
            set => this.SetValue(GroupedItems.IsToggledProperty, value);
        }

        public ContentView[] Items
        {
            get => (ContentView[])this.GetValue(GroupedItems.ItemsProperty);
            set => this.SetValue(GroupedItems.ItemsProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)this.GetValue(GroupedItems.SelectedIndexProperty);
            set => this.SetValue(GroupedItems.SelectedIndexProperty, value);
        }

        public Color ToggledColor
        {
            get => (Color)this.GetValue(GroupedItems.ToggledColorProperty);
            set => this.SetValue(GroupedItems.ToggledColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)this.GetValue(GroupedItems.CommandProperty);
            set => this.SetValue(GroupedItems.CommandProperty, value);
        }

        public object CommandParameter
        {
            get => this.GetValue(GroupedItems.CommandParameterProperty);
            set => this.SetValue(GroupedItems.CommandParameterProperty, value);
        }

        public GroupedItems()
        {
            // Zero spacing lets the star columns split the full width with no gaps between items.
            this._itemsGrid = new Grid()
            {
                ColumnSpacing = 0.0,
                RowSpacing = 0.0
            };
        }

        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GroupedItems group = (GroupedItems)bindable;
            if (oldValue == newValue)
                return;
            // Both children and columns are cleared, so a new array never inherits column
            // definitions from the previous one.
            group._itemsGrid.Children.Clear();
            group._itemsGrid.ColumnDefinitions.Clear();
            // Null leaves the row empty.
            if (newValue == null)
                return;
            int column = 0;
            // Array order gives column order: three items get columns 0, 1 and 2, each a third of
            // the width.
            foreach (ContentView current in (System.Collections.IList)newValue)
            {
                group._itemsGrid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1.0, GridUnitType.Star)
                });
                group._itemsGrid.Children.Add(current);
                // Children were just cleared and filled in order, so Children[column] is current.
                group._itemsGrid.Children[column].GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                              {
                                // The selection is updated before Command runs, so the command
                                // already sees the new SelectedIndex.
                                OnSelectedView(group, current);
                                if (group.Command == null)
                                    return;
                                group.Command.Execute(group.CommandParameter);
                                })
                });
                Grid.SetColumn(current, column);
                ++column;
            }
            group.Content = group._itemsGrid;
            // Paints the item at SelectedIndex Highlight, without changing SelectedIndex itself; an
            // index past the new array's end highlights nothing.
            GroupedItems.OnSelectedIndexChanged(group, -1, group.SelectedIndex < group.Items.Length ? group.SelectedIndex : -1);
        }

        private static void OnSelectedView(BindableObject bindable, ContentView current)
        {
            GroupedItems group = (GroupedItems)bindable;
            // FindIndex compares by reference; a view not in the current Items yields -1, which
            // clears every highlight.
            group.SelectedIndex = Array.FindIndex(group.Items, x => x == current);
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GroupedItems group = (GroupedItems)bindable;
            // An oldValue of -1, as OnItemsChanged passes, skips painting anything Normal.
            if ((int)oldValue > -1)
            {
                ContentView item = group.Items[(int)oldValue];
                (item as IColorizable)?.Paint(item, PaintMode.Normal);
            }
            if ((int)newValue > -1)
            {
                ContentView item = group.Items[(int)newValue];
                (item as IColorizable)?.Paint(item, PaintMode.Highlight);
            }
            // A non-negative index is finished here; a negative one falls through and paints all
            // items Normal.
            if ((int)newValue >= 0)
                return;
            for (int index = 0; index < group.Items.Length; ++index)
            {
                ContentView item = group.Items[index];
                (item as IColorizable)?.Paint(item, PaintMode.Normal);
            }
        }

        private static void OnToggleSwitched(BindableObject bindable, object oldValue, object newValue)
        {
            GroupedItems group = (GroupedItems)bindable;
            // With no selection there is no item to repaint.
            if (group.SelectedIndex <= -1)
                return;
            if ((bool)newValue)
            {
                ContentView item = group.Items[group.SelectedIndex];
                (item as IColorizable)?.Paint(item, PaintMode.Highlight);
            }
            else
            {
                ContentView item = group.Items[group.SelectedIndex];
                (item as IColorizable)?.Paint(item, PaintMode.Normal);
            }
        }
    }
}
