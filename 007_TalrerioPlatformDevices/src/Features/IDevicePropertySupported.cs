/*
 * Base contract for device features. It combines Restore and change notification with a
 * property-changed event and settable endpoint and repository references.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public interface IDevicePropertySupported : IRestoreable, IDevicePropertyNotifiable
    {
        event DevicePropertyChangedEventDelegate DevicePropertyChangedEventHandler;
        DeviceEndpoint DeviceEndpoint { get; set; }
        IDeviceRepository DeviceRepository { get; set; }
    }
}
