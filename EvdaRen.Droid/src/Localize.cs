using System.Globalization;
using System.Threading;
using EvdaRen.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(Localize))]
namespace EvdaRen.Droid
{
    /// <summary>
    /// Android localization: the phone's locale, and applying a culture to the app's threads.
    /// </summary>
    public class Localize : ILocalize
    {
        public void SetLocale(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Threads started later (tasks, timers) get it too.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            // Java names locales like "fr_FR", .NET like "fr-FR".
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // .NET does not know this language/country pair: fall back to the language alone.
                try
                {
                    return new CultureInfo(androidLocale.Language);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }
    }
}
