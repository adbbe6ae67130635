using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// Team names joined as "A - B"; empty names are skipped, so the placeholder { "" } gives "".
    /// </summary>
    public class TeamsIntoStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<string> teams))
                return "";
            return string.Join(" - ", teams.Where(t => !string.IsNullOrWhiteSpace(t)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
