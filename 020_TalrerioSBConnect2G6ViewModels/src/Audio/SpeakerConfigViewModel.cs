/*
 * Binds a device's output settings to the UI: headphone versus speaker routing, stereo-direct and
 * SPDIF-direct toggles, headphone gain and line-out, and the speaker or headphone channel layout.
 * Each setting is an aggregated device feature looked up by id string; init methods subscribe to
 * its change event, and the handlers reread the device and raise property changes. User changes go
 * the other way: a setter writes the feature, then SetOutput restores the saved layout for the new
 * state and applies it through SpeakerConfigChanged or HeadphoneConfigChanged. Chosen layouts
 * persist as channel masks in per-product settings, in four slots: speaker or headphone, each
 * normal or direct.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using ZalnoBex.UI.Framework.CMDDialogs;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features;

namespace Talrerio.SBConnect2.G6.ViewModels.Audio
{
    public class SpeakerConfigViewModel : CMDSpeakerConfigViewModel
    {
        #region data members
        /// <summary>
        /// The setters and GetOutputMode keep isHeadphone and isSpeaker as opposites. Both stay
        /// false until GetOutputMode reads the multiplex feature.
        /// </summary>
        protected bool isHeadphone = false;
        protected bool isSpeaker = false;
        /// <summary>
        /// The multiplex output feature, set in InitOutputMode; parameter value 4 means headphone
        /// and 2 means speaker.
        /// </summary>
        private AggregatedFeature outputModeFeature;
        /// <summary>
        /// Created only when the device exposes the calibration feature; IsCalibrationBtnAvailable
        /// tests it for null.
        /// </summary>
        private CMDCalibrationPageViewModel calibrationViewModel;
        /// <summary>
        /// Stays null when the device lacks stereo direct, which hides direct mode and the filter
        /// section through IsDirectModeAvailable and IsFilterAvailable.
        /// </summary>
        private AggregatedFeature aggregatedStereoDirectFeature;
        private AggregatedFeature aggregatedSpdifDirectFeature;
        /// <summary>
        /// Cached SPDIF-direct state; IsSPDIFDirect reports it only while stereo direct is off.
        /// </summary>
        private bool isSPDIFDirect = false;
        /// <summary>
        /// While enabled this feature maps to index 1 (high gain) of the headphone load lists;
        /// disabled maps to index 0.
        /// </summary>
        private AggregatedFeature headphoneGainFeature;
        private AggregatedFeature headphoneGainSaveFeature;
        /// <summary>
        /// Looked up only when no headphone output feature exists, so
        /// IsUSBHpVirtualizationAvailable is false whenever that feature is present.
        /// </summary>
        private AggregatedFeature aggregatedSpeakerHRTFFeature;
        /// <summary>
        /// Holds short labels at the same indexes as HeadphoneLoadDisplay; both lists are filled
        /// together in InitializeHeadphoneLoad.
        /// </summary>
        private List<string> HPLoadDisplayShort = new List<string>();
        #endregion

        #region Public Properties
        public override bool IsDirectMode
        {
            get => isDirectMode;
            // The field is updated first because SetStereoDirect writes it to the device and
            // SetOutput uses it to choose the direct or the normal mask slot.
            set
            {
                if (value != isDirectMode)
                {
                    isDirectMode = value;
                    
                    // Set Stereo Direct feature
                    SetStereoDirect();
                    // after set stereo direct, reapply the output config
                    SetOutput();

                    RaisePropertyChanged(() => IsDirectMode);
                }
            }
        }

        public bool IsSPDIFDirect
        {
            // Stereo direct overrides SPDIF direct: with isDirectMode true this returns false even
            // when isSPDIFDirect is true.
            get => !isDirectMode && isSPDIFDirect;
            set
            {
                // Either value also turns stereo direct off through the overload, which writes the
                // device only if the state changes. Example: stereo direct on, user sets true, so
                // isSPDIFDirect becomes true, isDirectMode false and the getter returns true.
                // SetOutput is not called here.
                SetSPDIFDirect(value);
                SetStereoDirect(false);
                RaisePropertyChanged(() => IsDirectMode);
                RaisePropertyChanged(() => IsSPDIFDirect);
            }
        }

        public bool IsHeadphone
        {
            get => isHeadphone;
            set
            {
                // The new flag must be set before SetOutputMode, which reads isHeadphone to choose
                // between multiplex value 4 and 2.
                if(isHeadphone != value)
                {
                    isHeadphone = value;
                    isSpeaker = !isHeadphone;
                    
                    SetOutputMode();
                    RaisePropertyChanged(() => IsSpeaker);
                    
                    // Applies the saved layout for the side just selected, for example the
                    // headphone mask when switching to headphones.
                    SetOutput();

                    RaisePropertyChanged(() => IsHeadphone);
                }
            }
        }

        public bool IsSpeaker
        {
            get => isSpeaker;
            set
            {
                // Mirror of IsHeadphone: the complement flag, the multiplex write, then SetOutput
                // for the new side.
                if (isSpeaker != value)
                {
                    isSpeaker = value;
                    isHeadphone = !isSpeaker;

                    SetOutputMode();
                    RaisePropertyChanged(() => IsHeadphone);
                    
                    SetOutput();

                    RaisePropertyChanged(() => IsSpeaker);
                }
            }
        }

        public override bool IsDirectModeAvailable => aggregatedStereoDirectFeature != null;
        public bool IsSPDIFModeAvailable => aggregatedSpdifDirectFeature != null;
        public override bool IsHPLoadAvailable => headphoneGainFeature != null;
        public override bool IsAEHpVirtualizationAvailable => false;
        public override bool IsUSBHpVirtualizationAvailable => aggregatedSpeakerHRTFFeature != null;
        public override bool IsFilterAvailable
        {
            get
            {
                // Needs both the stereo-direct feature and at least one filter item; FiltersVM is
                // created in InitFilterVM.
                return ((aggregatedStereoDirectFeature != null) && (FiltersVM.FilterItems != null && FiltersVM.FilterItems.Count > 0));
            }
        }

        public override bool IsShowHpConfigBtn => headphoneGainFeature != null;
        /// <summary>
        /// The short label (normal or high gain) matching the selected headphone load, kept in step
        /// by InitializeHeadphoneLoad and SelectedHeadphoneLoadChanged.
        /// </summary>
        public string SelectedHPLoad { get; set; }

        public override bool IsFullRangeSpeakerAvailable => false;

        public override bool IsHPLineOut
        {
            get { return isHPLineOut; }
            set
            {
                if (value != isHPLineOut)
                {
                    isHPLineOut = value;
                    RaisePropertyChanged(() => IsHPLineOut);
                    // The null-conditional in SetSpeakerHRTF makes this a no-op without the HRTF
                    // feature. SetOutput then reapplies the layout; in speaker mode with line-out
                    // on it reapplies the headphone layout instead of the speaker one.
                    SetSpeakerHRTF(isHPLineOut);
                    RaisePropertyChanged(() => IsShowHPLineOut);
                    SetOutput();
                }
            }
        }

        public override int SelectedHeadphoneConfig
        {
            get 
            {
                // This condition happens when the speaker config list is empty due to disabled speaker feature
                if (selectedHeadphoneConfig == -1)
                {
                    return 0;
                }
                return selectedHeadphoneConfig; 
            }
            set
            {
                // Only a different index is applied to the device through HeadphoneConfigChanged;
                // setting the same value sends nothing.
                if (value != selectedHeadphoneConfig)
                {
                    selectedHeadphoneConfig = value;
                    HeadphoneConfigChanged();
                }
            }
        }
        public string SelectedHeadphoneConfigName { get; set; }

        public override bool HasSubWoofer => false;

        public override bool IsBassSliderEnabled => true;
        #endregion

        #region constructor
        public SpeakerConfigViewModel(Device device) : base(device)
        {
        }
        #endregion

        #region Initialization
        protected override void InitFilterVM()
        {
            FiltersVM = new BaseFiltersPageViewModel(device);
        }

        protected override void InitializeCalibrationPage()
        {
            // Without this feature calibrationViewModel stays null and the calibration button
            // stays hidden.
            if (DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId") != null)
            {
                calibrationViewModel = new CMDCalibrationPageViewModel(device);
            }
        }

        protected override void InitializeSetupSpeakerConfig()
        {
            supportedSpeakerConfigs.Clear();
            // The list keeps only device layouts that have an entry in
            // speakerConfigToResourceDict. A missing key makes the indexer throw, which is caught
            // and logged, so unknown layouts are skipped in device order. RefreshSpkConfigNames
            // indexes the same dictionary with these entries, so it cannot miss a key.
            List<SpeakerConfig> tempConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs();
            for (int i = 0; i < tempConfigs.Count; ++i)
            {
                try
                {
                    string tempConfig = AudioConstants.speakerConfigToResourceDict[tempConfigs[i]];
                    supportedSpeakerConfigs.Add(tempConfigs[i]);
                }
                catch
                {
                    Logger.Warn(string.Format("SpeakerConfig not supported by app {0}", tempConfigs[i]));
                }
            }
            // Both refreshes need the filtered list, so they run after the loop.
            RefreshSpeakerConfig();
            RefreshSpkConfigNames();
        }

        protected override void InitializeSetupHeadphoneConfig()
        {
            supportedHeadphoneConfigs.Clear();
            // Built by the same filter from the same device list as supportedSpeakerConfigs, so an
            // index into one names the same layout in the other; SetOutput and
            // RefreshSelectedHpConfigName rely on that.
            List<SpeakerConfig> tempConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs();
            for (int i = 0; i < tempConfigs.Count; ++i)
            {
                try
                {
                    string tempConfig = AudioConstants.speakerConfigToResourceDict[tempConfigs[i]];
                    supportedHeadphoneConfigs.Add(tempConfigs[i]);
                }
                catch
                {
                    Logger.Warn(string.Format("SpeakerConfig not supported by app {0}", tempConfigs[i]));
                }
            }
            RefreshHeadphoneConfig();
        }
        #endregion

        #region Refresh Methods
        protected override void RefreshHeadphoneConfig()
        {
            // With no feature or no current layout the method returns before touching the
            // selection or IsEnabled.
            SpeakerConfig currentSpeakerConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (currentSpeakerConfig == null)
            {
                return;
            }

            if (isHeadphone)
            {
                // Matches by Equals on the whole layout, while RefreshSpeakerConfig matches by
                // channel mask only. FindIndex returns -1 when nothing matches.
                selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.Equals(currentSpeakerConfig));
            }

            // check if current device supports Direct mode
            GetIsDirectMode();
            if (!isDirectMode)
            {
                // In speaker mode, or when no layout matched, the index comes from the saved
                // headphone mask. Null, uint.MaxValue and 0 count as unset and leave the index
                // unchanged, possibly -1. Example: saved mask 3 gives the index of the layout
                // whose mask is 3.
                if (selectedHeadphoneConfig < 0 || isHeadphone == false)
                {
                    uint? selectedSpkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedHeadphoneChannelMask();
                    if (selectedSpkChannelMask != null && selectedSpkChannelMask != uint.MaxValue && selectedSpkChannelMask != 0)
                    {
                        selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpkChannelMask);
                    }
                }
            }
            else
            {
                if (selectedHeadphoneConfig < 0 || isHeadphone == false)
                {
                    // Same fallback, but from the direct-mode headphone slot, so direct and normal
                    // mode each remember their own layout.
                    uint? selectedSpkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectHeadphoneChannelMask();
                    if (selectedSpkChannelMask != null && selectedSpkChannelMask != uint.MaxValue && selectedSpkChannelMask != 0)
                    {
                        selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpkChannelMask);
                    }
                }
            }

            RaisePropertyChanged(() => SelectedHeadphoneConfig);
            // Saves only in headphone mode (SaveSelectedHpChannelMask returns when isSpeaker), so
            // a refresh in speaker mode never overwrites the headphone slot.
            SaveSelectedHpChannelMask();

            // Disable headphone config and EQ section
            IsEnabled = !isDirectMode;
            RaisePropertyChanged(() => IsDirectMode);
            RaisePropertyChanged(() => IsEnabled);

            RaisePropertyChanged(() => IsBassSliderEnabled);
            RefreshBassFeature();
            RefreshSpkConfigNames();
            RefreshSelectedHpConfigName();
        }

        protected override void RefreshSpeakerConfig()
        {
            SpeakerConfig currentSpeakerConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (currentSpeakerConfig == null)
            {
                return;
            }

            if (isSpeaker)
            {
                // Compares channel masks, not whole layouts, so a device layout with the same mask
                // as a listed one still selects it.
                selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == currentSpeakerConfig.SpeakerChannelMask);
            }

            // check if current device supports Direct mode
            GetIsDirectMode();
            if (!isDirectMode)
            {
                // Same fallback as the headphone refresh: a saved mask from the normal speaker
                // slot, with null, uint.MaxValue or 0 treated as unset.
                if(selectedSpeakerConfig < 0 || isSpeaker == false)
                {
                    uint? selectedSpkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask();
                    if (selectedSpkChannelMask != null && selectedSpkChannelMask != uint.MaxValue && selectedSpkChannelMask != 0)
                    {
                        selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpkChannelMask);
                    }
                }
            }
            else
            {
                if (selectedSpeakerConfig < 0 || isSpeaker == false)
                {
                    uint? selectedSpkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask();
                    if (selectedSpkChannelMask != null && selectedSpkChannelMask != uint.MaxValue && selectedSpkChannelMask != 0)
                    {
                        selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpkChannelMask);
                    }
                }
            }

            RaisePropertyChanged(() => SelectedSpeakerConfig);
            // Saves nothing unless in speaker mode with line-out off; see
            // SaveSelectedSpkChannelMask.
            SaveSelectedSpkChannelMask();

            // Disable speaker config and EQ section
            IsEnabled = !isDirectMode;
            RaisePropertyChanged(() => IsDirectMode);
            RaisePropertyChanged(() => IsEnabled);

            RaisePropertyChanged(() => IsBassSliderEnabled);
            RefreshBassFeature();
            RefreshSpkConfigNames();
        }

        public override bool IsHPAvailable
        {
            // Tests the speaker list, which holds the same layouts as the headphone list.
            get { return supportedSpeakerConfigs.Count != 0; }
        }
        #endregion

        #region Audio Enhancement Methods
        protected override void InitStereoDirectFeature()
        {
            if (this.aggregatedStereoDirectFeature != null)
            {
                // Detaching the old handler before the lookup keeps repeated init calls from
                // stacking subscriptions on one feature.
                this.aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder -= OnStereoDirectFeatureChanged;
            }
            this.aggregatedStereoDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "StereoDirectFeatureId");
            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder += OnStereoDirectFeatureChanged;
                // Seeds direct mode from the device so the first binding shows the real state.
                isDirectMode = GetStereoDirect();
                RaisePropertyChanged(() => IsDirectMode);
            }

            if (aggregatedSpdifDirectFeature != null)
            {
                aggregatedSpdifDirectFeature.EffectParameterValueChangedHanlder -= OnSPDIFDirectChanged;
            }
            aggregatedSpdifDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SPDIFOutDirectFeatureId");
            if (aggregatedSpdifDirectFeature != null)
            {
                // The SPDIF state is read before subscribing and raises no property change here;
                // the UI picks it up on the next IsSPDIFDirect notification.
                isSPDIFDirect = GetSPDIFDirect();
                aggregatedSpdifDirectFeature.EffectParameterValueChangedHanlder += OnSPDIFDirectChanged;
            }
        }

        protected override void InitHeadphoneLoadFeature()
        {
            // Both features are looked up on their own; InitializeHeadphoneLoad reads the save
            // feature whenever the gain feature is present.
            headphoneGainFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "HeadphoneGainFeatureId");
            headphoneGainSaveFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "HeadphoneGainSaveFeatureId");
        }

        protected override void InitSpeakerConfigFeature()
        {
            base.InitSpeakerConfigFeature();
            InitOutputMode();

            ProductSettings settings = UserManager.Instance.GetProductSettings(device.DeviceName);
            uint selectedSpeakerChannelMask = settings?.GetSelectedSpeakerChannelMask() ?? uint.MaxValue;
            // Runs after the base init and output-mode setup. It queries the layout feature with
            // null-conditionals, so it does nothing when that feature is absent.
            CheckConfictedChannelMask();
        }

        private void InitOutputMode()
        {
            if(outputModeFeature != null)
            {
                outputModeFeature.EffectParameterValueChangedHanlder -= OnOutputModeChanged;
            }
            // Same detach, look up, reattach pattern as the stereo-direct init; GetOutputMode runs
            // before subscribing so the flags hold the device's state first.
            outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId");
            if (outputModeFeature != null)
            {
                GetOutputMode();
                outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged;
            }
        }

        /// <summary>
        /// A device-side change only rereads the flags and audio qualities. SetOutput is not
        /// called, so no layout is rewritten.
        /// </summary>
        private void OnOutputModeChanged(object parameters)
        {
            GetOutputMode();
            InitAudioQualities();
        }

        private void GetOutputMode()
        {
            uint value = outputModeFeature.GetValue<uint>("MultiplexOutputParameterId");
            // Only 4 counts as headphone; any other value, such as 2, selects speaker.
            isHeadphone = (value == 4);
            RaisePropertyChanged(() => IsHeadphone);
            isSpeaker = !IsHeadphone;
            RaisePropertyChanged(() => IsSpeaker);
        }
        /// <summary>
        /// Does nothing here, so direct mode is never recomputed during the refresh methods.
        /// </summary>
        protected override void GetIsDirectMode()
        {
            // no need to do anything for G6
        }

        private void SetOutputMode()
        {
            // The cast on 2 makes both branches uint; 4 selects headphone output and 2 speaker
            // output.
            uint value = isHeadphone ? 4 : (uint)2;
            outputModeFeature.SetValue(value, "MultiplexOutputParameterId");
        }
        protected override void SetOutput()
        {
            // Check whether Headphone is selected or not
            if (isHeadphone)
            {
                uint? selectedSpeakerChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedHeadphoneChannelMask();
                if (isDirectMode)
                {
                    selectedSpeakerChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectHeadphoneChannelMask();
                }
                if (selectedSpeakerChannelMask == null || selectedSpeakerChannelMask == uint.MaxValue || selectedSpeakerChannelMask == 0)
                {
                    // if no value, then choose stereo
                    selectedSpeakerChannelMask = 3;
                }
                // Searches supportedSpeakerConfigs for a headphone index; this matches because
                // both lists are filtered identically. With no layout of that mask the index is
                // -1, which goes to the base validation in HeadphoneConfigChanged.
                selectedHeadphoneConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpeakerChannelMask);
                HeadphoneConfigChanged();
                return;
            }

            // Select speaker by default
            uint? speakerChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask();
            if(isDirectMode)
            {
                speakerChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask();
            }
            if (speakerChannelMask == null || speakerChannelMask == uint.MaxValue || speakerChannelMask == 0)
            {
                // if no value, then choose stereo
                speakerChannelMask = 3;
            }
            // Stored in the field directly; SpeakerConfigChanged reads it back through
            // SelectedSpeakerConfig.
            selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);

            // With line-out on, speaker mode reapplies the existing headphone selection instead.
            // SaveSelectedSpkChannelMask skips saving in that state.
            if (isHPLineOut)
            {
                HeadphoneConfigChanged();
            }
            else
            {
                SpeakerConfigChanged();
            }
        }
        #endregion

        #region G6 event handles
        protected override void OpenHPConfigDialog(object obj)
        {
            // The dialog binds to this view model, so its controls share these properties.
            // ShowDialog blocks until the dialog closes, with the main window as owner.
            HeadphoneConfigDialog dialog = new HeadphoneConfigDialog();
            dialog.DataContext = this;
            dialog.InitializeComponent();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }
        #endregion

        #region Refresh Dropdown
        protected override void RefreshSpkConfigNames()
        {
            // Refresh Speaker config name
            SpeakerConfigName.Clear();
            List<SpeakerConfig> tempConfigs = new List<SpeakerConfig>();
            // Reuses the same list object; the new list created on the line above is discarded.
            tempConfigs = supportedSpeakerConfigs;

            if (tempConfigs.Count == 0)
            {
                // With no layouts the list is left empty, and neither the change notice nor the
                // selected-name refreshes run.
                return;
            }

            foreach (var spkConfig in tempConfigs)
            {
                SpeakerConfig tempSpeakerConfig = spkConfig;
                if (isDirectMode)
                {
                    // In direct mode this takes the first entry with the same mask from the same
                    // list, which is this entry or an earlier one sharing its mask.
                    tempSpeakerConfig = supportedSpeakerConfigs.FirstOrDefault(p => p.SpeakerChannelMask == spkConfig.SpeakerChannelMask);
                }
                string tempConfig = AudioConstants.speakerConfigToResourceDict[tempSpeakerConfig];
                // Stereo (mask 3) gets no virtual prefix or surround suffix, so its name is just
                // the resource name with a space on each side. Other masks read as prefix, name,
                // suffix separated by spaces.
                string tempVirtualTitle = spkConfig.SpeakerChannelMask == 3 ? "" : Utility.GetLocalizedValue<string>("CMSSVirtualTitle");
                string tempHeadphone = spkConfig.SpeakerChannelMask == 3 ? "" : Utility.GetLocalizedValue<string>("CMSSSurroundFeatureTitle");
                SpeakerConfigName.Add(tempVirtualTitle + " " + Utility.GetLocalizedValue<string>("resSpeakerConfig" + tempConfig) + " " + tempHeadphone);
            }
            RaisePropertyChanged(() => SpeakerConfigName);

            RefreshSelectedSpkConfigName();
            RefreshSelectedHpConfigName();
        }
        #endregion

        #region G6 speaker config combobox changed events
        public override void SpeakerConfigChanged()
        {
            // The base validation decides whether the index can be used; a rejected index changes
            // nothing on the device.
            if (!ValidateSpeakerConfigChange(SelectedSpeakerConfig))
            {
                return;
            }
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(supportedSpeakerConfigs[SelectedSpeakerConfig]);
            SaveSelectedSpkChannelMask();
            // The analytics label comes from speakerConfigToNameDict, keyed by the same layout
            // object that was applied.
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", AudioConstants.speakerConfigToNameDict[supportedSpeakerConfigs[SelectedSpeakerConfig]], 0);

            // Picking a layout while the built-in speaker type is selected moves the type to
            // Desktop; RefreshBassFeature skips Builtin.
            if (selectedSpeakerType.ConfigId == "Builtin")
            {
                // Set speaker type to desktop
                SelectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == "Desktop");
            }

            UpdateSpeakerTestPageViewModel();
            RaisePropertyChanged(() => SpkTestPageViewModel);
            RaisePropertyChanged(() => HasSubWoofer);
            RaisePropertyChanged(() => SelectedSpeakerType);
            RefreshSelectedSpkConfigName();
            InitAudioQualities();
        }

        public override void HeadphoneConfigChanged()
        {
            // Uses the raw field, so -1 reaches the validation instead of the 0 that the property
            // getter shows.
            if (!ValidateHeadphoneConfigChange(selectedHeadphoneConfig))
            {
                return;
            }
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(supportedHeadphoneConfigs[selectedHeadphoneConfig]);
            // Saves only in headphone mode; when SetOutput calls this in speaker mode with
            // line-out on, nothing is saved.
            SaveSelectedHpChannelMask();
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", AudioConstants.speakerConfigToNameDict[supportedHeadphoneConfigs[selectedHeadphoneConfig]], 0);

            UpdateSpeakerTestPageViewModel();
            RaisePropertyChanged(() => SpkTestPageViewModel);
            RefreshSelectedHpConfigName();
        }
        #endregion

        #region G6 Stereo Direct
        private void OnStereoDirectFeatureChanged(object parameters)
        {
            // A uint payload is used directly, with any nonzero value meaning on; any other
            // payload triggers a read from the device. SetOutput is not called, so the layout is
            // not reapplied, and only names and button flags refresh.
            if (parameters != null && parameters is uint)
            {
                uint stereoDirectValue = (uint)parameters;
                isDirectMode = stereoDirectValue != 0;
            }
            else
            {
                isDirectMode = GetStereoDirect();
            }

            RaisePropertyChanged(() => IsDirectMode);
            RefreshSpkConfigNames();

            RaisePropertyChanged(() => IsShowNormalSpkMode);
            RaisePropertyChanged(() => IsSPConfigBtnAvailable);
            RaisePropertyChanged(() => IsCalibrationBtnAvailable);
            InitAudioQualities();
        }

        public override bool IsSPConfigBtnAvailable
        {
            get
            {
                // Speaker layout setup is offered only in speaker mode with direct mode off.
                return !IsDirectMode && IsSpeaker;
            }
        }

        public bool IsCalibrationBtnAvailable
        {
            get
            {
                return !IsDirectMode && IsSpeaker && calibrationViewModel != null;
            }
        }

        protected bool GetStereoDirect()
        {
            var stereoDirectFeature = aggregatedStereoDirectFeature;
            if (stereoDirectFeature == null)
            {
                return false;
            }
            // Only a parameter value of exactly 1 reads as on; a missing feature reads as off.
            return (stereoDirectFeature.GetValue<uint>("StereoDirectParameterId") == 1);
        }

        protected void SetStereoDirect()
        {
            // Writes the current field whether or not it changed, so callers must update
            // isDirectMode first, as the IsDirectMode setter does.
            aggregatedStereoDirectFeature?.SetValue((uint)(isDirectMode ? 1 : 0), "StereoDirectParameterId");
        }

        private void SetStereoDirect(bool stereoDirect)
        {
            // Updates the field before writing, and skips the device write when the state already
            // matches.
            if (isDirectMode != stereoDirect)
            {
                isDirectMode = stereoDirect;
                aggregatedStereoDirectFeature?.SetValue((uint)(stereoDirect ? 1 : 0), "StereoDirectParameterId");
            }
        }

        private bool GetSPDIFDirect()
        {
            var spdifDirectFeature = aggregatedSpdifDirectFeature;
            if(spdifDirectFeature == null)
            {
                return false;
            }
            // Like GetStereoDirect, exactly 1 means on.
            return (spdifDirectFeature.GetValue<uint>("SPDIFOutDirectParameterId") == 1);
        }

        private void SetSPDIFDirect(bool spdifDirect)
        {
            if (isSPDIFDirect != spdifDirect)
            {
                // Writes only on change; the null-conditional skips the device when the feature is
                // absent while the field is still updated.
                isSPDIFDirect = spdifDirect;
                aggregatedSpdifDirectFeature?.SetValue((uint)(spdifDirect? 1 : 0), "SPDIFOutDirectParameterId");
            }
        }

        private void OnSPDIFDirectChanged(object parameters)
        {
            // Rereads the device instead of using the payload. IsDirectMode is raised too because
            // IsSPDIFDirect depends on both flags.
            isSPDIFDirect = (aggregatedSpdifDirectFeature.GetValue<uint>("SPDIFOutDirectParameterId") == 1);
            RaisePropertyChanged(() => IsSPDIFDirect);
            RaisePropertyChanged(() => IsDirectMode);
        }
        #endregion

        #region G6 Headphone Virtualization
        protected override void InitializeHeadphoneVirtualization()
        {
            if(aggregatedHeadphoneOutputFeature != null)
            {
                // A headphone output value of 1 means line-out. In this branch the HRTF feature is
                // never looked up.
                int hpOutput = (int)aggregatedHeadphoneOutputFeature.GetHeadphoneOutput();
                isHPLineOut = (hpOutput == 1);
                RaisePropertyChanged(() => IsHPLineOut);
            }
            else
            {
                // Without a headphone output feature the HRTF feature's state supplies the
                // line-out flag instead.
                InitializeSpeakerHRTFFeature();
            }
            InitializeHeadphoneLoad();
        }

        protected override void InitializeHeadphoneLoad()
        {
            if (headphoneGainFeature != null)
            {
                // Refresh headphone load items
                HeadphoneLoadDisplay.Clear();
                // The long and short lists are filled in the same order: index 0 is normal gain
                // (32 ohm) and index 1 is high gain (150 ohm).
                HeadphoneLoadDisplay.Add(Utility.GetLocalizedValue<string>("resHeadphoneLoado32"));
                HeadphoneLoadDisplay.Add(Utility.GetLocalizedValue<string>("resHeadphoneLoado150"));

                HPLoadDisplayShort.Clear();
                HPLoadDisplayShort.Add(Utility.GetLocalizedValue<string>("resHpGainNormal"));
                HPLoadDisplayShort.Add(Utility.GetLocalizedValue<string>("resHpGainHigh"));
                
                // Example: gain feature enabled gives index 1, so the second long label and "high"
                // short label are selected.
                var selectedIndex = headphoneGainFeature.IsEnabled()? 1 : 0;
                selectedHeadphoneLoad = HeadphoneLoadDisplay[selectedIndex];
                // Writes the backing fields and raises notices directly, so the change handlers
                // that write the device do not run during init.
                retainHeadphoneLoad = headphoneGainSaveFeature.IsEnabled();
                RaisePropertyChanged(() => SelectedHeadphoneLoad);
                RaisePropertyChanged(() => RetainHeadphoneLoad);

                SelectedHPLoad = HPLoadDisplayShort[selectedIndex];
                RaisePropertyChanged(() => SelectedHPLoad);
            }
        }

        private void InitializeSpeakerHRTFFeature()
        {
            if (this.aggregatedSpeakerHRTFFeature != null)
            {
                this.aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder -= OnSpeakerHRTFFeatureChanged;
            }
            this.aggregatedSpeakerHRTFFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SpeakerHRTFFeatureId");
            if (aggregatedSpeakerHRTFFeature != null)
            {
                aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder += OnSpeakerHRTFFeatureChanged;
                // Sets the field without raising IsHPLineOut; InitializeHeadphoneVirtualization
                // raises it only in its other branch.
                isHPLineOut = GetSpeakerHRTF();
            }
        }

        protected override void SelectedHeadphoneLoadChanged()
        {
            // The index into the long list decides the gain: 0 disables it and any other index
            // enables it, and the short label at the same index follows.
            int selectedIndex = HeadphoneLoadDisplay.IndexOf(selectedHeadphoneLoad);
            headphoneGainFeature.SetEnabled(selectedIndex == 0 ? false : true);
            SelectedHPLoad = HPLoadDisplayShort[selectedIndex];
            RaisePropertyChanged(() => SelectedHPLoad);
        }

        protected override void SelectedHeadphoneOutputChanged()
        {
            // The line-out flag goes to the headphone output feature, while the IsHPLineOut setter
            // writes the HRTF feature.
            aggregatedHeadphoneOutputFeature.SetEnabled(isHPLineOut);
        }

        protected override void RetainHeadphoneLoadChanged()
        {
            headphoneGainSaveFeature.SetEnabled(retainHeadphoneLoad);
        }

        protected override SpeakerConfig GetSpeakerConfig()
        {
            // Both save methods call this and return when it gives null.
            return aggregatedSpeakerConfigFeature.GetSpeakerConfig();
        }

        private void OnSpeakerHRTFFeatureChanged(object parameters)
        {
            // Rereads the device instead of trusting the payload, then notifies the binding.
            isHPLineOut = GetSpeakerHRTF();
            RaisePropertyChanged(() => IsHPLineOut);
        }

        private bool GetSpeakerHRTF()
        {
            var speakerHRTFFeature = aggregatedSpeakerHRTFFeature;
            if (speakerHRTFFeature == null)
            {
                return false;
            }
            // Only a value of exactly 1 counts as line-out on.
            return (speakerHRTFFeature.GetValue<uint>("SpeakerHRTFParameterId") == 1);
        }

        private void SetSpeakerHRTF(bool speakerHRTF)
        {
            // 1 for on, 0 for off; a missing feature makes this a no-op.
            aggregatedSpeakerHRTFFeature?.SetValue((uint)(speakerHRTF ? 1 : 0), "SpeakerHRTFParameterId");
        }
        #endregion

        #region Discrete mode and conflict handling
        /// <summary>
        /// A saved speaker mask that the device offers only as a headphone layout conflicts with
        /// the speaker slot: it is cleared (uint.MaxValue), so SetOutput falls back to stereo.
        /// </summary>
        private void CheckConfictedChannelMask()
        {
            ProductSettings settings = UserManager.Instance.GetProductSettings(device.DeviceName);
            // Keeps the supported layouts whose mask equals the saved speaker mask. With null
            // settings the comparison against a null uint? is never true, so the list is empty.
            List<SpeakerConfig> configs = aggregatedSpeakerConfigFeature?.GetSupportedSpeakerConfigs()?.Where(c => c.SpeakerChannelMask == settings?.GetSelectedSpeakerChannelMask()).ToList();
            // Clears the slot only if at least one layout matches and every match is a headphone
            // layout. Example: saved mask matches one headphone and one speaker layout, so the
            // mask is kept. With no match at all it is also kept.
            if (configs != null && configs.Count > 0 && configs.All(c => c.SpeakerMode == SpeakerMode.Headphone))
            {
                settings.SetSelectedSpeakerChannelMask(uint.MaxValue);
            }
        }

        protected override void SaveSelectedSpkChannelMask()
        {
            SpeakerConfig config = GetSpeakerConfig();
            // The mask is saved from the device's current layout, and only while speakers are
            // active without line-out; otherwise the speaker slot keeps its earlier value.
            if(config == null || (!isSpeaker) || isHPLineOut)
            {
                return;
            }
            // Direct and normal mode write separate slots, so leaving direct mode restores the
            // normal choice.
            if (isDirectMode)
            {
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedDirectSpeakerChannelMask(config.SpeakerChannelMask);
            }
            else
            {
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedSpeakerChannelMask(config.SpeakerChannelMask);
            }
        }

        private void SaveSelectedHpChannelMask()
        {
            SpeakerConfig config = GetSpeakerConfig();
            // Saves only when not in speaker mode, so the headphone slot holds only layouts
            // applied while headphones were active.
            if (config == null || isSpeaker)
            {
                return;
            }
            if(isDirectMode)
            {
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedDirectHeadphoneChannelMask(config.SpeakerChannelMask);
            }
            else
            {
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedHeadphoneChannelMask(config.SpeakerChannelMask);
            }
        }

        private void RefreshSelectedHpConfigName()
        {
            if(aggregatedSpeakerConfigFeature == null)
            {
                return;
            }
            // Starts from the saved headphone mask, replaced below by the direct slot when in
            // direct mode.
            uint selectedSpkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName).GetSelectedHeadphoneChannelMask();
            uint currSpkChannelMask = aggregatedSpeakerConfigFeature.GetSpeakerConfig()?.SpeakerChannelMask ?? uint.MaxValue;

            if (isDirectMode)
            {
                selectedSpkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName).GetSelectedDirectHeadphoneChannelMask();
            }

            // In headphone mode every branch ends at the device's current mask (uint.MaxValue if
            // it reports none). In speaker mode the saved mask is kept, with uint.MaxValue mapped
            // to 3 and 0 left to fail the lookup below.
            if(selectedSpkChannelMask == 0 && currSpkChannelMask != uint.MaxValue && isHeadphone)
            {
                selectedSpkChannelMask = currSpkChannelMask;
            }
            else if(selectedSpkChannelMask == uint.MaxValue && !isHeadphone)
            {
                // if no value, then choose stereo
                selectedSpkChannelMask = 3;
            }
            else if (isHeadphone && selectedSpkChannelMask != currSpkChannelMask)
            {
                selectedSpkChannelMask = currSpkChannelMask;
            }

            int index = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpkChannelMask);
            // An unmatched mask falls back to stereo (3); if stereo is missing too, the name and
            // its notice are left unchanged.
            if (index < 0)
            {
                // Go back to stereo config 
                selectedSpkChannelMask = 3;
                index = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == selectedSpkChannelMask);
            }
            if (index < 0)
            {
                return;
            }
            // The name is taken from the shared speaker name list by headphone index, which lines
            // up because both layout lists are filtered alike; the bounds check covers a list not
            // yet built.
            if (SpeakerConfigName.Count > 0 && index < SpeakerConfigName.Count)
            {
                SelectedHeadphoneConfigName = SpeakerConfigName[index];
            }
            RaisePropertyChanged(() => SelectedHeadphoneConfigName);
        }
        #endregion

        #region Bass
        protected override void RefreshBassFeature()
        {
            // Without a speaker type, or with the built-in type, bass values are not reloaded.
            if(selectedSpeakerType == null)
            {
                return;
            }
            try
            {
                if (aggregatedBassFeature != null)
                {
                    if (selectedSpeakerType.ConfigId != "Builtin")
                    {
                        Logger.Debug("RefreshBassFeature");
                        // The range and the current crossover come from the same parameter id. If
                        // this call throws, no field changes. If a later read throws, Min and Max
                        // are already updated but no notices are raised.
                        EffectParameterRangeConfig<float> rangeConfig = aggregatedBassFeature.GetRangeConfig<float>("XBassCrossOverFrequencyEffectParameterId");
                        crossOverFrequencyMin = rangeConfig.Min;
                        crossOverFrequencyMax = rangeConfig.Max;
                        customCrossOverFrequency = aggregatedBassFeature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId");
                        isBassEnabled = aggregatedBassFeature.IsEnabled();
                        RaisePropertyChanged(() => CrossOverFrequencyMax);
                        RaisePropertyChanged(() => CrossOverFrequencyMin);
                        RaisePropertyChanged(() => CustomCrossOverFrequency);
                        RaisePropertyChanged(() => IsBassEnabled);
                        RaisePropertyChanged(() => SelectedSpeakerType);
                    }
                }
            }
            catch (EffectParameterNotSupportedException e)
            {
                Logger.Debug("Effect parameter not supported, exception is {0}", e);
            }
        }
        #endregion
    }
}
