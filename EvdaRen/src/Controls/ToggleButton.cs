/*
 * Draws an odds value as a bordered label whose background ApplyColor picks from a private
 * highlight flag and two colour properties. A tap on the view runs Command with CommandParameter,
 * both read at tap time. The flag changes only through Paint, which the grouping container calls
 * with the item. A change to either colour re-runs ApplyColor, so a new colour shows at once if it
 * applies to the current state.
 */
using EvdaRen.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    /// <summary>
    /// Item of GroupedItems showing one odds value. The background is NormalColor, or
    /// HighlightColor while GroupedItems paints it Highlight.
    /// </summary>
    public class ToggleButton : ContentView, IColorizable
    {
        /// <summary>
        /// Runs on every tap with CommandParameter. GroupedItems only selects and repaints the
        /// tapped item, so the button executes its own command.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(ToggleButton), null, BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// This value is passed unchanged to both CanExecute and Execute, and null is accepted.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object),
            typeof(ToggleButton), null, BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(ToggleButton), string.Empty, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(ToggleButton.OnTextChanged), null, null, null);
        public static readonly BindableProperty HighlightColorProperty = BindableProperty.Create(nameof(HighlightColor), typeof(Color),
            typeof(ToggleButton), Color.FromHex("#FFEE00"), BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(ToggleButton.OnColorChanged), null, null, null);
        public static readonly BindableProperty NormalColorProperty = BindableProperty.Create(nameof(NormalColor), typeof(Color),
            typeof(ToggleButton), Color.White, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(ToggleButton.OnColorChanged), null, null, null);

        /// <summary>
        /// The frame draws the background and border and holds the label as its only content.
        /// </summary>
        private readonly Frame _frame;
        private readonly Label _label;
        /// <summary>
        /// This stays false until Paint is called with Highlight, so a new button starts in
        /// NormalColor.
        /// </summary>
        private bool _isHighlighted;

        public ICommand Command
        {
            get => (ICommand)this.GetValue(ToggleButton.CommandProperty);
            set => this.SetValue(ToggleButton.CommandProperty, value);
        }

        public object CommandParameter
        {
            get => this.GetValue(ToggleButton.CommandParameterProperty);
            set => this.SetValue(ToggleButton.CommandParameterProperty, value);
        }

        public string Text
        {
            get => (string)this.GetValue(ToggleButton.TextProperty);
            set => this.SetValue(ToggleButton.TextProperty, value);
        }

        public Color HighlightColor
        {
            get => (Color)this.GetValue(ToggleButton.HighlightColorProperty);
            set => this.SetValue(ToggleButton.HighlightColorProperty, value);
        }

        public Color NormalColor
        {
            get => (Color)this.GetValue(ToggleButton.NormalColorProperty);
            set => this.SetValue(ToggleButton.NormalColorProperty, value);
        }

        /// <summary>
        /// The label and frame are built once here; later property changes only update these two
        /// objects.
        /// </summary>
        public ToggleButton()
        {
            // Text colour and size are fixed here and are not bindable; only Text reaches the
            // label later, through OnTextChanged.
            this._label = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = Color.FromHex("#002857"),
                LineBreakMode = LineBreakMode.NoWrap,
                Text = this.Text
            };
            // ApplyColor changes this frame's background, so highlighting recolours the rounded
            // box inside its margin, not the whole view.
            this._frame = new Frame()
            {
                Padding = new Thickness(0),
                Margin = new Thickness(2, 6),
                CornerRadius = 4,
                HasShadow = false,
                BorderColor = Color.FromHex("#DDDDDD"),
                BackgroundColor = this.NormalColor,
                // Taps pass through to this view, where GroupedItems adds its own recognizer next
                // to the one below.
                InputTransparent = true,
                Content = this._label
            };
            this.Content = this._frame;

            // Added before GroupedItems adds its recognizer, so the command runs first; both fire
            // on the same tap.
            this.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(this.OnTapped)
            });
        }

        private void OnTapped()
        {
            // Both values are read at tap time, so a binding that changed after construction is
            // the one used.
            ICommand command = this.Command;
            object parameter = this.CommandParameter;
            // A typed command refuses a parameter of another type through CanExecute.
            if (command == null || !command.CanExecute(parameter))
                return;
            command.Execute(parameter);
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ToggleButton button = (ToggleButton)bindable;
            // A null Text leaves the label empty.
            button._label.Text = newValue as string;
        }

        private static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ToggleButton button = (ToggleButton)bindable;
            // Both colour properties share this callback; changing the colour that is not in use
            // reassigns the same background.
            button.ApplyColor();
        }

        private void ApplyColor()
        {
            // After construction, this is the only place the background is set, so Paint and both
            // colour callbacks follow one rule.
            this._frame.BackgroundColor = this._isHighlighted ? this.HighlightColor : this.NormalColor;
        }

        /// <summary>
        /// The instance argument, not this, is painted, as GroupedItems passes the item itself.
        /// </summary>
        public void Paint(ContentView instance, PaintMode mode)
        {
            // Anything other than a ToggleButton, including null, is ignored.
            if (!(instance is ToggleButton button))
                return;

            // Every mode other than Highlight clears the flag and falls back to NormalColor.
            button._isHighlighted = mode == PaintMode.Highlight;
            button.ApplyColor();
        }
    }
}
