using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Upper-cases the first letter and leaves the rest as it is: "slots" gives "Slots".
    /// </summary>
    public class StringFirstLetterCapitalizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString();
            if (string.IsNullOrEmpty(text))
                return "";
            return char.ToUpper(text[0], culture ?? CultureInfo.CurrentCulture) + text.Substring(1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
