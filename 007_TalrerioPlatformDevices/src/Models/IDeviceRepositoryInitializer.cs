/*
 * Internal contract that initializes a repository for an endpoint from its property store and
 * returns a bool.
 */
using Talrerio.Platform.CoreAudio.Externals;

namespace Talrerio.Platform.Devices.Models
{
    internal interface IDeviceRepositoryInitializer
    {
        bool Initialize(
                DeviceEndpoint deviceEndpoint, 
                IPropertyStore propertyStore);
    }
}
