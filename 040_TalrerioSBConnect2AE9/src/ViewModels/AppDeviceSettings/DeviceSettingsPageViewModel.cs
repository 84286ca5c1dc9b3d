/*
 * Specializes the cloud-update device settings page with a factory reset, a driver update check
 * and a right-click gesture on the driver version. The constructor runs Initialize, which calls
 * the empty InitLEDFeature hook before base initialization, and then binds DriverVersionCommand to
 * OnDriverVersionClick. ResetToFactoryDefault asks for confirmation and then restores the encoder,
 * endpoint, mixer formats, EQs, profiles and settings in turn, reporting the outcome in a message
 * box. AcquireAndUpdateDriver asks the updater about the driver and starts the update only when
 * OptionalUpdate agrees. Firmware info and serial number lookups do nothing here, and the
 * firmware-update section is hidden.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace Talrerio.SBConnect2.AE9.ViewModels.AppDeviceSettings
{
    public class DeviceSettingsPageViewModel : CloudUpdateDeviceSettingsPageViewModel
    {
        /// <summary>
        /// Counts right clicks on the driver version and stops at 8.
        /// </summary>
        private int driverVersionClickCount = 0;

        public BaseEncoderPageViewModel EncoderPageViewModel { get; set; }
        public override bool IsShowFirmwareUpdate => false;
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DeviceSettingsPageViewModel(Device device, string productLongName) : base(device, productLongName) 
        {
            Initialize();
            DriverVersionCommand = new RelayCommand<MouseButtonEventArgs>(new Action<MouseButtonEventArgs>(OnDriverVersionClick), false);
        }

        public override void Initialize()
        {
            // The LED hook runs before base initialization; it does nothing in this class and
            // exists for subclasses to override.
            InitLEDFeature();
            base.Initialize();
        }

        protected virtual void InitLEDFeature()
        {

        }

        protected override void ResetToFactoryDefault()
        {
            string product = Constants.SBCommandProductsName.Contains(device.DeviceName) ? "Sound Blaster Command" : "Sound Blaster AE-9PE Control";
            // Cancelling the confirmation returns without touching any setting.
            if (Utility.ShowMessageBox(
                    Utility.GetLocalizedValue<string>("resResetWarning", "This will erase all your data and restore it back to factory default."),
                    product,
                    MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            try
            {
                DeviceEndpointSelectionService endpointSelectionService = DeviceEndpointSelectionService.Instance;

                // EncoderPageViewModel must already be set through the container's setter. Any
                // exception from this or a later step lands in the catch, which shows the failure
                // message, and steps already done stay applied.
                EncoderPageViewModel.Restore();

                var deviceEndpoint = device.DeviceEndpoints.FirstOrDefault();
                // Only the first endpoint is restored, and it is passed as its own argument. With
                // no endpoints this step is skipped.
                deviceEndpoint?.RestoreDefault(deviceEndpoint);
               
                // set all mixer endpoint
                var mixerEndpoints = DeviceManager.Instance.GetMixerDeviceEndpoints(device);
                // Each mixer endpoint gets two formats in turn that differ only in the first
                // argument, so the second call's format is applied last.
                foreach (var de in mixerEndpoints)
                {
                    de.SetAudioFormat(new AudioFormat(2, 32, 24, 48000));
                    de.SetAudioFormat(new AudioFormat(6, 32, 24, 48000));
                }

                // speaker EQ
                endpointSelectionService.GetAggregatedSpeakerEqFeature(device)?.Restore();

                // microphone voice EQ
                var feature = endpointSelectionService.GetAggregatedFeature(device, "MicEqFeatureId", EDataFlow.eCapture);
                // A temporary preset view model applies the first voice EQ preset to the
                // capture-side MicEqFeatureId feature and is cleaned up right afterwards.
                var voiceEq = new PresetViewModel(device, "VoiceEq", feature);
                voiceEq.SelectedEqPreset = voiceEq.PresetNames?.First();
                voiceEq.Cleanup();
                
                //Reset profile
                ProfileManagerPool.Instance.GetEqProfileManager(device).Restore();
                ProfileManagerPool.Instance.GetAudioProfileManager(device).Restore();
                
                // Reset user settings, and product settings
                UserManager.Instance.UserSettingsIO.Reset();
                UserManager.Instance.GetProductSettings(device.DeviceName).Reset();

                // Runs only while the flag is set. It sets noise reduction to 0, disables the
                // AECFeatureId feature and then clears the flag, so a later reset skips this
                // block.
                if (UserManager.Instance.UserSettingsIO.GetAE9WorkAroundRequired())
                {
                    endpointSelectionService.GetAggregatedFeature(device, "NoiseReductionFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eCapture)?.SetValue<float>(0, "NoiseReductionEffectParameterId");
                    endpointSelectionService.GetAggregatedFeature(device, "AECFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eCapture)?.SetEnabled(false);
                    UserManager.Instance.UserSettingsIO.SetAE9WorkAroundRequired(false);
                }

                // The startup event fires only when RunAtSystemStartUp(true) returns true.
                if (Utility.RunAtSystemStartUp(true))
                {
                    SimpleEventDispatcher.Fire(SimpleEventType.RunAtSystemStartUpSetToDefaultEvent, "RunAtSystemStartUpSetToDefault");
                }

                // Reached only if every step above finished without throwing.
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resRestoreCompleted", "Restore completed."), null, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error occurred when restoring to default, exception is {ex}");
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resRestoreFailed", "Restore failed. Please try again."), null, MessageBoxButton.OK);
            }
        }

        protected override void GetFirmwareInfo()
        {
        }

        protected override void GetSerialNumber()
        {
        }

        private void OnDriverVersionClick(MouseButtonEventArgs e)
        {
            // Only right clicks count, and only up to the eighth. The eighth click zeroes each
            // nonzero digit, so 2.18.5 becomes 0.00.0, and later clicks change nothing.
            if (e.ChangedButton == MouseButton.Right && driverVersionClickCount < 8)
            {
                driverVersionClickCount++;
                if (driverVersionClickCount == 8)
                {
                    driverversion = Regex.Replace(driverversion, "[1-9]", "0");
                    // The backing field was changed directly, so bindings must be told to reread
                    // DriverVersion.
                    RaisePropertyChanged(() => DriverVersion);
                }
            }
        }

        /// <summary>
        /// Because this is async void, failures surface only through the catch below, which logs
        /// them and shows a message. With isInit true, only the last-checked time is refreshed.
        /// </summary>
        protected override async void AcquireAndUpdateDriver(bool isInit = false)
        {
            string softwareId = device.DeviceName;
            var driverUpdate = new ComponentUpdate();
            try
            {
                lastCheckFirmwareUpdateTime = Updater.LastChecked;
                RaisePropertyChanged(() => LastCheckFirmwareUpdateTime);

                if (!isInit)
                {
                    bool updateAvailable = await Updater?.HasComponentUpdateAsync(softwareId, EComponent.Driver, driverversion, true);
                    ProductViewModelConfig productConfig = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                    // The new version and release notes are fetched before the availability check,
                    // so they are requested even when no update exists.
                    string newVersion = driverUpdate.GetVersion(device, EComponent.Driver, productConfig);
                    string news = await driverUpdate.GetComponentReleaseNotes(EComponent.Driver, driverversion, softwareId, device, newVersion);
                    if (updateAvailable)
                    {
                        var fileSize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Driver);
                        
                        // The update starts only when OptionalUpdate returns true for this
                        // version, file size and notes.
                        if (driverUpdate.OptionalUpdate(device, softwareId, EComponent.Driver, newVersion, fileSize, isInit, news))
                        {
                            await driverUpdate.StartUpdateComponent(softwareId, EComponent.Driver, newVersion, device);
                        }
                    }
                    else
                    {
                        // No update: the localized up-to-date text is formatted with the device
                        // name.
                        Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrDriverIsUpToDate"), base.DeviceName), base.DeviceName, MessageBoxButton.OK);
                    }
                }   
            }
            catch (Exception ex)
            {
                Logger.Error("Error checking for driver updates ", ex);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareId, MessageBoxButton.OK);
            }
        }
    }
}
