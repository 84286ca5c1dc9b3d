/*
 * Describes what happened to a device. DeviceId is optional and null by default; in Device it is
 * passed only when an endpoint is removed.
 */
namespace Talrerio.Platform.Devices.Models
{
    public class DeviceEvent
    {
        public Device Device { get; }
        public DeviceId DeviceId { get; }
        public DeviceEventType EventType { get; }

        public DeviceEvent(Device device, DeviceEventType eventType, DeviceId deviceId = null)
        {
            Device = device;
            DeviceId = deviceId;
            EventType = eventType;
        }
    }
}
