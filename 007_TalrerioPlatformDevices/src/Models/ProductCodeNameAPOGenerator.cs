/*
 * Maps a device or endpoint to a product code name through the SupportedModels tables, returning
 * null when nothing matches. For four endpoint types the hardware info string is tried first. For
 * every endpoint type the APO identifier is the fallback.
 */
using System;
using System.Reflection;
using log4net;
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models
{
    public class ProductCodeNameAPOGenerator : IProductCodeNameGenerator
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public String GenerateName(Device device)
        {
            // A null device, a null endpoint list or an empty list yields null; otherwise only the
            // first endpoint decides the name.
            if (device?.DeviceEndpoints == null || device.DeviceEndpoints.Count == 0)
            {
                return null;
            }

            DeviceEndpoint deviceEndpoint = device.DeviceEndpoints[0];
            return GenerateName(deviceEndpoint);
        }

        public String GenerateName(DeviceEndpoint deviceEndpoint)
        {
            if (deviceEndpoint == null)
            {
                return null;
            }

            if (deviceEndpoint.DeviceEndpointType == DeviceEndpointType.SoundCore
                || deviceEndpoint.DeviceEndpointType == DeviceEndpointType.SoundCoreSub
                || deviceEndpoint.DeviceEndpointType == DeviceEndpointType.HID
                || deviceEndpoint.DeviceEndpointType == DeviceEndpointType.CDC)
            {
                // A match here wins even if the APO identifier would map to a different name.
                if (SupportedModels.HWInfoToProductCodeName.ContainsKey(deviceEndpoint.HardwareInfo.Info))
                {
                    return SupportedModels.HWInfoToProductCodeName[deviceEndpoint.HardwareInfo.Info];
                }
            }

            // This is also reached when the hardware info is not in the table, so those four types
            // can still be named by their APO identifier.
            if (deviceEndpoint.APOInfo != null
                && SupportedModels.APOInfoToProductCodeName.ContainsKey(deviceEndpoint.APOInfo.ApoInfoHwIdentifier))
            {
                return SupportedModels.APOInfoToProductCodeName[deviceEndpoint.APOInfo.ApoInfoHwIdentifier];
            }

            return null;
        }
    }
}
