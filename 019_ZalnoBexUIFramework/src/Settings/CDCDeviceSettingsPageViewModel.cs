using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;

namespace ZalnoBex.UI.Framework.Settings
{
    /// <summary>
    /// Device settings page of a CDC device: firmware version, serial number and the factory reset
    /// are read through the device's firmware feature.
    /// </summary>
    public abstract class CDCDeviceSettingsPageViewModel : CloudUpdateDeviceSettingsPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected IAggregatedFeatureAsync firmwareFeature;

        public CDCDeviceSettingsPageViewModel(Device device, string productLongName) : base(device, productLongName)
        {
            firmwareFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "FirmwareFeatureId", EDataFlow.eRender);
        }

        /// <summary>
        /// Keeps the first space-separated token of the version; a device without the parameter
        /// shows "0.0.0".
        /// </summary>
        protected override void GetFirmwareInfo()
        {
            if (firmwareFeature == null || !device.DeviceEndpoints.Any())
            {
                return;
            }
            try
            {
                firmwareversion = Task.Run(() => firmwareFeature.GetValue<string>("FirmwareVersionParameterId")).GetAwaiter().GetResult().Split(' ')[0];
            }
            catch (EffectParameterNotSupportedException ex)
            {
                Logger.Debug("Unable to get firmware version", ex);
                firmwareversion = "0.0.0";
            }
            RaisePropertyChanged(() => FirmwareVersion);
        }

        protected override void GetSerialNumber()
        {
            if (firmwareFeature == null)
            {
                return;
            }
            try
            {
                serial = Task.Run(() => firmwareFeature.GetValue<string>("FirmwareSerialParameterId")).GetAwaiter().GetResult();
            }
            catch (EffectParameterNotSupportedException ex)
            {
                Logger.Debug("Unable to get serial number", ex);
            }
            RaisePropertyChanged(() => Serial);
        }

        /// <summary>
        /// Reading the factory reset parameter makes the device reset; true when it succeeded.
        /// </summary>
        protected async Task<bool> DeviceFactoryReset()
        {
            if (firmwareFeature == null)
            {
                return false;
            }
            var ret = await firmwareFeature.GetValue<bool>("FirmwareFactoryResetParameterId");
            Logger.Info("Device reset to factory default " + (ret ? "was successful" : "failed"));
            return ret;
        }
    }
}
