/*
 * Lists the mixer device endpoints belonging to a given device.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Models
{
    public interface IMixerEndpointProvider
    {
        List<DeviceEndpoint> GetMixerDeviceEndpoints(Device device);
    }
}
