/*
 * Repository key that also carries a settable untyped payload, CallbackValue.
 */
namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    public interface IDeviceRepositoryKeyWithEvent : IDeviceRepositoryKey
    {
        object CallbackValue { get; set; }
    }
}
