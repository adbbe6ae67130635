/*
 * A list cell showing a 32-by-32 SVG icon beside a white label in a two-column grid. The views are
 * built once in the constructor. On each binding-context change the image source is cleared, then
 * ImageSource and Text are copied into the image and label if a context is present. The bindable
 * properties are read only at that moment, so setting them later does not update the views.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    internal class SvgImageCell : ViewCell
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            propertyName: nameof(ImageSource),
            returnType: typeof(string),
            declaringType: typeof(SvgImageCell),
            defaultValue: null);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(SvgImageCell),
            defaultValue: null);

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private readonly SvgCachedImage cachedImage;
        private readonly Label nameLabel;

        public SvgImageCell()
        {
            this.cachedImage = null;
            this.nameLabel = null;
            Grid grid = new Grid();
            // The icon column gets a quarter of the text column's share: with 250 units free, 0.25
            // and 1 star give 50 and 200.
            ColumnDefinition iconColumn = new ColumnDefinition()
            {
                Width = new GridLength(0.25, GridUnitType.Star)
            };
            ColumnDefinition textColumn = new ColumnDefinition()
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            };
            grid.ColumnDefinitions.Add(iconColumn);
            grid.ColumnDefinitions.Add(textColumn);
            SvgCachedImage svgCachedImage = new SvgCachedImage();
            // Downsampling to the 32-unit request, measured in device-independent units, keeps the
            // decoded bitmap at its displayed size.
            svgCachedImage.DownsampleToViewSize = true;
            svgCachedImage.DownsampleUseDipUnits = true;
            svgCachedImage.HorizontalOptions = LayoutOptions.Center;
            svgCachedImage.VerticalOptions = LayoutOptions.Center;
            svgCachedImage.HeightRequest = 32.0;
            svgCachedImage.WidthRequest = 32.0;
            svgCachedImage.Margin = new Thickness(10.0);
            svgCachedImage.BitmapOptimizations = true;
            this.cachedImage = svgCachedImage;
            Label label = new Label();
            label.HorizontalOptions = LayoutOptions.StartAndExpand;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.TextColor = Color.White;
            this.nameLabel = label;
            Grid.SetColumn(this.cachedImage, 0);
            Grid.SetColumn(this.nameLabel, 1);
            grid.Children.Add(this.cachedImage);
            grid.Children.Add(this.nameLabel);
            this.View = grid;
        }

        protected override void OnBindingContextChanged()
        {
            ((CachedImage)this.cachedImage).Source = null;
            if (this.BindingContext != null)
            {
                ((CachedImage)this.cachedImage).Source = this.ImageSource;
                this.nameLabel.Text = this.Text;
            }
            base.OnBindingContextChanged();
        }
    }
}
