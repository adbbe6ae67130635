using EvdaRen.Settings;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// A sport ID to its MainSettings.BetPlaceBackgrounds image, or null when the sport has none.
    /// </summary>
    public class BetBackgroundsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (SettingsDictionaryValueConverter.TryGetKey(value, out short sportID)
                && MainSettings.BetPlaceBackgrounds.TryGetValue(sportID, out ImageSource background))
                return background;
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
