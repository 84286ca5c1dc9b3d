/*
 * Decides whether an endpoint is a HID device by asking the HID connection manager for units
 * matching the endpoint's device id. On a match it builds a HID repository over the first
 * connection and forwards that repository's events to the endpoint. It then registers the
 * repository under the HID type, makes it the default and types the endpoint as HID only when no
 * default exists, and returns true. Otherwise it returns false and leaves the endpoint unchanged;
 * the property store argument is not read.
 */
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.HIDDevices;
using System.Linq;
using System.Reflection;

namespace Talrerio.Platform.Devices.Models.HIDDevices
{
    public class HIDDeviceRepositoryInitializer : IDeviceRepositoryInitializer
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public bool Initialize(DeviceEndpoint deviceEndpoint, IPropertyStore propertyStore)
        {
            // No matching units gives null; with several, only the first is used.
            HIDConnection connection = HIDConnection.Manager.Instance.GetDeviceUnits(new DeviceId(deviceEndpoint)).FirstOrDefault();
            if (connection != null)
            {
                Logger.Info($"Device end point {deviceEndpoint.DeviceEndpointFriendlyName} is HID end point.");
                HIDDeviceRepository hIDDeviceRepository = new HIDDeviceRepository(connection, new HIDFeatureChecker(), deviceEndpoint.DeviceEndpointId);
                // The endpoint receives this repository's events through its OnCDCEvent handler.
                hIDDeviceRepository.HIDRepositoryEvent += deviceEndpoint.OnCDCEvent;
                deviceEndpoint.AddDeviceRepository(DeviceRepositoryType.HID, hIDDeviceRepository);
                // An endpoint another repository already serves keeps that one as its default.
                if (deviceEndpoint.DefaultDeviceRepository == null)
                {
                    deviceEndpoint.DefaultDeviceRepository = hIDDeviceRepository;
                    deviceEndpoint.DeviceEndpointType = DeviceEndpointType.HID;
                }
                return true;
            }
            else
            {
                Logger.Info($"Device end point {deviceEndpoint.DeviceEndpointFriendlyName} is not a supported HID end point.");
                return false;
            }
        }
    }
}
