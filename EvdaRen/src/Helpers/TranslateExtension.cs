/*
 * XAML markup extension that looks up the Text key in the AppResources set for the culture named
 * by the "Language" app property. When no string is found, it falls back to the key itself.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Helpers
{
    // класс-расширение перевода для XAML
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// The resource manager is built once, on first lookup, and shared by all instances.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(()=> new ResourceManager(ResourceId, IntrospectionExtensions.GetTypeInfo(typeof(TranslateExtension)).Assembly));

        private const string ResourceId = "EvdaRen.Resources.AppResources";

        public string Text { get; set; }
        CultureInfo ci = null;

        public TranslateExtension()
        {
            ci = new CultureInfo(Application.Current.Properties["Language"] as string);
        }
                
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            // The culture is rebuilt when its two-letter code differs from the stored language, so
            // a language change is seen by the next lookup.
            if (ci.TwoLetterISOLanguageName != Application.Current.Properties["Language"] as string)
            {
                ci = new CultureInfo(Application.Current.Properties["Language"] as string);
            }

            string translation = ResMgr.Value.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
