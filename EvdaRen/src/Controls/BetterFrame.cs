/*
 * Adds a two-way bindable BorderThickness to Frame, defaulting to zero on every side; this class
 * only stores the value.
 */
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    public class BetterFrame : Frame
    {
        public BetterFrame()
        { }

        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public static BindableProperty BorderThicknessProperty = BindableProperty.Create("BorderThickness", typeof(Thickness), typeof(BetterFrame), new Thickness(0), BindingMode.TwoWay);
    }
}
