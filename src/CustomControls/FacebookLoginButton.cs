/*
 * Declares a Xamarin.Forms Button subtype that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace PELLATRA.CustomControls
{
    public class FacebookLoginButton: Button
    {
        public FacebookLoginButton() : base()
        {

        }
    }
}
