namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// Device endpoint event.
    /// </summary>
    public class DeviceEndpointEvent
    {
        /// <summary>
        /// Device endpoint sending the event.
        /// </summary>
        public DeviceEndpoint DeviceEndpoint { get; }

        /// <summary>
        /// Construct a new instance of DeviceEndpointEvent.
        /// </summary>
        /// <param name="deviceEndpoint"></param>
        public DeviceEndpointEvent(DeviceEndpoint deviceEndpoint)
        {
            // The endpoint is stored by reference, so handlers see its current state, not a
            // snapshot.
            this.DeviceEndpoint = deviceEndpoint;
        }
    }
}
