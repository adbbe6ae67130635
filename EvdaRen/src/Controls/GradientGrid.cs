/*
 * A Grid carrying a comma-separated hex color string, which is parsed into a Color array on every
 * read of Colors, plus a stack mode.
 */
using System;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
    public class GradientGrid : Grid
    {
        public string ColorsList { get; set; }

        public Color[] Colors
        {
            get
            {
                // For example, "#FFF, #000" splits into two entries, and each is trimmed before
                // parsing.
                string[] clrs = this.ColorsList.Split(new char[1] { ',' });
                Color[] colorArray = new Color[clrs.Length];
                for (int index = 0; index < clrs.Length; ++index)
                    colorArray[index] = Color.FromHex(clrs[index].Trim());
                return colorArray;
            }
        }

        public GradientColorStackMode Mode { get; set; }
    }
}
