/*
 * Callback carrying a Core Audio data flow, a device role and an endpoint id string.
 */
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.Devices.Models
{
    public delegate void DeviceEndpointDefaultEndpointChangedDelegate(EDataFlow dataFlow, ERole deviceRole, string endpointId);
}
