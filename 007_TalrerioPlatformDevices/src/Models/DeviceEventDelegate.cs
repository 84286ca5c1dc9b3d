/*
 * Callback signature that passes a handler a single DeviceEvent object.
 */
namespace Talrerio.Platform.Devices.Models
{
    public delegate void DeviceEventDelegate(DeviceEvent deviceEvent);
}
