using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// An event's start (unix seconds) to local "dd.MM.yyyy HH:mm": the seconds are cut off, not
    /// rounded.
    /// </summary>
    public class SecondsTruncateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? date = StringOrDoubleUnixTimeConverter.ToLocalDateTime(value);
            return date.HasValue ? date.Value.ToString(StringOrDoubleUnixTimeConverter.DateTimeFormat, culture ?? CultureInfo.CurrentCulture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
