/*
 * Defines the states a device unit reports, the callback that delivers them, and the contract for
 * a closable unit identified by a DeviceId.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Concurrent;

namespace Talrerio.Platform.Devices.Units
{
    public enum DeviceUnitState
    {
        DeviceUnitAdded,
        DeviceUnitRemoved,
        Busy,

        // Other names callers use for the same values.
        Ready = DeviceUnitAdded,
        /// <summary>
        /// Ready and DeviceUnitAdded are both 0, and Unavailable and DeviceUnitRemoved are both 1,
        /// so one switch cannot list a name and its alias, and ToString may return either name.
        /// </summary>
        Unavailable = DeviceUnitRemoved
    }

    public delegate void DeviceUnitStateChangedDelegate(DeviceUnitState deviceUnitState);

    public interface IDeviceUnit
    {
        DeviceId DeviceId { get; }

        event DeviceUnitStateChangedDelegate DeviceUnitStateChangedHandler;

        void Close();
    }
}
