/*
 * Device settings page that reads the firmware version and performs a factory reset through one
 * aggregated firmware feature on the render endpoint. The reset first asks the user to confirm,
 * then shows a progress dialog while it restores EQ presets, profiles, user settings and
 * run-at-startup. It then announces the reset to other pages, waits a second, and sends the device
 * reset. Finally it closes the dialog and reports success or failure, based on the device's
 * answer.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset.Eq;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Settings;
using System;
using System.Linq;
using log4net;
using System.Reflection;
using System.Threading.Tasks;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Profiles;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views;
using System.Windows;

namespace Talrerio.SXFiConnect.SX.ViewModels.Settings
{
    public class SettingsDevicePageViewModel : DeviceSettingsPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IAggregatedFeatureAsync firmwareFeature;

        public SettingsDevicePageViewModel(Device device, string firmwareId, string productLongName) : base(device, firmwareId)
        {
            this.firmwareDeviceName = productLongName;
            // Resolved once; both the version read and the device reset go through this feature.
            this.firmwareFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "FirmwareFeatureId", EDataFlow.eRender);
        }

        private async Task<bool> DeviceFactoryReset()
        {
            // The device reset is triggered by reading a bool parameter; true means the device
            // reported success.
            var succeeded = await firmwareFeature.GetValue<bool>("FirmwareFactoryResetParameterId");
            Logger.Info("Device reset to factory default " + (succeeded ? "was successful" : "failed"));
            return succeeded;
        }

        protected override void GetFirmwareInfo()
        {
            // With no endpoints, firmwareVersion keeps whatever value it already had.
            if (device.DeviceEndpoints.Any())
            {
                try
                {
                    // The override is synchronous, so the read runs on the thread pool and the
                    // call blocks for its result.
                    var task = Task.Run(() => firmwareFeature.GetValue<string>("FirmwareVersionParameterId"));
                    string result = task.GetAwaiter().GetResult();
                    // Keeps the text before the first space, e.g. "1.2.3 build" becomes "1.2.3";
                    // with no space the whole string is kept.
                    firmwareVersion = result.Split(' ')[0];
                }
                catch (EffectParameterNotSupportedException ex)
                {
                    Logger.Debug("Unable to get firmware version", ex);
                    // Only an unsupported-parameter error falls back to "0.0.0"; other exceptions
                    // propagate.
                    firmwareVersion = "0.0.0";
                }

            }
        }

        protected override async void ResetToFactoryDefault()
        {
            var result = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgConfirmFactoryReset"), null, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            var successful = false;

            var restoreFeedback = new ProgressMessageBox();
            restoreFeedback.Owner = Application.Current.MainWindow;
            
            Task showProgressMessageBox =null;
            // The dialog task is started but not awaited, so the restore below runs while the
            // dialog is shown. It is awaited only after Close.
            showProgressMessageBox = restoreFeedback.ShowDialogAsync(Utility.GetLocalizedValue<string>("resResetFactoryDefault", "Reset to factory default"), Application.Current.MainWindow?.Title);

            try
            {
                // EQ presets are restored only when the "SpeakerEq2" preset service is an
                // EqPresetService2.
                if (PresetServicePool.Instance.GetPresetService(device, "SpeakerEq2") is EqPresetService2 eqPresetService)
                {
                    eqPresetService.Restore();
                }
                var profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
                profileManager.Restore();
                UserManager.Instance.UserSettingsIO.Reset();
                Utility.RunAtSystemStartUp(true);
                // Makes pages such as AccessSettingsPageViewModel reload their toggles from the
                // freshly reset user settings.
                SimpleEventDispatcher.Fire(SimpleEventType.RunAtSystemStartUpSetToDefaultEvent, "RunAtSystemStartUpSetToDefault");

                await Task.Delay(1000);

                successful = await DeviceFactoryReset();
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error occurred when restoring to default, exception is {0}", ex));
            }

            restoreFeedback.Close();
            await showProgressMessageBox;

            var successfulMsg = Utility.GetLocalizedValue<string>("resRestoreCompleted", "Restore completed.");
            var failedMsg = Utility.GetLocalizedValue<string>("resRestoreFailed", "Restore failed. Please try again.");
            // The message depends only on the device reset result.
            Utility.ShowMessageBox(successful ? successfulMsg : failedMsg, null, MessageBoxButton.OK);
        }
    }
}
