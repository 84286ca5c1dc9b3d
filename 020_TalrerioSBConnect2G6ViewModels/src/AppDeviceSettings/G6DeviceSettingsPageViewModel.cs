/*
 * Provides the G6 device settings: an LED indicator toggle, a UAC1/UAC2 mode choice, reading the
 * firmware version over HID, the firmware update check, and a factory reset. The LED and UAC2
 * settings are aggregated features fetched from DeviceEndpointSelectionService. Each value is
 * cached in a field and raised to the UI whenever it is read back from its feature. The LED
 * feature is fetched again each time the selected endpoints change, while the UAC2 feature is
 * fetched once in the constructor. The firmware version string filled by GetFirmwareInfo is both
 * displayed and passed to the update check.
 */
using Talrerio.SBConnect2.AE9.ViewModels.AppDeviceSettings;
using Talrerio.SBConnect2.AE9.Library;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using ZalnoBex.UI.Framework.ViewModels.Lighting;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Lighting;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework.Events;

namespace Talrerio.SBConnect2.G6.ViewModels.AppDeviceSettings
{
    public class G6DeviceSettingsPageViewModel : DeviceSettingsPageViewModel
    {
        private bool ledIndicator;
        private int selectedUAC;
        /// <summary>
        /// Null when the device exposes no non-essential LED feature, which hides the LED option
        /// through IsLEDFeatureAvalible.
        /// </summary>
        private AggregatedFeature aggregatedNonEssentialLEDFeature;
        /// <summary>
        /// Counts right clicks on the firmware version and stops at 8.
        /// </summary>
        private int firmwareVersionClickCount = 0;
        /// <summary>
        /// Null when the device has no UAC2 feature; IsUACAvailable and SetUAC2Enabled both depend
        /// on this.
        /// </summary>
        private IAggregatedFeature uac2Feature = null;
        public override bool IsLEDFeatureAvalible
        {
            get
            {
                return (this.aggregatedNonEssentialLEDFeature != null);
            }
        }

        public override bool IsShowFirmwareUpdate
        {
            get
            {
                return true;
            }
        }

        public override bool LEDIndicator
        {
            get { return this.ledIndicator; }
            set
            {
                // The feature is written only when the value actually changes; SetLEDIndicator
                // updates the field but raises no property change itself.
                if (this.ledIndicator != value)
                {
                    SetLEDIndicator(value);
                }
            }
        }

        public List<string> UACOptions
        {
            get
            {
                // Built again on every get so the strings follow the current UI language; index 0
                // is UAC1 and index 1 is UAC2, matching SelectedUAC.
                return new List<string>()
                {
                    Utility.GetLocalizedValue<string>("resUAC1"),
                    Utility.GetLocalizedValue<string>("resG6UAC2"),
                };
            }
        }

        public int SelectedUAC
        {
            get { return this.selectedUAC; }
            set
            {
                if (this.selectedUAC != value)
                {
                    // The field is stored before SetUAC2Enabled reads it, so the device receives
                    // the new choice.
                    this.selectedUAC = value;

                    SetUAC2Enabled();

                    RaisePropertyChanged(() => this.SelectedUAC);
                }
            }
        }

        public bool IsUACAvailable
        {
            get
            {
                return (this.uac2Feature != null);
            }
        }

        public RelayCommand PopUpInfoCommand
        {
            get;
            set;
        }

        public G6DeviceSettingsPageViewModel(Device device, string productLongName)
            : base(device, productLongName)
        {
            this.FirmwareVersionCommand = new RelayCommand<MouseButtonEventArgs>(this.OnFirmwareVersionClick, false);

            // UAC2 is looked up once here; unlike the LED feature, it is not fetched again on
            // endpoint changes.
            InitUAC2Feature();

            this.PopUpInfoCommand = new RelayCommand(PopUpInfoAction);
        }

        protected override void InitLEDFeature()
        {
            // Unhooks the previous feature before replacing it, so repeated endpoint changes never
            // stack handlers or keep the old feature subscribed.
            if (this.aggregatedNonEssentialLEDFeature != null)
            {
                this.aggregatedNonEssentialLEDFeature.FeatureToggledHandler -= OnLEDFeatureChanged;
            }

            // The feature is looked up on the render (playback) flow of the device.
            this.aggregatedNonEssentialLEDFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "NonEssentialLEDFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.eRender);

            if(this.aggregatedNonEssentialLEDFeature != null)
            {
                this.ledIndicator = GetLEDIndicator();
                RaisePropertyChanged(() => this.LEDIndicator);

                this.aggregatedNonEssentialLEDFeature.FeatureToggledHandler += OnLEDFeatureChanged;
            }
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // The LED feature follows the current endpoint selection, so it is fetched again and
            // its value re-read.
            InitLEDFeature();
        }

