/*
 * Turns a bound code into text through a dictionary passed as the converter parameter. TryGetKey
 * turns strings and numeric values into a short key, and the sport-background and status-colour
 * converters use it too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Looks a numeric code (short, int or its text) up in the MainSettings dictionary given as
    /// ConverterParameter. A null or unknown code gives "".
    /// </summary>
    public class SettingsDictionaryValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter of any other type, or a key that is missing, falls through to "".
            if (parameter is IDictionary<short, string> dictionary && TryGetKey(value, out short key)
                && dictionary.TryGetValue(key, out string text))
                return text;
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        internal static bool TryGetKey(object value, out short key)
        {
            key = 0;
            // Text is trimmed and read as an invariant integer: " 12 " gives 12, while "1.5" and
            // "70000" fail.
            if (value is string text)
                return short.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out key);
            // Bool is excluded because ToInt16(true) would succeed and return 1.
            if (value == null || value is bool || !(value is IConvertible))
                return false;
            try
            {
                // Fractional numbers are rounded, so 3.6 becomes 4; on failure, key stays 0.
                key = System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is OverflowException || e is FormatException || e is InvalidCastException)
            {
                return false;
            }
        }
    }
}
