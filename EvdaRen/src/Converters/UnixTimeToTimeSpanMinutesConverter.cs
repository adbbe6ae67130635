/*
 * Turns a bound count of seconds into a label of whole minutes with an apostrophe, for one-way
 * XAML bindings, since ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Live elapsed seconds to whole minutes, as LiveBetPlaceViewModel does: 2730 gives "45'".
    /// Null gives "".
    /// </summary>
    public class UnixTimeToTimeSpanMinutesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            // Strings are parsed with the invariant culture, so "90.5" reads as 90.5 seconds
            // whatever the phone's culture.
            double seconds = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // The cast truncates rather than rounds: 119 seconds is 1.98 minutes and gives "1'",
            // not "2'".
            return ((int)TimeSpan.FromSeconds(seconds).TotalMinutes).ToString(CultureInfo.InvariantCulture) + "'";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