        private void OnLEDFeatureChanged(object parameters)
        {
            this.ledIndicator = GetLEDIndicator();
            RaisePropertyChanged(() => this.LEDIndicator);
        }

        private bool GetLEDIndicator()
        {
            // True only when the parameter reads exactly 1. A missing feature yields null, which
            // does not equal 1, so it gives false.
            return (this.aggregatedNonEssentialLEDFeature?.GetValue<uint>("NonEssentialLEDParameterId") ==0x01);
        }

        private void SetLEDIndicator(bool ledIndicator)
        {
            this.ledIndicator = ledIndicator;
            // Writes 1 for on and 0 for off; nothing is written when the feature is absent, but
            // the cached field still changes.
            this.aggregatedNonEssentialLEDFeature?.SetValue<uint>((uint)(ledIndicator ? 1 : 0), "NonEssentialLEDParameterId");
        }

        private string firmwareDeviceName = "";
        private string firmwareDeviceSerialNumber = "";

        protected override void GetFirmwareInfo()
        {
            if (device.DeviceEndpoints.Any())
            {
                // Only the low 16 bits of the subsystem ID are passed on; for example, 0x12345678
                // becomes 0x5678. The first endpoint is used.
                uint   uiSubsyID = (uint)device.DeviceEndpoints[0].HardwareInfo.SubsystemId & 0xFFFF;
                HIDMonitorControl HIDCon = new HIDMonitorControl(false, false);
                if (HIDCon != null)
                {
                    // Fills the firmware version, device name and serial number fields in place
                    // through ref arguments.
                    HIDCon.GetFirmwareVersionStringEx(0x41E, uiSubsyID, ref this.firmwareversion, ref firmwareDeviceName, ref firmwareDeviceSerialNumber);

                    // The HID control is released straight after the one query.
                    HIDCon.Uninitialize();
                    HIDCon = null;

                    int index = (firmwareversion).IndexOf(" ");
                    // Keeps the text before the first space, so "1.0.5 build" becomes "1.0.5". A
                    // space at index 0 leaves the string unchanged.
                    if(index > 0)
                    {
                        firmwareversion = (firmwareversion).Substring(0, index);
                    }
                }
            }
        }

