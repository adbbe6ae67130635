// Stand-in for FFImageLoading.Svg.Forms (no registry here serves it): an SVG image is a plain
// Forms Image; the colour replacement map is kept but not drawn.
using System.Collections.Generic;
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public Dictionary<string, string> ReplaceStringMap { get; set; }
    }
}
