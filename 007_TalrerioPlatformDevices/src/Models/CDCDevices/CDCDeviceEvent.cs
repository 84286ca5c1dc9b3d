/*
 * Callback signature taking one untyped object, which handlers cast to the expected type.
 */
namespace Talrerio.Platform.Devices.Models.CDCDevices
{
    public delegate void CDCDeviceEvent(object args);
}
