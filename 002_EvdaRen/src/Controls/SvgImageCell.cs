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
            this.cachedImage = (SvgCachedImage)null;
            this.nameLabel = (Label)null;
            Grid grid1 = new Grid();
            // 0.25 against 1 star splits the width one fifth to the icon and four fifths to the
            // label.
            ColumnDefinition columnDefinition1 = new ColumnDefinition()
            {
                Width = new GridLength(0.25, GridUnitType.Star)
            };
            ColumnDefinition columnDefinition2 = new ColumnDefinition()
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            };
            grid1.ColumnDefinitions.Add(columnDefinition1);
            grid1.ColumnDefinitions.Add(columnDefinition2);
            SvgCachedImage svgCachedImage = new SvgCachedImage();
            // The SVG is decoded at the 32x32 request measured in device-independent units, not at
            // its own size.
            svgCachedImage.DownsampleToViewSize = true;
            svgCachedImage.DownsampleUseDipUnits = true;
            svgCachedImage.HorizontalOptions = LayoutOptions.Center;
            svgCachedImage.VerticalOptions = LayoutOptions.Center;
            svgCachedImage.HeightRequest = 32.0;
            svgCachedImage.WidthRequest = 32.0;
            svgCachedImage.Margin = new Thickness(10.0);
            svgCachedImage.BitmapOptimizations = new bool?(true);
            this.cachedImage = svgCachedImage;
            Label label = new Label();
            label.HorizontalOptions = LayoutOptions.StartAndExpand;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.TextColor = Color.White;
            this.nameLabel = label;
            Grid.SetColumn((BindableObject)this.cachedImage, 0);
            Grid.SetColumn((BindableObject)this.nameLabel, 1);
            grid1.Children.Add((View)this.cachedImage);
            grid1.Children.Add((View)this.nameLabel);
            this.View = (View)grid1;
        }

        /// <summary>
        /// Values are copied once when the context changes; later changes to ImageSource or Text
        /// are not shown until the next context change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            ((CachedImage)this.cachedImage).Source = (ImageSource)null;
            // Clearing the source first keeps a reused cell from showing the previous row's icon
            // while the new one loads.
            if (this.BindingContext != null)
            {
                ((CachedImage)this.cachedImage).Source = (ImageSource)this.ImageSource;
                this.nameLabel.Text = this.Text;
            }
            base.OnBindingContextChanged();
        }
    }
}
