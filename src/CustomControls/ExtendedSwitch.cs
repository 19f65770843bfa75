using Xamarin.Forms;

namespace Ixneto.CustomControls
{
    /// <summary>
    /// A switch whose track takes ColorOn when toggled and ColorOff otherwise.
    /// </summary>
    public class ExtendedSwitch : Switch
    {
        public Color ColorOn { get; set; }
        public Color ColorOff { get; set; }
    }
}
