/*
 * Given a device enumerator and an endpoint factory, returns the DeviceEndpoint to use in place of
 * the endpoint passed in.
 */
using Talrerio.Platform.CoreAudio.Interfaces;

namespace Talrerio.Platform.Devices.Models
{
    public interface IDualEndpoint
    {
        DeviceEndpoint PatchIfDualEndpoint(
                    IMMDeviceEnumerator deviceEnumerator,
                    IDeviceEndpointFactory deviceEndpointFactory,
                    DeviceEndpoint deviceEndpoint);
    }
}
