// Stand-in for Xamarin.FFImageLoading.Forms: an image view that would cache what it downloads.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
