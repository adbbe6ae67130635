// Stand-in for FFImageLoading.Forms (no registry here serves it): CachedImage is a plain Forms Image
// with the members the app sets; caching, downsampling and fading are not rebuilt.
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public enum LoadingPriority { Low, Normal, High }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
        public bool DownsampleUseDipUnits { get; set; }
        public bool? BitmapOptimizations { get; set; }
        public bool FadeAnimationEnabled { get; set; }
        public bool FadeAnimationForCachedImages { get; set; }
        public Work.LoadingPriority LoadingPriority { get; set; } = Work.LoadingPriority.High;
        public Cache.CacheType? CacheType { get; set; } = Cache.CacheType.All;
    }
}
