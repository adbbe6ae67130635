/*
 * Turns a bound count of seconds into a "minutes:seconds" label for XAML bindings. Only Convert is
 * usable, because ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Live elapsed seconds to "minutes:seconds", e.g. 2730 gives "45:30". Minutes go past 59.
    /// </summary>
    public class UnixTimeToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            TimeSpan span = TimeSpan.FromSeconds(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            // Minutes are TotalMinutes truncated, and seconds are the Seconds component padded to
            // two digits: 3725 gives 62 and 5, so "62:05".
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", (int)span.TotalMinutes, span.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
