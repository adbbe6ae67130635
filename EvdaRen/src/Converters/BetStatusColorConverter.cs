using EvdaRen.Settings;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// An event status (short, int or text) to its MainSettings.BetStatusColors colour; unknown or
    /// missing statuses are White, like "no result".
    /// </summary>
    public class BetStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (SettingsDictionaryValueConverter.TryGetKey(value, out short status)
                && MainSettings.BetStatusColors.TryGetValue(status, out Color color))
                return color;
            return Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
