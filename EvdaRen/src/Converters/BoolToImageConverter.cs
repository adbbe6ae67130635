/*
 * Maps a value to an embedded arrow image; null or any non-bool value gets the down arrow, the
 * same as false.
 */
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace EvdaRen.Converters
{
    /// <summary>
    /// A group's Expanded flag to its arrow: up while expanded, down while collapsed.
    /// </summary>
    public class BoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resource = value is bool expanded && expanded ? "EvdaRen.Assets.arrowUp.png" : "EvdaRen.Assets.arrowDown.png";
            // The image is looked up in the assembly that holds this converter, so both png files
            // must be embedded there under exactly these names.
            return ImageSource.FromResource(resource, typeof(BoolToImageConverter).GetTypeInfo().Assembly);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
