using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.Features.CDCDevices;
using System.Linq;

namespace Talrerio.Platform.Devices.Models.CDCDevices
{
    /// <summary>
    /// This class is take care of the process of building cdc repository for device endpoint
    /// </summary>
    public class CDCDeviceRepositoryInitializer : IDeviceRepositoryInitializer
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initialize CDC device repository for device endpoint, this method will create cdc device repository 
        /// if device endpoint is supported CDC device endpoint and will return true; If device endpoint is not supported CDC device endpoint, 
        /// this method will return false and won't create cdc device repository.
        /// </summary>
        /// <param name="deviceEndpoint">Device end point instance created which just query out very basic information</param>
        /// <param name="propertyStore">Property store of the end point</param>
        /// <returns>true if initialize successfullye, which means device end point is supported CDC device, else return false</returns>
        public bool Initialize(DeviceEndpoint deviceEndpoint, IPropertyStore propertyStore)
        {
            // The id is built from the endpoint's basic information only, so the model check can
            // run before any CDC connection is looked up.
            DeviceId deviceId = new DeviceId(deviceEndpoint);
            if (!SupportedModels.IsCDCSupportedDevice(deviceId))
                return false;
            // Only the first unit the manager reports for this id is used; if none is found the
            // endpoint is logged as unsupported and no repository is created.
            CDCConnection cdcunit = CDCConnection.Manager.Instance.GetDeviceUnits(deviceId).FirstOrDefault();
            if (cdcunit != null)
            {
                Logger.Info("Device end point " + deviceEndpoint.DeviceEndpointFriendlyName + " is CDC end point.");
                // The feature checker is given the same id and unit as the repository, so feature
                // checks are answered against the connection this repository talks to.
                CDCDeviceRepository repository = new CDCDeviceRepository(cdcunit, deviceEndpoint.DeviceEndpointId, new CDCFeatureChecker(deviceId, cdcunit));
                // Init runs before the event is wired, so the endpoint's OnCDCEvent receives only
                // events raised after initialisation.
                repository.Init();
                repository.CDCRepositoryEvent += new Features.CDCDevices.CDCRepositoryEvent(deviceEndpoint.OnCDCEvent);
                // The repository is registered under the CDC type only once it is fully set up and
                // subscribed.
                deviceEndpoint.AddDeviceRepository(Features.DeviceRepositoryType.CDC, repository);
                deviceEndpoint.SetCDCAsDeviceDefaultRepository(repository);
                return true;
            }
            Logger.Info("Device end point " + deviceEndpoint.DeviceEndpointFriendlyName + " is not a supported CDC end point.");
            return false;
        }
    }
}
