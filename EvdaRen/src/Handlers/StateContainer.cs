/*
 * Switches a view's content to match a bound State. Each StateCondition pairs a state with
 * content, written as XAML children through the ContentProperty attribute, and every change of
 * State calls ShowState.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    /// <summary>
    /// Shows the content of the condition whose State names the current State.
    /// </summary>
    [ContentProperty(nameof(Conditions))]
    public class StateContainer : ContentView
    {
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(object),
            typeof(StateContainer), null, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => ((StateContainer)bindable).ShowState());

        public object State
        {
            get => GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public List<StateCondition> Conditions { get; set; } = new List<StateCondition>();

        private void ShowState()
        {
            // States are compared by their ToString text, so States.Loading matches a condition
            // whose State is the string "Loading". When nothing matches, Content becomes null.
            Device.BeginInvokeOnMainThread(() =>
                Content = Conditions.FirstOrDefault(c => c.State?.ToString() == State?.ToString())?.Content);
        }
    }
}
