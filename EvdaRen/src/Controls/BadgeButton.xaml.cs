/*
 * Shows an icon, a text label and a counter inside a frame. Its bindable properties push changes
 * into the named XAML elements through static change callbacks. The constructor copies the
 * property defaults into those elements once, because the callbacks only fire on later changes.
 * Paint switches between a normal and a highlight look by swapping the label colour and the string
 * map given to the icon image. It then assigns the image path again so the icon reloads with that
 * map.
 */
using EvdaRen.Helpers;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

using FFImageLoading.Forms;

using EvdaRen.Resources;
using EvdaRen.Views;


namespace EvdaRen.Controls
{
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class BadgeButton : ContentView, IColorizable
	{
		/// <summary>
		/// Path of the icon; its change callback reloads the icon with SvgDictNormal, never the
		/// highlight map.
		/// </summary>
		public static readonly BindableProperty ImageSourceProperty =
			BindableProperty.Create(nameof(ImageSource),
									typeof(string),
									typeof(BadgeButton),
									defaultValue: null,
									BindingMode.TwoWay,
									propertyChanged: OnImageSourceChanged);

		/// <summary>
		/// Hex colour text for Color.FromHex, such as the default "#ffd700". It has no change
		/// callback, so a new value shows only on the next Paint in highlight mode.
		/// </summary>
		public static readonly BindableProperty BadgeHighlightColorStringProperty =
			BindableProperty.Create(nameof(BadgeHighlightColorString),
									typeof(string),
									typeof(BadgeButton),
									defaultValue: "#ffd700",
									BindingMode.TwoWay
								   );

		/// <summary>
		/// Hex text for the label's normal colour, read by the constructor and by Paint in normal
		/// mode; later changes wait for the next Paint.
		/// </summary>
		public static readonly BindableProperty BadgeNormalColorStringProperty =
			BindableProperty.Create(nameof(BadgeNormalColorString),
									typeof(string),
									typeof(BadgeButton),
									defaultValue: "#ffffff",
									BindingMode.TwoWay
								   );

		/// <summary>
		/// Read only by the constructor; with no change callback, later assignments do not reach
		/// BadgeFrame.
		/// </summary>
		public static readonly BindableProperty BadgeBackgroundColorProperty =
			BindableProperty.Create(nameof(BadgeBackgroundColor),
									typeof(Color),
									typeof(BadgeButton),
									defaultValue: Color.FromHex("#DC143C"),
									BindingMode.TwoWay
								   );

		public static readonly BindableProperty BadgeTextProperty =
			BindableProperty.Create(nameof(BadgeText),
									typeof(string),
									typeof(BadgeButton),
									defaultValue: string.Empty,
									BindingMode.TwoWay,
									propertyChanged: OnBadgeTextChanged);

		/// <summary>
		/// Kept as a string so non-numeric values such as the default "-" can be shown.
		/// </summary>
		public static readonly BindableProperty BadgeCounterValueProperty =
			BindableProperty.Create(nameof(BadgeCounterValue),
									typeof(string),
									typeof(BadgeButton),
									defaultValue: "-",
									BindingMode.TwoWay,
									propertyChanged: OnBadgeCounterValueChanged);

		/// <summary>
		/// Its callback sets BadgeFrame.IsVisible; the default true shows the frame.
		/// </summary>
		public static readonly BindableProperty BadgeCounterVisibleProperty =
			BindableProperty.Create(nameof(BadgeCounterVisible),
									typeof(bool),
									typeof(BadgeButton),
									defaultValue: true,
									BindingMode.TwoWay,
									propertyChanged: OnBadgeCounterVisibilityChanged);

		/// <summary>
		/// String replacements handed to the icon image by Paint in highlight mode; a null map is
		/// passed through unchanged.
		/// </summary>
		public static readonly BindableProperty SvgDictHighlightProperty =
			BindableProperty.Create(nameof(SvgDictHighlight),
									typeof(Dictionary<string, string>),
									typeof(BadgeButton),
									defaultValue: null,
									BindingMode.TwoWay
								   );

		/// <summary>
		/// Replacements used by Paint in normal mode and whenever ImageSource changes.
		/// </summary>
		public static readonly BindableProperty SvgDictNormalProperty =
			BindableProperty.Create(nameof(SvgDictNormal),
									typeof(Dictionary<string, string>),
									typeof(BadgeButton),
									defaultValue: null,
									BindingMode.TwoWay
								   );

		public string BadgeHighlightColorString
        {
			get
            {
				return ((string)GetValue(BadgeHighlightColorStringProperty));
			}
			set
            {
				SetValue(BadgeHighlightColorStringProperty, value);
			}
        }

		public string BadgeNormalColorString
        {
			get
			{
				return ((string)GetValue(BadgeNormalColorStringProperty));
			}
			set
			{
				SetValue(BadgeNormalColorStringProperty, value);
			}
		}

		public Color BadgeBackgroundColor
		{
			get
			{
				return ((Color)GetValue(BadgeBackgroundColorProperty));
			}
			set
			{
				SetValue(BadgeBackgroundColorProperty, value);
			}
		}

		public string ImageSource
        {
			get
            {
				return ((string)GetValue(ImageSourceProperty));
            }
			set
            {
				SetValue(ImageSourceProperty, value);
            }
        }

		public string BadgeText
		{
			get
			{
				return ((string)GetValue(BadgeTextProperty));
			}
			set
			{
				SetValue(BadgeTextProperty, value);
			}
		}

		public string BadgeCounterValue
		{
			get
			{
				return ((string)GetValue(BadgeCounterValueProperty));
			}
			set
			{
				SetValue(BadgeCounterValueProperty, value);
			}
		}

		public bool BadgeCounterVisible
		{
			get
			{
				return ((bool)GetValue(BadgeCounterVisibleProperty));
			}
			set
			{
				SetValue(BadgeCounterVisibleProperty, value);
			}
		}

		public Dictionary<string, string> SvgDictHighlight
		{
			get 
			{ 
				return ((Dictionary<string, string>)GetValue(SvgDictHighlightProperty));
			}
			set
			{
				SetValue(SvgDictHighlightProperty, value);
			}
		}

		public Dictionary<string, string> SvgDictNormal
		{
			get
			{
				return ((Dictionary<string, string>)GetValue(SvgDictNormalProperty));
			}
			set
			{
				SetValue(SvgDictNormalProperty, value);
			}
		}

		public BadgeButton()
		{
			InitializeComponent();
			// Values set in XAML or by bindings on a BadgeButton are applied only after this
			// constructor returns. These lines therefore copy the defaults: frame visible, default
			// background, normal text colour, empty text and "-" as the counter.
			BadgeFrame.IsVisible = BadgeCounterVisible;
			BadgeFrame.BackgroundColor = BadgeBackgroundColor;
			BadgeTextLabel.TextColor = Color.FromHex(BadgeNormalColorString);
			BadgeTextLabel.Text = BadgeText;
			BadgeCounterLabel.Text = BadgeCounterValue;
		}

		private static void OnImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue != oldValue)
			{
				BadgeButton badgeButton = bindable as BadgeButton;
				// The map is set before Source so that the load started by Source uses it. This
				// puts the icon back to its normal look even after a highlight Paint, while the
				// label keeps its current colour.
				badgeButton.BadgeIconImage.ReplaceStringMap = badgeButton.SvgDictNormal;
				badgeButton.BadgeIconImage.Source = badgeButton.ImageSource;
			}
		}

		private static void OnBadgeCounterValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue != oldValue)
			{
				BadgeButton badgeButton = bindable as BadgeButton;
				// A null counter value empties the label.
				badgeButton.BadgeCounterLabel.Text = newValue?.ToString();
			}
		}

		private static void OnBadgeCounterVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue is bool)
			{
				if (newValue != oldValue)
				{
					BadgeButton badgeButton = bindable as BadgeButton;
					// The is-bool check above guarantees this unboxing cast succeeds.
					badgeButton.BadgeFrame.IsVisible = (bool)newValue;
				}
			}
		}

		private static void OnBadgeTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue != oldValue)
			{
				BadgeButton badgeButton = bindable as BadgeButton;
				// Null text empties the label.
				badgeButton.BadgeTextLabel.Text = newValue?.ToString();
			}
		}

		/// <summary>
		/// Styles the view passed in rather than this, so callers hand over the button to repaint;
		/// a mode other than the two cases changes nothing.
		/// </summary>
		public void Paint(ContentView instance, PaintMode mode)
        {
			BadgeButton badge = instance as BadgeButton;

			switch (mode)
			{
				case PaintMode.Highlight:
					badge.BadgeTextLabel.TextColor = Color.FromHex(badge.BadgeHighlightColorString);
					badge.BadgeIconImage.ReplaceStringMap = badge.SvgDictHighlight;
					// Assigning the path again converts it to a new ImageSource, so the icon
					// reloads with the map set just above.
					badge.BadgeIconImage.Source = badge.ImageSource;
					break;
				case PaintMode.Normal:
					badge.BadgeTextLabel.TextColor = Color.FromHex(badge.BadgeNormalColorString);
					badge.BadgeIconImage.ReplaceStringMap = badge.SvgDictNormal;
					badge.BadgeIconImage.Source = badge.ImageSource;
					break;
			}
		}
	}
}
