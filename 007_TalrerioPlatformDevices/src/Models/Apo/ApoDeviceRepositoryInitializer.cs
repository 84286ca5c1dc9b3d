using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.Features.Apo;
using Talrerio.Platform.Devices.PropStore;
using System;
using EfxNodeInfo;

namespace Talrerio.Platform.Devices.Models.Apo
{
    /// <summary>
    ///  This class is take care of the process of building apo repository for device endpoint
    /// </summary>
    class ApoDeviceRepositoryInitializer : IDeviceRepositoryInitializer
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Method to initialize device endpoint's apo repository which will return true;if device endpoint is not supported apo device endpoint this method won't create apo device 
        /// repository and will return false
        /// </summary>
        /// <param name="deviceEndpoint">Device endpoint</param>
        /// <param name="propertyStore">Property store of the end point</param>
        /// <returns>true if device endpoint is supported apo end point, false when device endpoint is not supported</returns>
        public bool Initialize(DeviceEndpoint deviceEndpoint, IPropertyStore propertyStore)
        {
            // A true result only means an APO definition was found and APOInfo was filled in; the
            // hardware identifier may still be unknown.
            bool returnValue = QueryDeviceEndpointApoInfo(deviceEndpoint, propertyStore);
            if (returnValue)
            {
                // An endpoint whose APO reports an identifier missing from the model table,
                // including the unknown identifier, is rejected here, but APOInfo has already been
                // set on the endpoint.
                if (!SupportedModels.APOInfoToProductCodeName.ContainsKey(deviceEndpoint.APOInfo.ApoInfoHwIdentifier))
                {
                    Logger.Info("Device end point " + deviceEndpoint.DeviceEndpointFriendlyName + " is not a supported apo end point.");
                    return false;
                }
                Logger.Info("Device end point " + deviceEndpoint.DeviceEndpointFriendlyName + " is apo end point.");
                // The property store repository reads features through a wrapper over the
                // endpoint's APO info, which must already be set by the query step.
                PropStoreRepository repository = new PropStoreRepository(deviceEndpoint.DeviceEndpointId, new ApoFeatureChecker(new ApoInfoWrapper(deviceEndpoint)));
                deviceEndpoint.AddDeviceRepository(Features.DeviceRepositoryType.PropertyStore, repository);
                // An endpoint the sound core already serves stays a sound core endpoint.
                if (deviceEndpoint.DefaultDeviceRepository == null)
                {
                    deviceEndpoint.DefaultDeviceRepository = repository;
                    deviceEndpoint.DeviceEndpointType = Features.DeviceEndpointType.Apo;
                }
                return true;
            }
            Logger.Info("Device end point " + deviceEndpoint.DeviceEndpointFriendlyName + " is not apo end point.");
            return false;
        }

