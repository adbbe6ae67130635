using Xamarin.Forms;

namespace EvdaRen.Views
{
    public enum PaintMode
    {
        Normal,
        Highlight
    }

    /// <summary>
    /// An item of GroupedItems that paints itself selected or not.
    /// </summary>
    public interface IColorizable
    {
        void Paint(ContentView instance, PaintMode mode);
    }
}
