using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Odds to text with two decimals: 1.85f gives "1.85", 2f gives "2.00" (separator of the
    /// culture). The cart sends odds as invariant text ("1.85"); text that is not a number is shown
    /// as it is. Null gives "".
    /// </summary>
    public class CoefToLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            double rate;
            if (value == null)
                return "";
            if (value is string text)
            {
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out rate))
                    return text;
            }
            else if (value is float f)
            {
                // Through decimal so that 1.85f is not widened to 1.8500000238.
                rate = (double)(decimal)f;
            }
            else
            {
                rate = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return rate.ToString("0.00", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
