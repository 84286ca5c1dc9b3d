using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Settings;

namespace Talrerio.SXFiConnect.SX.ViewModels.Settings
{
    /// <summary>
    /// Device tab of the settings page: reads the firmware version from the device and lets the
    /// firmware update manager check for a newer one under the firmware installer id.
    /// </summary>
    public abstract class DeviceSettingsPageViewModel : SimpleDeviceSettingsPageViewModel
    {
        protected string firmwareId;
        protected string firmwareDeviceName;
        protected string firmwareVersion = "";
        protected UpdateManager firmwareUpdateManager;

        public string FirmwareVersion => firmwareVersion;

        public bool HasFirmwareUpdate => firmwareUpdateManager?.WasUpdateAvailable() == true;

        public DeviceSettingsPageViewModel(Device device, string firmwareId) : base(device)
        {
            this.firmwareId = firmwareId;
        }

        protected abstract void GetFirmwareInfo();

        /// <summary>
        /// Called after construction, once the subclass has set firmwareDeviceName.
        /// </summary>
        public virtual void Initialize(UpdateManager firmwareUpdateManager)
        {
            this.firmwareUpdateManager = firmwareUpdateManager;
            DeviceName = firmwareDeviceName;
            GetFirmwareInfo();
            firmwareUpdateManager.Setup(firmwareId, firmwareDeviceName, firmwareVersion);
            firmwareUpdateManager.AutoCheckUpdate();
            RaisePropertyChanged(() => FirmwareVersion);
            RaisePropertyChanged(() => HasFirmwareUpdate);
        }
    }
}