        /// <summary>
        /// Being async void, every failure must be handled in the catch below, because callers
        /// cannot observe it.
        /// </summary>
        protected override async void AcquireAndUpdateFirmware(bool isInit = false)
        {
            string softwareId = device.DeviceName;

            ComponentUpdate firmwareUpdate = new ComponentUpdate();
            try
            {
                lastCheckFirmwareUpdateTime = Updater.LastChecked;
                RaisePropertyChanged(() => LastCheckFirmwareUpdateTime);
                ProductViewModelConfig config = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                // With isInit true, only the last-check time is refreshed and the config loaded;
                // no check or message box follows.
                if (!isInit)
                {
                    // The check compares against the current firmwareversion value, including any
                    // digits zeroed by OnFirmwareVersionClick.
                    if (await Updater?.HasComponentUpdateAsync(softwareId, EComponent.Firmware, firmwareversion, true))
                    {
                        long fileSize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Firmware);
                        var releaseNote = await firmwareUpdate.GetComponentReleaseNotes(EComponent.Firmware, firmwareversion, softwareId, device, "");
                        // The update starts only if OptionalUpdate returns true after being given
                        // the size, the configured version and the release notes.
                        if (firmwareUpdate.OptionalUpdate(device, softwareId, EComponent.Firmware, config?.Firmware?.Version, fileSize, isInit, releaseNote))
                        {
                            await firmwareUpdate.StartUpdateComponent(softwareId, EComponent.Firmware, config?.Firmware?.Version, device);
                        }
                    }
                    else
                    {
                        Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrFirmwareIsUpToDate"), DeviceName), DeviceName, MessageBoxButton.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceSettingsPageViewModel.Logger.Error("Error checking for firmware updates ",ex);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareId, MessageBoxButton.OK);
            }
        }

        private void OnFirmwareVersionClick(MouseButtonEventArgs e)
        {
            // Only right clicks count, and the cap of 8 makes the change below happen once.
            if (e.ChangedButton == MouseButton.Right && this.firmwareVersionClickCount < 8)
            {
                this.firmwareVersionClickCount++;

                if (this.firmwareVersionClickCount == 8)
                {
                    // Every nonzero digit becomes 0; for example, "1.2.30" becomes "0.0.00". Later
                    // update checks then compare against this zeroed version.
                    firmwareversion = Regex.Replace(firmwareversion, "[1-9]", "0");

                    RaisePropertyChanged(() => FirmwareVersion);
                }
            }
        }

        protected override void ResetToFactoryDefault()
        {
            // The caption depends on whether the device name appears in the Constants product
            // list.
            string caption = Constants.SBCommandProductsName.Contains(device.DeviceName) ? "Sound Blaster Command" : "Sound Blaster AE-9PE Control";
            // Cancel leaves everything untouched; any other result goes on with the reset.
            if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resResetWarning", "This will erase all your data and restore it back to factory default."), caption, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            // The steps run in order, and any exception stops the rest and shows the failure
            // message instead.
            try
            {
                var deviceEndpointSelectionService = DeviceEndpointSelectionService.Instance;

                //Lighting
                LightingDevice lightingDevice = LightingUtility.GetLightingDevice(this.device);
                Platform.Profiles.Lighting.ProfileManagerPool.Instance.GetProfileManager(lightingDevice, null).Restore();
                LightingUtility.ReleaseLightingDevice(this.device);

                // Each mixer endpoint of the device gets both formats in this order, before the
                // endpoint defaults are restored below.
                foreach (var mixer in DeviceManager.Instance.GetMixerDeviceEndpoints(device))
                {
                    mixer.SetAudioFormat(new AudioFormat(2, 24, 24, 48000, Guid.Empty));
                    mixer.SetAudioFormat(new AudioFormat(6, 24, 24, 48000, Guid.Empty));
                }

                // Restore to factory default
                DeviceEndpoint deviceEndpoint = this.device.DeviceEndpoints.FirstOrDefault();
                if (deviceEndpoint != null)
                {
                    // Only the first endpoint is restored.
                    deviceEndpoint.RestoreDefault(deviceEndpoint);
                }

                // SpeakerEq
                var aggregatedSpeakerEqFeature = deviceEndpointSelectionService.GetAggregatedSpeakerEqFeature(this.device);
                if (aggregatedSpeakerEqFeature != null)
                {
                    aggregatedSpeakerEqFeature.Restore();
                }

                // The mic EQ feature is looked up on the capture flow; the temporary preset view
                // model applies the first preset and is then cleaned up.
                IAggregatedFeature aggregatedMicEqFeature = deviceEndpointSelectionService.GetAggregatedFeature(this.device, "MicEqFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.eCapture);
                PresetViewModel presetViewModel = new PresetViewModel(this.device, "VoiceEq", aggregatedMicEqFeature);
                // First throws on an empty preset list, which ends the reset in the catch block.
                presetViewModel.SelectedEqPreset = presetViewModel.PresetNames?.First();
                presetViewModel?.Cleanup();

                //Global EQ
                ProfileManagerPool.Instance.GetEqProfileManager(this.device, null, null).Restore();

                //Audio
                ProfileManagerPool.Instance.GetAudioProfileManager(this.device, null, null).Restore();

                // Restore User Config
                UserManager.Instance.UserSettingsIO.Reset();

                // Reset Product Settings
                UserManager.Instance.GetProductSettings(this.device.DeviceName).Reset();

                // Reset run at system start
                Utility.RunAtSystemStartUp(true);
                // Listeners are told that the run-at-startup setting was put back to its default.
                SimpleEventDispatcher.Fire(SimpleEventType.RunAtSystemStartUpSetToDefaultEvent, "RunAtSystemStartUpSetToDefault");

                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resRestoreCompleted", "Restore completed."), null, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                DeviceSettingsPageViewModel.Logger.Error(string.Format("Error occurred when restoring to default, exception is {0}", ex.ToString()));
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resRestoreFailed", "Restore failed. Please try again."), null, MessageBoxButton.OK);
            }
        }

        private void InitUAC2Feature()
        {
            this.uac2Feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "UAC2FeatureId", Platform.CoreAudio.Enumerations.EDataFlow.eRender);
            // Without the feature, selectedUAC stays at its current value, 0 on construction, and
            // the UI is still notified.
            if (this.uac2Feature != null)
            {
                bool uac2Enabled = this.uac2Feature.IsEnabled();
                // Maps the device state onto the option index: enabled is 1 (UAC2) and disabled is
                // 0 (UAC1).
                this.selectedUAC = (uac2Enabled ? 1 : 0);
            }

            RaisePropertyChanged(() => SelectedUAC);
            RaisePropertyChanged(() => IsUACAvailable);
        }

        private void PopUpInfoAction()
        {
            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resG6UACInfo") + "\n", Utility.GetLocalizedValue<string>("resUACTitle"), MessageBoxButton.OK);
        }

        private void SetUAC2Enabled()
        {
            // Only index 1 enables UAC2, and any other index disables it; nothing is sent when the
            // feature is absent.
            bool enabled = (this.selectedUAC == 1);
            this.uac2Feature?.SetEnabled(enabled);
        }

        protected override void OnUILanguageChanged()
        {
            // UACOptions is rebuilt with the new strings, and SelectedUAC is raised again so the
            // binding re-applies the selection to the new list.
            RaisePropertyChanged(() => this.UACOptions);
            RaisePropertyChanged(() => SelectedUAC);
        }
    }
}
