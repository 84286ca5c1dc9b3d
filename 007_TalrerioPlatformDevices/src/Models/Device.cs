/*
 * Groups endpoints into one device and keeps them sorted by form factor in ascending order.
 * IsActive is true when any endpoint is in the active state. Adding an endpoint is accepted only
 * when the grouper puts it in the same group as the current first endpoint. Adding and removing
 * endpoints raise DeviceEventHandler events, and so does any default device change.
 * HandleDeviceChanges is protected, so code that changes endpoint states can recompute IsActive
 * and report a flip.
 */
using System.Collections.Generic;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;

namespace Talrerio.Platform.Devices.Models
{
    public partial class Device : IMMNotificationClient, IDevice
    {
        public string DeviceName { get; set; }
        public List<DeviceEndpoint> DeviceEndpoints { get; }
        public bool IsActive { get; private set; }
        public event DeviceEventDelegate DeviceEventHandler;
        IEnumerable<IDeviceEndpoint> IDevice.DeviceEndpoints => DeviceEndpoints;

        public IDeviceEndpointGrouper DeviceEndpointGrouper { get; set; }
        protected bool CheckIsActive()
        {
            if (DeviceEndpoints == null || DeviceEndpoints.Count == 0)
            {
                return false;
            }

            // An endpoint counts only if its DeviceState equals Constants.DeviceState.Active; a
            // null or empty list gives false.
            return DeviceEndpoints.Exists(endpoint => endpoint.DeviceState == Constants.DeviceState.Active);
        }

        public Device(List<DeviceEndpoint> deviceEndpoints, IDeviceEndpointGrouper deviceEndpointGrouper)
        {
            DeviceEndpoints = deviceEndpoints;
            if (DeviceEndpoints != null && DeviceEndpoints.Count > 0) {
                // This sorts the caller's own list in place, because DeviceEndpoints refers to the
                // same list. The enum subtraction gives ascending form factor order, and List.Sort
                // may reorder endpoints with equal form factors.
                deviceEndpoints.Sort((ep1, ep2) => ep1.EndpointFormFactor - ep2.EndpointFormFactor);
            }
            
            DeviceEndpointGrouper = deviceEndpointGrouper;
            // Computed once here; adding or removing an endpoint doesn't recompute it, but
            // HandleDeviceChanges does.
            IsActive = CheckIsActive();
        }

        // IMMNotificationClient
        public virtual void OnDeviceStateChanged(string deviceId, uint newState)
        {
        }

        public void OnDeviceAdded(string deviceId)
        {
        }

        public void OnDeviceRemoved(string deviceId)
        {
        }

        public void OnDeviceEndpointAdded(DeviceEndpoint deviceEndpoint)
        {
            if (DeviceEndpoints == null || deviceEndpoint == null)
            {
                return;
            }

            // An endpoint that is already listed is ignored, so no second add event is raised for
            // it.
            if (!DeviceEndpoints.Contains(deviceEndpoint))
            {
                // After sorting, the first endpoint is the reference for grouping; an empty list
                // accepts any endpoint.
                if (DeviceEndpoints.Count > 0 && !DeviceEndpointGrouper.IsSameGroup(DeviceEndpoints[0], deviceEndpoint))
                {
                    return;
                }

                DeviceEndpoints.Add(deviceEndpoint);
                // Sorting again after the append keeps the form factor order that the constructor
                // set up.
                DeviceEndpoints.Sort((ep1, ep2) => ep1.EndpointFormFactor - ep2.EndpointFormFactor);

                DeviceEventHandler?.Invoke(new DeviceEvent(this, DeviceEventType.DeviceEndpointAdded));
            }
        }

        public void OnDeviceEndpointRemoved(DeviceEndpoint deviceEndpoint)
        {
            if (DeviceEndpoints == null || deviceEndpoint == null)
            {
                return;
            }

            if (DeviceEndpoints.Contains(deviceEndpoint))
            {
                // The id is taken before removal, so the event still identifies the endpoint that
                // has left the list.
                var deviceId = new DeviceId(deviceEndpoint);
                DeviceEndpoints.Remove(deviceEndpoint);
                
                DeviceEventHandler?.Invoke(new DeviceEvent(this, DeviceEventType.DeviceEndpointRemoved, deviceId));
            }
        }

        

        /// <summary>
        /// Stores the new state, then raises an event only when the active state flipped.
        /// </summary>
        protected void HandleDeviceChanges(string deviceId)
        {
            bool isActive = CheckIsActive();
            bool changed = IsActive != isActive;
            IsActive = isActive;
            if (changed)
            {
                DeviceEventHandler?.Invoke(new DeviceEvent(this, DeviceEventType.DeviceActiveStateChanged));
            }
        }

        /// <summary>
        /// Raised for every device, since one of its endpoints may have become or stopped being
        /// the default.
        /// </summary>
        public void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
        {
            DeviceEventHandler?.Invoke(new DeviceEvent(this, DeviceEventType.DefaultDeviceChanged));
        }

        public void OnPropertyValueChanged(string deviceId, PROPERTYKEY propertyKey)
        {
           
        }

        public void RestoreDefault()
        {
            foreach (var ep in DeviceEndpoints)
            {
                // Each endpoint is passed to its own RestoreDefault.
                ep.RestoreDefault(ep);
            }
        }
    }
}
