// Stand-in for ImageCircle.Forms.Plugin (not served here): CircleImage is a plain Image with the
// border properties the XAML sets.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
        public float BorderThickness { get; set; }
    }
}
