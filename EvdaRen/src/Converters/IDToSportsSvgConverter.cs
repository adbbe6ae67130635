using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// A sport ID to the resource string of its icon for SvgImageCell. There are no per-sport icons,
    /// so every ID gets the same placeholder.
    /// </summary>
    public class IDToSportsSvgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "resource://EvdaRen.Assets.sport.svg";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
