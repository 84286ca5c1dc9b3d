/*
 * Turns a list of audio endpoints into Device groups and gives each group a display name from
 * ProductCodeNameGenerator. Only supported endpoints are kept. SoundCore and SoundCoreSub
 * endpoints are grouped by ProductCodeName. Other endpoints are grouped by APO hardware identifier
 * if they have APO info. Failing that, they are grouped by hardware info, but only when that info
 * maps to a product code name other than "X3" or "X4". Find and IsSameGroup look up or compare
 * endpoints after grouping.
 */
using Talrerio.Platform.Devices.Features;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// DefaultDeviceEndpointGrouper
    /// </summary>
    public class DefaultDeviceEndpointGrouper : IDeviceEndpointGrouper
    {
        public DefaultDeviceEndpointGrouper()
        { }

        /// <inheritdoc />
        public IProductCodeNameGenerator ProductCodeNameGenerator { get; set; } = new ProductCodeNameAPOGenerator();

        /// <inheritdoc />
        public List<Device> Group(List<DeviceEndpoint> deviceEndpoints)
        {
            // Unsupported endpoints are dropped before any sorting, so they never end up in a
            // Device.
            deviceEndpoints = deviceEndpoints.FindAll(ep => ep.IsSupported);

            var eps = new List<DeviceEndpoint>();
            var unknownEps = new List<DeviceEndpoint>();

            foreach (var ep in deviceEndpoints)
            {
                if (ep.DeviceEndpointType == DeviceEndpointType.SoundCore ||
                    ep.DeviceEndpointType == DeviceEndpointType.SoundCoreSub)
                {
                    eps.Add(ep);
                }
                else
                {
                    unknownEps.Add(ep);
                }
            }

            // SoundCore endpoints with no HardwareInfo are left out. Each distinct ProductCodeName
            // yields one Device; for example, three endpoints sharing one code name become a
            // single Device.
            var devices = eps
                .Where(ep => ep.HardwareInfo != null)
                .GroupBy(
                    ep => ep.ProductCodeName,
                    (key, groupedDeviceEndPoints) => new Device(groupedDeviceEndPoints.ToList(), this))
                .ToList();

            // Group APO HW identifier
            if(unknownEps.Count > 0)
            {
                devices.AddRange(unknownEps
                    .Where(ep => ep.APOInfo != null)
                    .GroupBy(
                        ep => ep.APOInfo.ApoInfoHwIdentifier,
                        (key, groupedDeviceEndPoints) => new Device(groupedDeviceEndPoints.ToList(), this))
                    .ToList());
                // An endpoint without APO info whose hardware info is unmapped, or maps to "X3" or
                // "X4", ends up in no Device.
                devices.AddRange(unknownEps
                    .Where(ep => ep.APOInfo == null && SupportedModels.HWInfoToProductCodeName.ContainsKey(ep.HardwareInfo.Info) && SupportedModels.HWInfoToProductCodeName[ep.HardwareInfo.Info] != "X3" && SupportedModels.HWInfoToProductCodeName[ep.HardwareInfo.Info] != "X4")
                    .GroupBy(
                        ep => ep.HardwareInfo.Info,
                        (key, groupedDeviceEndPoints) => new Device(groupedDeviceEndPoints.ToList(), this))
                    .ToList());
            }
 
            // Rename Device instances here.
            devices.ForEach(delegate(Device device) {
                // Names are assigned only after all groups exist, so swapping the generator
                // changes the names Find matches against.
                device.DeviceName = ProductCodeNameGenerator.GenerateName(device);
            });

            return devices;
        }

        /// <inheritdoc />
        public Device Find(List<Device> devices, DeviceEndpoint deviceEndpoint)
        {
            // Returns null for a null or empty list, and also when no device matches.
            if (devices == null || devices.Count == 0)
            {
                return null;
            }

            foreach (Device device in devices)
            {
                // Matches the endpoint's ProductCodeName against the generated DeviceName; the
                // first matching device in list order wins.
                if (device.DeviceName.Equals(deviceEndpoint.ProductCodeName))
                {
                    return device;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public bool IsSameGroup(DeviceEndpoint ep1, DeviceEndpoint ep2)
        {
            if(ep1 == null || ep2 == null)
            {
                return false;
            }

            if (ep1.ProductCodeName.Equals(ep2.ProductCodeName))
            {
                return true;
            }

            // Different code names still count as one group when both endpoints carry the same APO
            // hardware identifier.
            if (ep1.APOInfo == null || ep2.APOInfo == null)
            {
                return false;
            }

            return ep1.APOInfo.ApoInfoHwIdentifier == ep2.APOInfo.ApoInfoHwIdentifier;
        }
    }
}
