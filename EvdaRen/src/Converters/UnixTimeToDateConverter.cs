/*
 * Reuses StringOrDoubleUnixTimeConverter.ToLocalDateTime for parsing and keeps only the local day.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Unix seconds to the local date only, "dd.MM.yyyy".
    /// </summary>
    public class UnixTimeToDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? date = StringOrDoubleUnixTimeConverter.ToLocalDateTime(value);
            // The day is local: 0 seconds gives 01.01.1970 at UTC but 31.12.1969 in time zones
            // west of UTC, and unreadable input gives "".
            return date.HasValue ? date.Value.ToString("dd.MM.yyyy", culture ?? CultureInfo.CurrentCulture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
