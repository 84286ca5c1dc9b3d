/*
 * Callback signature that hands a handler a single device repository key.
 */
namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    public delegate void CDCRepositoryEvent(IDeviceRepositoryKey key);
}
