using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// ConverterParameter (a translated label that already ends in ": ") followed by the value.
    /// Floating-point values keep at most two decimals.
    /// </summary>
    public class StringWithPrefixConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            string text;
            if (value is float || value is double || value is decimal)
                text = ((IFormattable)value).ToString("0.##", culture);
            else
                text = System.Convert.ToString(value, culture);
            return (parameter as string ?? "") + text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
