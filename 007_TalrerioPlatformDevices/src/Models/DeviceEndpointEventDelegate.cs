/*
 * Callback signature that passes a handler a single DeviceEndpointEvent object.
 */
namespace Talrerio.Platform.Devices.Models
{
    public delegate void DeviceEndpointEventDelegate(DeviceEndpointEvent deviceEndpointEvent);
}
