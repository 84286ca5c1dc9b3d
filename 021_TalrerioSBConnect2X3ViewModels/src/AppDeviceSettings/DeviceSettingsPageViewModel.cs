/*
 * Backs a device settings page: it turns device features (audio prompt and UAC2 mode) on and off
 * through aggregated features looked up once in the constructor, runs firmware and driver update
 * checks, and performs a factory reset. Feature state is read into private fields at construction
 * without being written back. The public setters push each change to the device before raising
 * change notifications. The factory reset runs a fixed sequence: restore encoder, mixer formats
 * and EQ, reset stored settings, reapply defaults from a product default-settings file, pick a
 * stereo speaker configuration, then ask the device itself to reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using log4net;

using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Services.Products;
using Constants = ZalnoBex.UI.Framework.Utils.Constants;

namespace Talrerio.SBConnect2.X3.ViewModels.AppDeviceSettings
{
    public class DeviceSettingsPageViewModel : CDCDeviceSettingsPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Mirror of the device's audio prompt state; it stays false when the device has no audio
        /// prompt feature.
        /// </summary>
        private bool isAudioPromptOn = false;
        private IAggregatedFeature audioPromptFeature;
        /// <summary>
        /// Right-click counters for the two version labels; each stops at 8, so the digit rewrite
        /// in the click handlers happens only once per view model.
        /// </summary>
        private int firmwareVersionClickCount;
        private int driverVersionClickCount;
        /// <summary>
        /// Null when the device exposes no UAC2 feature; IsUACAvailable and SetUAC2Enabled both
        /// depend on this.
        /// </summary>
        private IAggregatedFeature uac2Feature;

        public RelayCommand ShowTutorialCommand { get; set; }
        
        public RelayCommand PopUpInfoCommand { get; set; }
        
        public bool IsAudioPromptOn
        {
            get => isAudioPromptOn;
            // Only a real change is pushed to the device and announced; with no audio prompt
            // feature, only the local value changes.
            set
            {
                if (value != isAudioPromptOn)
                {
                    isAudioPromptOn = value;
                    audioPromptFeature?.SetEnabled(isAudioPromptOn);
                    RaisePropertyChanged(() => IsAudioPromptOn);
                }
            }
        }

        public bool IsAudioPromptAvailable { get => audioPromptFeature != null; }
        
        public BaseEncoderPageViewModel EncoderPageViewModel { get; set; }
        /// <summary>
        /// Builds a new list on every read, so the localized labels follow the current UI language;
        /// index 0 is UAC1 and index 1 is UAC2, matching SelectedUAC.
        /// </summary>
        public List<string> UACOptions => new List<string>() { Utility.GetLocalizedValue<string>("resUAC1"), Utility.GetLocalizedValue<string>("resUAC2") };
        private int selectedUAC;
        public int SelectedUAC
        {
            get => selectedUAC;
            // An index change is sent to the device through SetUAC2Enabled before the notification
            // is raised.
            set
            {
                if (selectedUAC != value)
                {
                    selectedUAC = value;
                    SetUAC2Enabled();
                    RaisePropertyChanged(() => SelectedUAC);
                }
            }
        }
        public bool IsUACAvailable { get => uac2Feature != null; }

        /// <summary>
        /// Clears the stored flag marking the get-started guide as finished; nothing else is
        /// changed here.
        /// </summary>
        protected virtual void ShowTutorial()
        {
            UserManager.Instance.UserSettingsIO.SetHasFinishedGetStartedGuide(false);
        }
        public DeviceSettingsPageViewModel(Device device, string productLongName) : base(device, productLongName)
        {
            ShowTutorialCommand = new RelayCommand(ShowTutorial);
            DeviceName = productLongName;

            // Base initialization runs first, then the feature lookups, which read the device
            // field set by the base constructor.
            Initialize();
            InitAudioPromptFeature();
            InitUAC2Feature();

            FirmwareVersionCommand = new RelayCommand<MouseButtonEventArgs>(OnFirmwareVersionClick);
            DriverVersionCommand = new RelayCommand<MouseButtonEventArgs>(OnDriverVersionClick);
            PopUpInfoCommand = new RelayCommand(PopUpInfoAction);
        }



        /// <summary>
        /// Counts right-clicks only; on the eighth one every digit 1–9 in the stored firmware
        /// version becomes 0 (for example "2.1.5" becomes "0.0.0") and the bound label is
        /// refreshed, and later clicks leave it unchanged.
        /// </summary>
        private void OnFirmwareVersionClick(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                if (firmwareVersionClickCount < 8)
                {
                    firmwareVersionClickCount++;
                    if (firmwareVersionClickCount == 8)
                    {
                        firmwareversion = Regex.Replace(firmwareversion, "[1-9]", "0");
                        RaisePropertyChanged(() => FirmwareVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Same eight-right-click rule as the firmware label, applied to the stored driver version
        /// string.
        /// </summary>
        private void OnDriverVersionClick(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                if (driverVersionClickCount < 8)
                {
                    driverVersionClickCount++;
                    if (driverVersionClickCount == 8)
                    {
                        driverversion = Regex.Replace(driverversion, "[1-9]", "0");
                        RaisePropertyChanged(() => DriverVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Async void, so everything after the confirmation sits inside the try block; any
        /// exception is logged there and the reset stops at that step.
        /// </summary>
        protected override async void ResetToFactoryDefault()
        {
            if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resResetWarning", "This will erase all your data and restore it back to factory default."), "Sound Blaster Command", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            try
            {
                var devEndptSelSrv = DeviceEndpointSelectionService.Instance;

                var encoder = EncoderPageViewModel;
                encoder?.Restore();

                // Each mixer endpoint first gets the format whose first argument is 2; capture
                // endpoints are then set again with 6, so only render endpoints keep the first
                // format.
                foreach (var mixerDevice in DeviceManager.Instance.GetMixerDeviceEndpoints(device))
                {//Restore the default format for the mixer devices
                    mixerDevice.SetAudioFormat(new AudioFormat(2, 24, 24, 48000));
                    if (mixerDevice.DataFlow == EDataFlow.eCapture)
                    {
                        mixerDevice.SetAudioFormat(new AudioFormat(6, 24, 24, 48000));
                    }
                }

                devEndptSelSrv.GetAggregatedSpeakerEqFeature(device)?.Restore();

                var micEqFeature = devEndptSelSrv.GetAggregatedFeature(device, "MicEqFeatureId", EDataFlow.eCapture);

                // A temporary preset view model over the microphone EQ feature has its selection
                // set to the first preset name and is then cleaned up; an empty preset list makes
                // First throw, which ends the reset in the catch block.
                var presetViewModel = new PresetViewModel(device, "VoiceEq", micEqFeature);
                presetViewModel.SelectedEqPreset = presetViewModel?.PresetNames?.First();
                presetViewModel?.Cleanup();

                // Stored user and product settings are reset before ResetFeatures and the channel
                // mask calls, so the values those steps write go into the freshly reset settings.
                ProfileManagerPool.Instance.GetEqProfileManager(device).RevertAllProfiles();
                UserManager.Instance.UserSettingsIO.Reset();
                UserManager.Instance.GetProductSettings(device.DeviceName).Reset();
                ResetFeatures();
                ProfileManagerPool.Instance.GetAudioProfileManager(device).Restore();
                UserManager.Instance.GetProductSettings(device.DeviceName).SetSelectedHeadphoneChannelMask(1599u);
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedSpeakerChannelMask(1599u);

                // A null speaker config feature throws here and is handled by the catch block; if
                // no stereo configuration with mask 1599 is supported, the current configuration
                // is left unchanged.
                var speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
                var stereoSpkCfg = speakerConfigFeature.GetSupportedSpeakerConfigs()
                    .FirstOrDefault(p => p.SpeakerMode == SpeakerMode.Speaker_Stereo && p.SpeakerChannelMask == 1599u);
                if (stereoSpkCfg != null)
                {
                    speakerConfigFeature.SetSpeakerConfig(stereoSpkCfg);
                }
                Utility.RunAtSystemStartUp(true);
                SimpleEventDispatcher.Fire(SimpleEventType.RunAtSystemStartUpSetToDefaultEvent, "RunAtSystemStartUpSetToDefault");

                // The device-side reset runs last, after all host-side state has been restored; on
                // success a wait-for-device event is fired with the resetting message key, and on
                // failure the user is told to try again.
                if (await DeviceFactoryReset())
                {
                    SimpleEventDispatcher.Fire(SimpleEventType.WaitForDeviceEvent, "resResettingFactoryDefault");
                }
                else
                {
                    Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resRestoreFailed", "Restore failed. Please try again."), null, MessageBoxButton.OK);
                }

            }
            catch (Exception exc)
            {
                // Logs the exception but shows no message box, unlike the failure branch above.
                SimpleEventDispatcher.Fire(SimpleEventType.WaitForDeviceEvent, string.Empty);
                Logger.Error($"Error occurred when restoring to default, exception is {exc}");
            }
        }
        /// <summary>
        /// The last-checked time is always refreshed; when isInit is true the method stops there
        /// and performs no update check.
        /// </summary>
        protected override async void AcquireAndUpdateFirmware(bool isInit = false)
        {
            string softwareId = device.DeviceName;
            ComponentUpdate firmwareUpdate = new ComponentUpdate();
            try
            {
                lastCheckFirmwareUpdateTime = Updater.LastChecked;
                RaisePropertyChanged(() => this.LastCheckFirmwareUpdateTime);
                if (!isInit)
                {
                    // Release notes are requested with an empty version string here, whereas the
                    // driver path passes the new version.
                    bool updateAvailable = await Updater?.HasComponentUpdateAsync(softwareId, EComponent.Firmware, firmwareversion, true);

                    var productConfig = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                    string newVersion = firmwareUpdate.GetVersion(device, EComponent.Firmware, productConfig, true);

                    if (updateAvailable)
                    {
                        long fileSize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Firmware);
                        string news = await firmwareUpdate.GetComponentReleaseNotes(EComponent.Firmware, firmwareversion, softwareId, device, "");
                        // The install starts only when OptionalUpdate returns true for the offered
                        // version, size and notes.
                        if(firmwareUpdate.OptionalUpdate(device, softwareId, EComponent.Firmware, newVersion, fileSize, isInit, news))
                        { 
                            await firmwareUpdate.StartUpdateComponent(softwareId, EComponent.Firmware, newVersion, device);
                        }
                    }
                    else
                    {
                        Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrFirmwareIsUpToDate"), DeviceName), DeviceName, MessageBoxButton.OK);
                    }
                }  
            }
            catch (Exception exc)
            {
                Logger.Error($"Error checking for firmware updates ", exc);
                // Any failure in the check, download sizing or install is logged and reported with
                // the device name as the message title.
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareId, MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Same flow as the firmware path, except the new version and release notes are fetched
        /// before it is known whether an update exists.
        /// </summary>
        protected override async void AcquireAndUpdateDriver(bool isInit = false)
        {
            string softwareId = device.DeviceName;
            ComponentUpdate driverUpdate = new ComponentUpdate();
            try
            {
                lastCheckDriverUpdateTime = Updater.LastChecked;
                RaisePropertyChanged(() => this.LastCheckDriverUpdateTime);
                if (!isInit)
                {
                    bool updateAvailable = await Updater?.HasComponentUpdateAsync(softwareId, EComponent.Driver, driverversion, true);
                    var productConfig = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                    string newVersion = null;

                    newVersion = driverUpdate.GetVersion(device, EComponent.Driver, productConfig, true);
                    var driverReleaseNote = await driverUpdate.GetComponentReleaseNotes(EComponent.Driver, driverversion, softwareId, device, newVersion);
    
                    if (updateAvailable)
                    {
                        long fileSize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Driver);
                        if (driverUpdate.OptionalUpdate(device, softwareId, EComponent.Driver, newVersion, fileSize, isInit, driverReleaseNote))
                        {
                            await driverUpdate.StartUpdateComponent(softwareId, EComponent.Driver, newVersion, device);
                        }
                    }
                    else
                    {
                        Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrDriverIsUpToDate"), DeviceName), DeviceName, MessageBoxButton.OK);
                    }
                }   
            }
            catch (Exception exc)
            {
                Logger.Error($"Error checking for driver updates ", exc);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareId, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Writes the backing field directly so the initial read is not sent back to the device
        /// through the setter.
        /// </summary>
        private void InitAudioPromptFeature()            
        {
            audioPromptFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AudioPromptFeatureId", EDataFlow.eRender);

            if (audioPromptFeature != null)
            {
                isAudioPromptOn = audioPromptFeature.IsEnabled();
            }
            RaisePropertyChanged(() => IsAudioPromptOn);
        }

        /// <summary>
        /// Reapplies each feature's default on/off state from the product's default-settings file;
        /// if the file fails to load, nothing is changed. Features the device lacks are skipped,
        /// and for the four capture features the chosen value is also stored as the last-used state
        /// in product settings.
        /// </summary>
        void ResetFeatures()
        {
            var devEndptSelSrv = DeviceEndpointSelectionService.Instance;

            var deviceDefaultSetting = new DeviceDefaultSetting();
            if (!deviceDefaultSetting.LoadFile(Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), Constants.DeviceDefaultSettingFileName)))
            {
                return;
            }

            // Reused for each feature; each branch sets it from its own key before use, so no
            // value carries over between features.
            bool isEnabled = false;

            var aggreatedFeatureSXFiStereoDirect = devEndptSelSrv.GetAggregatedFeature(device, "StereoDirectFeatureId", EDataFlow.eRender);
            var aggreatedFeatureSXFiScout = devEndptSelSrv.GetAggregatedFeature(device, "ScoutFeatureId", EDataFlow.eRender);
            var aggreatedFeatureMasterOnOff = devEndptSelSrv.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.eRender);
            var aggreatedFeatureSuperXFi = devEndptSelSrv.GetAggregatedFeature(device, "SuperXFiFeatureId", EDataFlow.eRender);
            var aggreatedVoiceFx = devEndptSelSrv.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.eCapture);
            var aggreatedFeatureNoiseReduction = devEndptSelSrv.GetAggregatedFeature(device, "NoiseReductionFeatureId", EDataFlow.eCapture);
            var aggreatedFeatureSmartVolume = devEndptSelSrv.GetAggregatedFeature(device, "MicSVMFeatureId", EDataFlow.eCapture);
            var aggreatedFeatureEchoCanceller = devEndptSelSrv.GetAggregatedFeature(device, "AECFeatureId", EDataFlow.eCapture);
            var aggreatedFeatureMicEq = devEndptSelSrv.GetAggregatedFeature(device, "MicEqFeatureId", EDataFlow.eCapture);

            if (aggreatedFeatureSXFiStereoDirect != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("Direct");
                aggreatedFeatureSXFiStereoDirect.SetEnabled(isEnabled);
            }

            if (aggreatedFeatureSXFiScout != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("Scout");
                aggreatedFeatureSXFiScout.SetEnabled(isEnabled);
            }

            if (aggreatedFeatureMasterOnOff != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("SBXMaster");
                aggreatedFeatureMasterOnOff.SetEnabled(isEnabled);
            }

            if (aggreatedFeatureSuperXFi != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("SXFi");
                aggreatedFeatureSuperXFi.SetEnabled(isEnabled);
            }

            if (aggreatedVoiceFx != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("VoiceMorph");
                aggreatedVoiceFx.SetEnabled(isEnabled);
            }

            if (aggreatedFeatureNoiseReduction != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("NoiseFeature");
                aggreatedFeatureNoiseReduction.SetEnabled(isEnabled);
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastNoiseReductionEnabled(isEnabled);
            }

            if (aggreatedFeatureSmartVolume != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("SvmFeature");
                aggreatedFeatureSmartVolume.SetEnabled(isEnabled);
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastSmartVolumeEnabled(isEnabled);
            }

            if (aggreatedFeatureEchoCanceller != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("EchoFeature");
                aggreatedFeatureEchoCanceller.SetEnabled(isEnabled);
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastEchoCancellationEnabled(isEnabled);
            }

            if (aggreatedFeatureMicEq != null)
            {
                isEnabled = deviceDefaultSetting.GetValue("MicEqFeature");
                aggreatedFeatureMicEq.SetEnabled(isEnabled);
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastMicEqEnabled(isEnabled);
            }
        }
        /// <summary>
        /// The version histories are reloaded after the language change, then UACOptions and
        /// SelectedUAC are raised so the bound selector picks up the newly localized labels and its
        /// current index.
        /// </summary>
        protected override async void OnUILanguageChanged()
        {
            await ComponentVersionHistoryServicePool.Instance.GetFirmwareVersionHistoryService(device).CheckAndRetrieveVersionHistoryAsync(true);
            await ComponentVersionHistoryServicePool.Instance.GetDriverVersionHistoryService(device).CheckAndRetrieveVersionHistoryAsync(true);
            RaisePropertyChanged(() => this.UACOptions);
            RaisePropertyChanged(() => this.SelectedUAC);
        }

        #region UAC2 Selection Feature
        /// <summary>
        /// As with the audio prompt, the backing field is set directly so reading the device state
        /// does not trigger SetUAC2Enabled.
        /// </summary>
        private void InitUAC2Feature()
        {
            uac2Feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "UAC2FeatureId", EDataFlow.eRender);
            if (uac2Feature != null)
            {
                var isUAC2 = uac2Feature.IsEnabled();
                selectedUAC = (isUAC2) ? 1 : 0;
            }
            RaisePropertyChanged(() => SelectedUAC);
            RaisePropertyChanged(() => IsUACAvailable);
        }

        private void PopUpInfoAction()
        {
            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resUACInfo") + "\n", Utility.GetLocalizedValue<string>("resUACTitle"), MessageBoxButton.OK);
        }
        #endregion
        /// <summary>
        /// Index 1 enables UAC2; any other value, including 0, disables it. Without a UAC2 feature
        /// the call does nothing.
        /// </summary>
        private void SetUAC2Enabled()
        {
            var enabled = (selectedUAC == 1) ? true : false;
            uac2Feature?.SetEnabled(enabled);
        }
    }
}
