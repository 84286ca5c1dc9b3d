/*
 * Callback signature taking one untyped object, which handlers must cast themselves.
 */
namespace Talrerio.Platform.Devices.Features.HIDDevices
{
    public delegate void HIDDeviceEvent(object args);
}