        /// <summary>
        /// Returns false when the APO definition property is absent or null; true whenever a
        /// definition string exists, even if building the info failed.
        /// </summary>
        private bool QueryDeviceEndpointApoInfo(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {
            try
            {
                // Capture and render endpoints keep the APO definition under different property
                // keys, so the key is chosen by data flow.
                PROPERTYKEY apoDefinitionPropKey = deviceEndpoint.DataFlow == CoreAudio.Enumerations.EDataFlow.eCapture ? PropStoreHelper.APODefinitionCapturePropKey : PropStoreHelper.APODefinitionRenderPropKey;
                string strGuid = (string)PropStoreHelper.GetPropertyValue(propStore, apoDefinitionPropKey);
                if(strGuid != null)
                {
                    DeviceEndpointApoInfo info = ApoInfoBuilder.Build(deviceEndpoint.DeviceEndpointId, strGuid);
                    deviceEndpoint.APOInfo = info;
                    // Build falls back to the unknown identifier on any failure, so this is where
                    // a failed COM query shows up.
                    if (info.ApoInfoHwIdentifier == APOINFO_HW_IDENTIFIER.APOINFO_HW_UNKNOWN)
                    {
                        Logger.Debug(string.Format("not able to query apo hardware identifier for end point with name {0}, and state {1}", deviceEndpoint.DeviceEndpointFriendlyName, deviceEndpoint.DeviceState));
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (PropertyNotFoundException ex)
            {
                Logger.Debug(string.Format("Not able to get APO information with exception {0}", ex));
                return false;
            }
        }

        /// <summary>
        /// The builder is settable so another implementation can be supplied in place of the
        /// COM-based one.
        /// </summary>
        internal IDeviceEndpointApoInfoBuilder ApoInfoBuilder { get; set; } = new DeviceEndpointApoInfoBuilder();
    }

    /// <summary>
    /// Class represent apo information of a device endpoint
    /// </summary>
    public class DeviceEndpointApoInfo
    {
        /// <summary>
        /// The APO hw identifier of the APO hw Identifier property. 
        /// </summary>
        public EfxNodeInfo.APOINFO_HW_IDENTIFIER ApoInfoHwIdentifier { get; set; }
    }

    /// <summary>
    /// Class which contain method to build device endpoint apo information
    /// </summary>
    public class DeviceEndpointApoInfoBuilder : IDeviceEndpointApoInfoBuilder
    {
        /// <summary>
        /// Build APO info base on device id and apo clsid
        /// </summary>
        /// <param name="deviceId"> device ID</param>
        /// <param name="apoGuid">APO guid</param>
        /// <returns></returns>
        public DeviceEndpointApoInfo Build(string deviceId, string apoGuid)
        {
            // Stays at the unknown identifier if the CLSID cannot be parsed, the COM object cannot
            // be created or cast, or the query throws.
            APOINFO_HW_IDENTIFIER apoInfoHwIdentifier = APOINFO_HW_IDENTIFIER.APOINFO_HW_UNKNOWN;
            try
            {
                // The definition string is a COM class id; a malformed string throws a format
                // exception here, which the general handler below catches.
                Type type = Type.GetTypeFromCLSID(new Guid(apoGuid));
                IAPOInfo apoinfo = (IAPOInfo)Activator.CreateInstance(type);
                apoinfo.GetAPOArchitecture(deviceId, out apoInfoHwIdentifier);
            }
            catch (InvalidCastException e)
            {
                Console.WriteLine("InvalidCastException occurred when building DeviceEndpointAPOInfo, returning unknow apo, " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception occurred when building DeviceEndpointAPOInfo, returning unknow apo, {0}", e);
            }
            return new DeviceEndpointApoInfo()
            {
                ApoInfoHwIdentifier = apoInfoHwIdentifier
            };
        }
    }

    /// <summary>
    /// class to do the filter work for device endpoins
    /// </summary>
    public class DeviceEndpointFilter : IDeviceEndpointFilter
    {
        /// <summary>
        /// return tur when the endpoint's vendor ID is talrerio's
        /// </summary>
        /// <param name="hardwareInfo"></param>
        /// <returns></returns>
        public bool IsTalrerioHardware(DeviceEndpointHardwareInfo hardwareInfo)
        {
            // Either of these two USB vendor ids counts as the maker's hardware.
            return 0x1102 == hardwareInfo.VendorId
                || 0x041E == hardwareInfo.VendorId;
        }

        /// <summary>
        /// return true when the endpoint is a talrerio apo
        /// </summary>
        /// <param name="apoInfo"></param>
        /// <returns></returns>
        public bool IsApoSupported(DeviceEndpointApoInfo apoInfo)
        {
            // These two identifiers are turned away even when the model table lists them.
            if (apoInfo.ApoInfoHwIdentifier == APOINFO_HW_IDENTIFIER.APOINFO_HW_Draven
                || apoInfo.ApoInfoHwIdentifier == APOINFO_HW_IDENTIFIER.APOINFO_HW_MALCOLM_GIGABYTE)
            {
                return false;
            }
            return SupportedModels.APOInfoToProductCodeName.ContainsKey(apoInfo.ApoInfoHwIdentifier);
        }
    }
}
