/*
 * Small profile fragments: the lower age bound and the device's operating system.
 */
namespace PELLATRA.Models
{
    public class AgeRange
    {
        public int Min { get; set; }
    }

    public class UserDevice
    {
        public string Os { get; set; }
    }
}
