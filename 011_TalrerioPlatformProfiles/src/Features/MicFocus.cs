/*
 * Holds three plain settable values, an enable flag plus float distance and angle, and a Set
 * method taking a device.
 */
namespace Talrerio.Platform.Profiles.Features
{
    public class MicFocus
    {
        public bool Enable
        {
            get; set;
        }

        public float Distance
        {
            get; set;
        }

        public float Angle
        {
            get; set;
        }

        public void Set(Devices.Models.Device device)
        {
        }
    }
}
