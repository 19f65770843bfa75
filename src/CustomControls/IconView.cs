/*
 * An Image carrying a bindable Foreground colour for its tint, stored through ForegroundProperty
 * and reading Color.Default until set, so styles and bindings can drive it.
 */
using Xamarin.Forms;

namespace PELLATRA.CustomControls
{
    /// <summary>
    /// An icon image tinted with Foreground.
    /// </summary>
    public class IconView : Image
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), Color.Default);

        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
    }
}
