// Stand-in for Plugin.GridViewControl (no registry here serves it): a grid that shows ItemsSource
// through ItemTemplate in wrapping cells and sets SelectedItem when a cell is tapped.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Plugin.GridViewControl.Common
{
    public class GridViewXamlCell : ContentView
    {
    }

    public class GridView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(GridView), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
            typeof(object), typeof(GridView), null, BindingMode.TwoWay);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public double MinItemWidth { get; set; }
        public double RowHeight { get; set; }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (GridView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= grid.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += grid.OnItemsChanged;
            grid.Fill();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Fill();

        private void Fill()
        {
            var cells = new FlexLayout { Wrap = FlexWrap.Wrap };
            if (ItemsSource != null && ItemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    var cell = (View)ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    cell.WidthRequest = MinItemWidth;
                    cell.HeightRequest = RowHeight;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => SelectedItem = item;
                    cell.GestureRecognizers.Add(tap);
                    cells.Children.Add(cell);
                }
            }
            Content = new ScrollView { Content = cells };
        }
    }
}
