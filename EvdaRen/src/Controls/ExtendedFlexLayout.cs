/*
 * Builds a FlexLayout's children from a bound collection. Each assignment of ItemsSource clears
 * the children and adds one view per item, created from ItemTemplate with that item as its binding
 * context. The children match the collection only as it was at that assignment. ItemTemplate must
 * be set before a non-empty ItemsSource arrives.
 */
using System.Collections;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    public class ExtendedFlexLayout : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ExtendedFlexLayout), null, BindingMode.TwoWay, null, ItemsSourcePropertyChanged);

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }

            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ExtendedFlexLayout), null, BindingMode.TwoWay);

        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemTemplateProperty);
            }

            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        private static void ItemsSourcePropertyChanged(BindableObject bindable, object oldVal, object newVal)
        {
            IEnumerable items = newVal as IEnumerable;
            ExtendedFlexLayout layout = (ExtendedFlexLayout)bindable;
            // Clearing first means a null or non-enumerable value leaves the layout empty.
            layout.Children.Clear();

            if (items != null)
            {
                foreach (var item in items)
                {
                    layout.Children.Add(layout.CreateChildView(item));
                }
            }
        }

        View CreateChildView(object item)
        {
            // Values set on a DataTemplate are applied to each view it creates, so the new view
            // receives the item as its BindingContext.
            this.ItemTemplate.SetValue(BindableObject.BindingContextProperty, item);
            return (View)this.ItemTemplate.CreateContent();
        }

    }
}
