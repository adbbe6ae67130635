/*
 * Builds a tab strip from the bound items. Each change to ItemsSource turns the items into texts,
 * and when they differ from the current tabs, BuildTabs recreates one label per text in a
 * star-sized grid column and re-adds the bar. A tap sets SelectedItemIndex, whose change callback
 * calls UpdateBar to move or hide the bar. The colour and font callbacks only patch labels that
 * already exist, and BuildTabs reads the current values, so the order in which properties are set
 * does not matter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    /// <summary>
    /// Row of equal-width tab labels built from ItemsSource; the tab at SelectedItemIndex is
    /// underlined with a BarColor bar. Tapping a tab selects it unless the view is disabled.
    /// </summary>
    public class RibbonView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RibbonView), null,
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(RibbonView.OnItemsSourceChanged), null, null, null);
        /// <summary>
        /// TwoWay by default so a tap is written back to the bound index.
        /// </summary>
        public static readonly BindableProperty SelectedItemIndexProperty = BindableProperty.Create(nameof(SelectedItemIndex), typeof(int), typeof(RibbonView), 0,
            BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(RibbonView.OnSelectedItemIndexChanged), null, null, null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RibbonView), Color.White,
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(RibbonView.OnTextAppearanceChanged), null, null, null);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RibbonView), 14.0,
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(RibbonView.OnTextAppearanceChanged), null, null, null);
        public static readonly BindableProperty BarColorProperty = BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(RibbonView), Color.FromHex("#FFEE00"),
            BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(RibbonView.OnBarColorChanged), null, null, null);

        /// <summary>
        /// Row 0 holds the tab labels and row 1 the bar; the columns are replaced on every rebuild.
        /// </summary>
        private readonly Grid _tabsGrid;
        private readonly BoxView _bar;
        /// <summary>
        /// Kept in grid-column order, so a label's position in this list is its tab index;
        /// OnItemsSourceChanged compares against these labels' texts.
        /// </summary>
        private readonly List<Label> _tabs = new List<Label>();

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)this.GetValue(RibbonView.ItemsSourceProperty);
            set => this.SetValue(RibbonView.ItemsSourceProperty, value);
        }

        public int SelectedItemIndex
        {
            get => (int)this.GetValue(RibbonView.SelectedItemIndexProperty);
            set => this.SetValue(RibbonView.SelectedItemIndexProperty, value);
        }

        public Color TextColor
        {
            get => (Color)this.GetValue(RibbonView.TextColorProperty);
            set => this.SetValue(RibbonView.TextColorProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)this.GetValue(RibbonView.FontSizeProperty);
            set => this.SetValue(RibbonView.FontSizeProperty, value);
        }

        public Color BarColor
        {
            get => (Color)this.GetValue(RibbonView.BarColorProperty);
            set => this.SetValue(RibbonView.BarColorProperty, value);
        }

        public RibbonView()
        {
            this._tabsGrid = new Grid()
            {
                ColumnSpacing = 0.0,
                RowSpacing = 0.0
            };
            this._tabsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // This fixed 3-unit row matches the bar's HeightRequest, so the strip keeps its height
            // even while the bar is hidden.
            this._tabsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3.0) });

            // A single bar is reused across rebuilds and stays hidden until UpdateBar finds the
            // selected index within the tabs.
            this._bar = new BoxView()
            {
                Color = this.BarColor,
                HeightRequest = 3.0,
                IsVisible = false
            };
            Grid.SetRow(this._bar, 1);

            this.Content = this._tabsGrid;
        }

        /// <summary>
        /// Rebuilds the tabs only when the texts differ, since a view model may hand out a new
        /// list with the same tabs on every read.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            RibbonView ribbon = (RibbonView)bindable;
            // Null items become empty texts and a null source becomes no texts; for example, {
            // "Live", null } gives "Live" and "".
            List<string> texts = newValue is IEnumerable items
                ? items.Cast<object>().Select(item => item?.ToString() ?? string.Empty).ToList()
                : new List<string>();

            // This is also true when both lists are empty, so clearing a view that has no tabs
            // does nothing.
            if (texts.SequenceEqual(ribbon._tabs.Select(tab => tab.Text)))
                return;

            ribbon.BuildTabs(texts);
        }

        private void BuildTabs(List<string> texts)
        {
            // Clearing Children also removes the bar, which is added back after the tabs.
            this._tabsGrid.Children.Clear();
            this._tabsGrid.ColumnDefinitions.Clear();
            this._tabs.Clear();

            for (int index = 0; index < texts.Count; ++index)
            {
                // One star column per tab, so every tab takes the same width.
                this._tabsGrid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1.0, GridUnitType.Star)
                });

                Label tab = new Label()
                {
                    Text = texts[index],
                    TextColor = this.TextColor,
                    FontSize = this.FontSize,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Padding = new Thickness(5, 8)
                };
                // The copy is needed for the closure: a for loop shares one variable across
                // iterations, so capturing index would give every tab texts.Count.
                int tabIndex = index;
                tab.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() => this.OnTabTapped(tabIndex))
                });
                Grid.SetColumn(tab, index);
                this._tabsGrid.Children.Add(tab);
                this._tabs.Add(tab);
            }

            // The bar is added last, in row 1, so it sits under whichever column UpdateBar gives
            // it.
            this._tabsGrid.Children.Add(this._bar);
            // This call is needed because the index may have been set before any tabs existed, or
            // may now fall outside a shorter list.
            this.UpdateBar();
        }

        private void OnTabTapped(int index)
        {
            // IsEnabled="False" makes the tabs show the bound index only.
            if (!this.IsEnabled)
                return;
            // Setting the bindable property makes OnSelectedItemIndexChanged move the bar, and the
            // TwoWay binding carries the index back.
            this.SelectedItemIndex = index;
        }

        /// <summary>
        /// Moves the bar under the selected tab; an index outside the tabs hides it.
        /// </summary>
        private void UpdateBar()
        {
            int index = this.SelectedItemIndex;
            // With 3 tabs, an index of 3 or -1 hides the bar, and an index of 1 puts it under the
            // second tab.
            if (index < 0 || index >= this._tabs.Count)
            {
                this._bar.IsVisible = false;
                return;
            }
            Grid.SetColumn(this._bar, index);
            this._bar.IsVisible = true;
        }

        private static void OnSelectedItemIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RibbonView)bindable).UpdateBar();
        }

        private static void OnTextAppearanceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            RibbonView ribbon = (RibbonView)bindable;
            // Both appearance properties share this callback, so either change reapplies both
            // colour and size to every existing tab.
            foreach (Label tab in ribbon._tabs)
            {
                tab.TextColor = ribbon.TextColor;
                tab.FontSize = ribbon.FontSize;
            }
        }

        private static void OnBarColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            RibbonView ribbon = (RibbonView)bindable;
            // The bar object survives rebuilds, so setting its colour here once is enough.
            ribbon._bar.Color = ribbon.BarColor;
        }
    }
}
