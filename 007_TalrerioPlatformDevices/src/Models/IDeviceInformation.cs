using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// What identifies an endpoint; IsDefaultEndpoint checks one role.
    /// </summary>
    public interface IDeviceInformation
    {
        string DeviceEndpointId { get; }
        string DeviceEndpointName { get; }
        string DeviceEndpointFriendlyNameShort { get; }
        EDataFlow DataFlow { get; }
        EndpointFormFactor EndpointFormFactor { get; }

        bool IsDefaultEndpoint(ERole role = ERole.eConsole);
    }
}
