/*
 * Creates repository keys by name; when the arguments are omitted, the endpoint type defaults to
 * Apo and the key type to Feature.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public interface IDeviceRepositoryKeyFactory
    {
        IDeviceRepositoryKey GetKey(string name,
            DeviceEndpointType deviceEndpointType = DeviceEndpointType.Apo,
            DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature);
    }
}
