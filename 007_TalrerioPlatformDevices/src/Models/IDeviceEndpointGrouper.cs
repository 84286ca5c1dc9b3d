/*
 * Groups endpoints into devices, finds the device holding a given endpoint, and tests whether two
 * endpoints share a group.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Models
{
    public interface IDeviceEndpointGrouper
    {
        List<Device> Group(List<DeviceEndpoint> deviceEndpoints);
        Device Find(List<Device> devices, DeviceEndpoint deviceEndpoint);
        bool IsSameGroup(DeviceEndpoint ep1, DeviceEndpoint ep2);
    }
}
