using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// A country ID to the resource string of its flag for SvgImageCell. There are no per-country
    /// flags, so every ID gets the same placeholder.
    /// </summary>
    public class IDToCountriesSvgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "resource://EvdaRen.Assets.country.svg";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
