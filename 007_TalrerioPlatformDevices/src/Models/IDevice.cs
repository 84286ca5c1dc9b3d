using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// A sound device as the feature view models see it: its name, endpoints and events.
    /// </summary>
    public interface IDevice
    {
        string DeviceName { get; }

        IEnumerable<IDeviceEndpoint> DeviceEndpoints { get; }

        event DeviceEventDelegate DeviceEventHandler;
    }
}
