/*
 * Callback signature that hands a handler a single device repository key, on the HID side.
 */
namespace Talrerio.Platform.Devices.Features.HIDDevices
{
    public delegate void HIDRepositoryEvent(IDeviceRepositoryKey key);
}
