using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Unix seconds (UTC), given as a number or as its text, to "dd.MM.yyyy HH:mm" in the device's
    /// local time. Anything that is not a number gives "".
    /// </summary>
    public class StringOrDoubleUnixTimeConverter : IValueConverter
    {
        public const string DateTimeFormat = "dd.MM.yyyy HH:mm";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? date = ToLocalDateTime(value);
            return date.HasValue ? date.Value.ToString(DateTimeFormat, culture ?? CultureInfo.CurrentCulture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Text is read with the invariant culture first, then the current one, because the
        /// archive bets carry seconds written with the current culture.
        /// </summary>
        internal static DateTime? ToLocalDateTime(object value)
        {
            double seconds;
            if (value is string text)
            {
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)
                    && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out seconds))
                    return null;
            }
            else if (value is IConvertible && !(value is bool) && !(value is DateTime))
            {
                seconds = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else
            {
                return null;
            }

            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }
    }
}
