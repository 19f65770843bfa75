// Stand-in for FFImageLoading.Forms (not served here): CachedImage is a plain Image with the
// property the XAML sets.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
