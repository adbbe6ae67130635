/*
 * A WebView holding Uri and UriScript strings and a single string callback, which InvokeAction
 * forwards data to until Cleanup clears it.
 */
using System;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    public class HybridWebView : WebView
    {
        private Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(HybridWebView), null);
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public static readonly BindableProperty UriScriptProperty = BindableProperty.Create("UriScript", typeof(string), typeof(HybridWebView), null);
        public string UriScript
        {
            get { return (string)GetValue(UriScriptProperty); }
            set { SetValue(UriScriptProperty, value); }
        }

        /// <summary>
        /// Replaces any earlier callback; only one is held at a time.
        /// </summary>
        public void RegisterAction(Action<string> callback) => this.action = callback;

        public void Cleanup() => this.action = null;

        public void InvokeAction(string data)
        {
            // Calls made after Cleanup, or with null data, do nothing.
            if (this.action == null || data == null)
                return;
            this.action(data);
        }
    }
}
