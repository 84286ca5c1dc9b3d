/*
 * Drives the speaker and headphone setup screen for one audio device. It turns the user's choices
 * into writes on device features and keeps the per-device saved settings in step. Each feature is
 * looked up by id and can be null; the availability properties report which ones were found. The
 * flags isDirectMode, isHeadphoneMode, isSpeakerMode and isHPLineOut are shared state: property
 * setters and feature change handlers update them, then call SpeakerConfigChanged or
 * HeadphoneConfigChanged. Those two push a logical config, a physical channel mask and a
 * full-range mask to the speaker config feature and save the chosen mask. Picker labels are
 * rebuilt from supportedSpeakerConfigs, and the selected entries are then resolved from saved
 * masks, falling back to the device and then to mask 0x3.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.SBConnect2.X3.ViewModels.Audio
{
    /// <summary>
    /// Most members override hooks of CMDSpeakerConfigViewModel. The fields
    /// supportedSpeakerConfigs, supportedHeadphoneConfigs, additionalConfigs,
    /// aggregatedSpeakerConfigFeature and the mode flags are inherited and are read and written
    /// directly here. Writing the fields rather than the properties means no setter side effects
    /// fire.
    /// </summary>
    public class SpeakerConfigViewModel : CMDSpeakerConfigViewModel
    {
        /// <summary>
        /// Null when the device has no stereo direct feature. In that case IsDirectModeAvailable is
        /// false, GetStereoDirect reports true and SetStereoDirect writes nothing.
        /// </summary>
        private AggregatedFeature aggregatedStereoDirectFeature;
        /// <summary>
        /// Its enabled state is the index into both headphone load lists: disabled selects entry 0
        /// and enabled selects entry 1.
        /// </summary>
        private AggregatedFeature headphoneGainFeature;
        /// <summary>
        /// Its enabled state mirrors RetainHeadphoneLoad. InitializeHeadphoneLoad dereferences it
        /// whenever headphoneGainFeature exists, so the two must be present together.
        /// </summary>
        private AggregatedFeature headphoneGainSaveFeature;
        /// <summary>
        /// Short labels parallel to HeadphoneLoadDisplay. The same index selects from both lists,
        /// so they must keep the same order and length.
        /// </summary>
        private List<String> HPLoadDisplayShort = new List<string>();
        /// <summary>
        /// Output multiplexer feature. When it is null, the line-out flag follows the output mode
        /// (see SetOutput), the speaker labels get the virtual surround names, and
        /// SaveSelectedSpkChannelMask takes the mode from the device config instead.
        /// </summary>
        AggregatedFeature outputTargetFeature;
        /// <summary>
        /// Filled only in SetEndpointAsDefault, where it is searched for a headset render endpoint.
        /// </summary>
        protected List<DeviceEndpoint> mixerDeviceEndpoints = new List<DeviceEndpoint>();
        /// <summary>
        /// Bass feature used when the current logical config has no subwoofer;
        /// aggregatedBassFeature is used when it has one.
        /// </summary>
        private AggregatedFeature aggregatedXBassFeature;
        /// <summary>
        /// True when the multiplexer last reported headphone output. OnSpeakerConfigFeatureChange
        /// ignores notifications while line-out is on but this flag is false.
        /// </summary>
        private bool isOutputHP;

        #region Overrides
        /// <summary>
        /// The setter does nothing when the value is unchanged. Otherwise the order matters. The
        /// additional physical configs are rebuilt first, because SetOutput and the name refresh
        /// search the lists they change. Then speaker mode reapplies its config, SetStereoDirect
        /// writes the flag to the device and adjusts the headphone config, and only then are the
        /// labels recomputed and the dependent properties raised.
        /// </summary>
        public override Boolean IsDirectMode
        {
            get
            {
                return isDirectMode;
            }
            set
            {
                if (value != isDirectMode)
                {
                    isDirectMode = value;

                    InitAdditionalPhysicalSpeakerConfigs();
                    InitAdditionalPhysicalHpeadphoneConfigs();

                    SetSpeakerConfigWhenDirectChanged();
                    this.SetStereoDirect();

                    this.RefreshSpkConfigNames();

                    RaisePropertyChanged(() => this.IsDirectMode);
                    RaisePropertyChanged(() => this.IsShowHpConfigSelection);
                    RaisePropertyChanged(() => this.IsShowNormalSpkMode);
                    RaisePropertyChanged(() => this.IsSPConfigBtnAvailable);
                    RaisePropertyChanged(() => this.IsEnableHPConfigBtn);
                }
            }
        }

        /// <summary>
        /// Direct mode can be offered only when the stereo direct feature was found at init.
        /// </summary>
        public override Boolean IsDirectModeAvailable
        {
            get { return this.aggregatedStereoDirectFeature != null; }
        }

        /// <summary>
        /// The load choice exists only with the gain feature; the save feature is not checked here.
        /// </summary>
        public override bool IsHPLoadAvailable
        {
            get { return this.headphoneGainFeature != null; }
        }

        public override bool IsAEHpVirtualizationAvailable
        {
            // Always false for this view model, whatever the device has.
            get { return false; }
        }

        /// <summary>
        /// Needs both the inherited headphone output feature and the multiplexer.
        /// </summary>
        public override bool IsUSBHpVirtualizationAvailable
        {
            get { return this.aggregatedHeadphoneOutputFeature != null && this.outputTargetFeature != null; }
        }

        /// <summary>
        /// Filters need direct-mode support and at least one filter item. FiltersVM is created in
        /// InitFilterVM.
        /// </summary>
        public override bool IsFilterAvailable
        {
            get { return (this.aggregatedStereoDirectFeature != null && FiltersVM.FilterItems != null && FiltersVM.FilterItems.Count > 0); }
        }

        /// <summary>
        /// Depends only on the gain feature, the same test as IsHPLoadAvailable.
        /// </summary>
        public override bool IsShowHpConfigBtn
        {
            get { return headphoneGainFeature != null; }
        }

        /// <summary>
        /// Short label for the current headphone load. It is set only next to
        /// selectedHeadphoneLoad, with the same index, so the two labels stay in step.
        /// </summary>
        public String SelectedHPLoad { get; set; }

        /// <summary>
        /// True when the multiplexer feature was found, which is when output selection goes through
        /// the device instead of the line-out flag.
        /// </summary>
        public bool IsOutputFeatureAvailable
        {
            get { return this.outputTargetFeature != null; }
        }

        /// <summary>
        /// The getter maps the unset value -1 to 0, so callers that index supportedHeadphoneConfigs
        /// through this property never use -1. The setter stores the raw value and applies it
        /// through HeadphoneConfigChanged only when it changes. Example: after a failed lookup
        /// leaves -1, HeadphoneConfigChanged validates and applies entry 0.
        /// </summary>
        public override int SelectedHeadphoneConfig
        {
            get
            {
                if (selectedHeadphoneConfig == -1)
                {
                    return 0;
                }
                else
                {
                    return selectedHeadphoneConfig;
                }
            }
            set
            {
                if (value != selectedHeadphoneConfig)
                {
                    selectedHeadphoneConfig = value;
                    this.HeadphoneConfigChanged();
                }
            }
        }

        /// <summary>
        /// Label of the headphone entry, written by RefreshSelectedHpConfigName.
        /// </summary>
        public string SelectedHeadphoneConfigName { get; set; }

        /// <summary>
        /// Hidden in direct mode, because RefreshHeadphoneConfig and SetHPToStereo then force
        /// headphones to the 0x3 config.
        /// </summary>
        public override Boolean IsShowHpConfigSelection
        {
            get { return this.isHeadphoneMode && !this.isDirectMode; }
        }

        /// <summary>
        /// Line-out is offered only when it is on and a multiplexer exists.
        /// </summary>
        public override Boolean IsShowHPLineOut
        {
            get { return IsHPLineOut && outputTargetFeature != null; }
        }

        /// <summary>
        /// Reduces to headphone mode and (not direct, or load available). In direct mode the button
        /// stays enabled only for the headphone load setting.
        /// </summary>
        public override Boolean IsEnableHPConfigBtn
        {
            get { return this.isHeadphoneMode && (!isDirectMode || (isDirectMode && IsHPLoadAvailable)); }
        }

        /// <summary>
        /// Every set, even to the same value, rewrites the enable state and crossover frequency on
        /// whichever bass feature matches the current config.
        /// </summary>
        public override Boolean IsBassEnabled
        {
            get { return isBassEnabled; }
            set
            {
                isBassEnabled = value;
                Logger.Debug("IsBassEnabled property set!! going to UpdateBassXOverFreq");
                UpdateBassXOverFreq();
                RaisePropertyChanged(() => this.IsBassSliderEnabled);
                RaisePropertyChanged(() => this.IsBassEnabled);
            }
        }

        /// <summary>
        /// Every set, even an unchanged value, is pushed to the device through UpdateBassXOverFreq
        /// before the change is raised.
        /// </summary>
        public override float CustomCrossOverFrequency
        {
            get
            {
                return customCrossOverFrequency;
            }
            set
            {
                customCrossOverFrequency = value;
                this.UpdateBassXOverFreq();
                RaisePropertyChanged(() => this.CustomCrossOverFrequency);
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// Adds nothing to the base constructor; the feature lookups happen in the Init overrides
        /// below.
        /// </summary>
        public SpeakerConfigViewModel(Device device)
            : base(device)
        {
        }
        #endregion

        #region 函数


        /// <summary>
        /// Uses this assembly's filter page view model for the same device. IsFilterAvailable reads
        /// its FilterItems.
        /// </summary>
        protected override void InitFilterVM()
        {
            FiltersVM = new FilterPageViewModel(device);
        }

        #region IsDirectMode

        /// <summary>
        /// The handler is detached from the previous feature before the new lookup, so repeated
        /// init does not stack handlers. The current state is read into the field directly,
        /// bypassing the IsDirectMode setter, so nothing is written back to the device. This lookup
        /// uses eAll data flow, while the other lookups use render only.
        /// </summary>
        protected override void InitStereoDirectFeature()
        {
            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder -= this.OnStereoDirectFeatureChanged;
            }

            aggregatedStereoDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "StereoDirectFeatureId", EDataFlow.eAll);

            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder += this.OnStereoDirectFeatureChanged;
                isDirectMode = this.GetStereoDirect();
                RaisePropertyChanged(() => this.IsDirectMode);
            }
        }
        /// <summary>
        /// Both lookups are for render endpoints, and either may return null. Only the gain feature
        /// gates IsHPLoadAvailable and IsShowHpConfigBtn.
        /// </summary>
        protected override void InitHeadphoneLoadFeature()
        {
            headphoneGainFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "HeadphoneGainFeatureId", EDataFlow.eRender);
            headphoneGainSaveFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "HeadphoneGainSaveFeatureId", EDataFlow.eRender);
        }
        /// <summary>
        /// Empty, so this hook does nothing here. Direct mode is read in InitStereoDirectFeature
        /// and kept current by OnStereoDirectFeatureChanged.
        /// </summary>
        protected override void GetIsDirectMode()
        {
        }

        //Trigger once IsHeadphone change
        protected override void SetOutput()
        {
            // Base logic runs first. Without a multiplexer, the line-out flag is made to equal
            // headphone mode and is written to the headphone output feature. With one, the
            // multiplexer value is written instead: 4 for headphone mode and 1 for speaker mode.
            base.SetOutput();
            if (isHeadphoneMode)
            {
                if (outputTargetFeature == null)
                {
                    isHPLineOut = true;// notify outside changed
                    SelectedHeadphoneOutputChanged();
                }
                outputTargetFeature?.SetValue((uint)4, "MultiplexOutputParameterId");
                // Reapplies the current headphone selection after the output switch; an unset
                // index resolves to entry 0.
                HeadphoneConfigChanged();
            }
            else
            {
                if (outputTargetFeature == null)
                {
                    isHPLineOut = false;// notify outside changed
                    SelectedHeadphoneOutputChanged();
                }
                // Get orignal speaker config
                uint speakerChannelMask = UserManager.Instance.GetProductSettings(this.device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0u;

                // uint.MaxValue means no mask is saved and falls back to 0x3. A missing settings
                // object gives 0, and if no config has mask 0 the selection keeps its previous
                // value.
                if (speakerChannelMask == uint.MaxValue)
                {
                    speakerChannelMask = 3;
                }

                int index = this.supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);

                // In direct mode, a saved mask found only among the additional physical configs is
                // shown as the 0x3f entry. Example: saved 0x33, absent from
                // supportedSpeakerConfigs but present in additionalConfigs, becomes 0x3f and that
                // entry's index.
                if (index < 0 && isDirectMode)
                {
                    index = additionalConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
                    if (index > -1)
                    {
                        speakerChannelMask = 0x3f;
                        index = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
                    }
                }

                if (index > -1)
                {
                    // Only the field is set here; SpeakerConfigChanged below writes it to the
                    // device.
                    this.selectedSpeakerConfig = index;
                }
                outputTargetFeature?.SetValue((uint)1, "MultiplexOutputParameterId");
                SpeakerConfigChanged();
            }
            // Raised on both branches, because switching mode changes whether the headphone picker
            // is visible.
            RaisePropertyChanged(() => this.IsShowHpConfigSelection);
        }

        /// <summary>
        /// Rebuilds the speaker picker labels, one per supported config and in the same order, so a
        /// label's index is its config's index. Each label is the localized config name plus a
        /// surround suffix for any mask other than 0x3. An empty list returns right after clearing,
        /// so the headphone labels and the selected names are then left as they were.
        /// </summary>
        protected override void RefreshSpkConfigNames()
        {
            // this will be hited once preset change or IsDirectMode changed

            SpeakerConfigName.Clear();

            List<SpeakerConfig> supportedConfig = new List<SpeakerConfig>();// new list
            supportedConfig = supportedSpeakerConfigs;

            if (supportedConfig.Count == 0)
            {
                return;
            }

            foreach (SpeakerConfig speakerConfig in supportedConfig)
            {
                SpeakerConfig spConfig = speakerConfig;
                if (isDirectMode)
                {
                    spConfig = this.supportedSpeakerConfigs.FirstOrDefault(p => p.SpeakerChannelMask == speakerConfig.SpeakerChannelMask);
                }

                var spType = AudioConstants.speakerConfigToResourceDict[spConfig];
                // Example: mask 0x3 gives the config name followed by a single space; 0x3f gives
                // the name, a space and the surround title.
                var multiChan = speakerConfig.SpeakerChannelMask == 0x3 ? string.Empty : Utility.GetLocalizedValue<string>("CMSSSurroundFeatureTitle");
                var spConfigName = Utility.GetLocalizedValue<string>("resSpeakerConfig" + spType) + " " + multiChan;

                // for G3/4 virtualstereo channelmask
                if (outputTargetFeature == null)
                {
                    // Applied only when there is no multiplexer. The headphone labels always apply
                    // this substitution.
                    spConfigName = GetG3SpeakerConfigName(speakerConfig.SpeakerChannelMask, spConfigName);
                }

                SpeakerConfigName.Add(spConfigName);
            }
            // The selected names are resolved after both label lists are filled, because they are
            // read from these lists by index.
            RaisePropertyChanged(() => this.SpeakerConfigName);
            this.RefreshHpSpkConfigNames();
            this.RefreshSelectedSpkConfigName();
            this.RefreshSelectedHpConfigName();
        }
        /// <summary>
        /// Builds the headphone picker labels from supportedSpeakerConfigs, not
        /// supportedHeadphoneConfigs, and always applies the virtual surround names.
        /// RefreshSelectedHpConfigName reads this list with an index found in
        /// supportedHeadphoneConfigs and checks only its bounds.
        /// </summary>
        private void RefreshHpSpkConfigNames()
        {
            // this will be hited once preset change or IsDirectMode changed

            HpSpeakerConfigName.Clear();

            List<SpeakerConfig> supportedConfig = new List<SpeakerConfig>();// new list
            supportedConfig = supportedSpeakerConfigs;

            if (supportedConfig.Count == 0)
            {
                return;
            }

            foreach (SpeakerConfig speakerConfig in supportedConfig)
            {
                SpeakerConfig spConfig = speakerConfig;
                if (isDirectMode)
                {
                    spConfig = this.supportedSpeakerConfigs.FirstOrDefault(p => p.SpeakerChannelMask == speakerConfig.SpeakerChannelMask);
                }

                var spType = AudioConstants.speakerConfigToResourceDict[spConfig];
                var multiChan = speakerConfig.SpeakerChannelMask == 0x3 ? string.Empty : Utility.GetLocalizedValue<string>("CMSSSurroundFeatureTitle");
                var spConfigName = Utility.GetLocalizedValue<string>("resSpeakerConfig" + spType) + " " + multiChan;

                // for G3/4 virtualstereo channelmask
                spConfigName = GetG3SpeakerConfigName(speakerConfig.SpeakerChannelMask, spConfigName);

                HpSpeakerConfigName.Add(spConfigName);
            }
            RaisePropertyChanged(() => this.HpSpeakerConfigName);
        }

        /// <summary>
        /// Returns a localized virtual surround name for seven listed masks and the passed-in name
        /// for any other mask. Two pairs share a string: 0x603 and 0x3B both give
        /// resVirtual41Surround, and 0x3F and 0x60F both give resVirtual51Surround. Example: 0x63F
        /// gives resVirtual71Surround, and 0x3 returns spConfigName unchanged.
        /// </summary>
        private string GetG3SpeakerConfigName(uint speakerChannelMask, string spConfigName)
        {
            switch (speakerChannelMask)
            {
                case 0xB:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual21Surround");
                    break;
                case 0x33:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual4Surround");
                    break;
                case 0x603:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual41Surround");
                    break;
                case 0x3B:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual41Surround");
                    break;
                case 0x3F:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual51Surround");
                    break;
                case 0x60F:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual51Surround");
                    break;
                case 0x63F:
                    spConfigName = Utility.GetLocalizedValue<string>("resVirtual71Surround");
                    break;
                default:
                    break;
            }

            return spConfigName;
        }
        /// <summary>
        /// Outside direct mode, when the helper reports a non-speaker output, the speaker index is
        /// applied as a headphone config. selectedSpeakerConfig is copied into
        /// selectedHeadphoneConfig, HeadphoneConfigChanged runs, and the previous headphone index
        /// is restored, so the headphone picker keeps its own choice. In direct mode the speaker
        /// branch is always taken. The save, speaker type switch, test page and quality refresh
        /// below run after either branch.
        /// </summary>
        public override void SpeakerConfigChanged()
        {
            // when IsDirectMode == true, always set HP config no matter the speaker mode or HP mode
            bool isSpeakerMode = true;

            if (!this.isDirectMode)
            {
                isSpeakerMode = ZalnoBex.UI.Framework.CMDViewModels.ApoCDCSpeakerConfig.GetApoSpeakerMode(outputTargetFeature, this.isHeadphoneMode, this.isHPLineOut) == SpeakerMode.Speaker;
            }

            if (!isSpeakerMode)
            {
                int prevHPConfig = this.selectedHeadphoneConfig;
                this.selectedHeadphoneConfig = this.selectedSpeakerConfig;
                this.HeadphoneConfigChanged();
                this.selectedHeadphoneConfig = prevHPConfig;
            }
            else
            {
                // An invalid index returns before anything is written, saved or refreshed.
                if (!this.ValidateSpeakerConfigChange(this.SelectedSpeakerConfig))
                {
                    return;
                }

                SpeakerConfig spConfig = supportedSpeakerConfigs[this.SelectedSpeakerConfig];

                if (isDirectMode)
                {
                    spConfig = supportedSpeakerConfigs.Find(c => c.SpeakerChannelMask == spConfig.SpeakerChannelMask);
                }
                uint fullrangeMask = spConfig.SpeakerChannelMask;

                // A mask listed in additionalConfigs, or 0x3f outside direct mode, is written as
                // logical speaker 0x3f with the chosen physical mask, and the full-range lookup
                // uses 0x3f. Example: choosing 0x33 writes logical 0x3f and physical 0x33.
                // Otherwise direct mode sets both to the chosen mask. Outside direct mode the
                // logical config is set, and the physical mask is only ever lowered to it, never
                // raised.
                if (additionalConfigs.Exists(s => s.SpeakerChannelMask == spConfig.SpeakerChannelMask)
                    || (spConfig.SpeakerChannelMask == 0x3f && !isDirectMode))
                {
                    aggregatedSpeakerConfigFeature.SetSpeakerConfig(new SpeakerConfig(SpeakerMode.Speaker, 0x3f));
                    aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(spConfig.SpeakerChannelMask);
                    fullrangeMask = 0x3f;
                }
                else if (isDirectMode)
                {
                    aggregatedSpeakerConfigFeature.SetSpeakerConfig(spConfig);
                    aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(spConfig.SpeakerChannelMask);
                }
                else
                {
                    aggregatedSpeakerConfigFeature.SetSpeakerConfig(spConfig);
                    if (aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig() > spConfig.SpeakerChannelMask)
                    {
                        aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(spConfig.SpeakerChannelMask);
                    }
                }
                SetFullRangeSpeakerMask(fullrangeMask);

                // Sent only on the speaker branch, after the device writes.
                GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", AudioConstants.speakerConfigToNameDict[spConfig], 0);

            }

            // Runs after the device writes on both branches, because SaveSelectedSpkChannelMask
            // reads the config back from the feature.
            this.SaveSelectedSpkChannelMask();

            // A built-in speaker type is replaced by the Desktop entry, or by null when no entry
            // has that id.
            if (selectedSpeakerType.ConfigId == "Builtin")
            {
                this.SelectedSpeakerType = this.SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == "Desktop");
            }

            // The test page is rebuilt after the device change, so it reflects the new channel
            // layout.
            this.UpdateSpeakerTestPageViewModel();

            RaisePropertyChanged(() => this.SpkTestPageViewModel);

            #region For G6
            RaisePropertyChanged(() => this.HasSubWoofer);
            RaisePropertyChanged(() => this.SelectedSpeakerType);
            RefreshSelectedSpkConfigName();
            #endregion

            // Quality options are rebuilt last, after the config and speaker type have settled.
            this.InitAudioQualities();
        }

        /// <summary>
        /// Uses the same three branches as SpeakerConfigChanged, with headphone mode in the logical
        /// config. An invalid index returns before any write.
        /// </summary>
        public override void HeadphoneConfigChanged()
        {
            if (!ValidateHeadphoneConfigChange(this.SelectedHeadphoneConfig))
            {
                return;
            }

            // Indexed through the property, so an unset -1 resolves to entry 0.
            SpeakerConfig hpConfig = supportedHeadphoneConfigs[this.SelectedHeadphoneConfig];
            if (isDirectMode)
            {
                hpConfig = supportedHeadphoneConfigs.Find(c => c.SpeakerChannelMask == hpConfig.SpeakerChannelMask);
            }
            uint fullrangeMask = hpConfig.SpeakerChannelMask;

            if (additionalConfigs.Exists(s => s.SpeakerChannelMask == hpConfig.SpeakerChannelMask)
                || (hpConfig.SpeakerChannelMask == 0x3f && !isDirectMode))
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(new SpeakerConfig(SpeakerMode.Headphone, 0x3f));
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(hpConfig.SpeakerChannelMask);
                fullrangeMask = 0x3f;
            }
            else if (isDirectMode)
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(hpConfig);
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(hpConfig.SpeakerChannelMask);
            }
            else
            {
                this.aggregatedSpeakerConfigFeature.SetSpeakerConfig(hpConfig);
                if (this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig() > hpConfig.SpeakerChannelMask)
                {
                    this.aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(hpConfig.SpeakerChannelMask);
                }
            }
            // The headphone mask is saved only in headphone mode outside direct mode. When this
            // runs in speaker mode, for example from SpeakerConfigChanged, the saved headphone
            // choice stays as it was.
            if (this.isHeadphoneMode && !this.isDirectMode)
            {
                UserManager.Instance.GetProductSettings(this.device.DeviceName).SetSelectedHeadphoneChannelMask(hpConfig.SpeakerChannelMask);
            }
            SetFullRangeSpeakerMask(fullrangeMask);

            // The analytics event, test page and label refresh happen only in headphone mode.
            if (isHeadphoneMode)
            {
                GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", AudioConstants.speakerConfigToNameDict[supportedHeadphoneConfigs[SelectedHeadphoneConfig]], 0);
                this.UpdateSpeakerTestPageViewModel();
                RaisePropertyChanged(() => this.SpkTestPageViewModel);
                this.RefreshSelectedHpConfigName();
            }
        }


        /// <summary>
        /// Chooses the speaker entry to show from the saved mask and what the device reports. It
        /// sets selectedSpeakerConfig as a field only and writes nothing to the device. Without the
        /// speaker config feature it returns at once.
        /// </summary>
        protected override void RefreshSelectedSpkConfigName()
        {
            if (this.aggregatedSpeakerConfigFeature == null)
            {
                return;
            }

            // Get orignal speaker config
            uint speakerChannelMask = UserManager.Instance.GetProductSettings(this.device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0u;
            // uint.MaxValue marks that the device reported nothing. Direct mode takes the logical
            // mask; otherwise the physical mask is taken when it is non-zero. Example: outside
            // direct mode with physical 0x33, speakerConfigMask becomes 0x33.
            uint speakerConfigMask = uint.MaxValue;

            if (this.isDirectMode && this.aggregatedSpeakerConfigFeature.GetSpeakerConfig() != null)
            {
                // for G3/G4 Tesla serial
                speakerConfigMask = this.aggregatedSpeakerConfigFeature.GetSpeakerConfig().SpeakerChannelMask;
            }
            else if (!this.isDirectMode && this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig() != 0)
            {
                speakerConfigMask = this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig();
            }

            // Nothing is saved yet but the device reports a config, so the mask read from the
            // device is used. In speaker mode a saved mask that differs from the device gives way
            // to the device.
            if (speakerChannelMask == uint.MaxValue && speakerConfigMask != uint.MaxValue)
            {
                speakerChannelMask = speakerConfigMask;
            }
            else if (this.isSpeakerMode && speakerChannelMask != speakerConfigMask)
            {
                speakerChannelMask = speakerConfigMask;
            }

            int index = this.supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);

            // In direct mode, a mask found only among the additional physical configs maps to the
            // 0x3f entry, as in SetOutput.
            if (index < 0 && isDirectMode)
            {
                index = additionalConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
                if (index > -1)
                {
                    speakerChannelMask = 0x3f;
                    index = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
                }
            }

            if (index < 0)  // The previous channel mask is not a physical speaker
            {
                speakerChannelMask = 0x3;
                index = this.supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
            }

            // If even 0x3 is missing, both the selection and the label keep their previous values.
            if (index < 0)
            {
                return;
            }

            this.selectedSpeakerConfig = index;

            // The label is copied only when the name list covers the index; otherwise the old name
            // stays, although the change is still raised.
            if (this.SpeakerConfigName.Count > 0 && index < this.SpeakerConfigName.Count)
            {
                this.SelectedSpeakerConfigName = this.SpeakerConfigName[index];
            }


            this.RaisePropertyChanged(() => this.SelectedSpeakerConfigName);

            return;
        }

        /// <summary>
        /// The handler is detached from both old features before the re-lookup, so repeated init
        /// leaves one subscription on each. Each feature may be null. RefreshBassFeature then loads
        /// range, frequency and state from whichever feature matches the current config.
        /// </summary>
        protected override void InitBassFeature()
        {
            if (this.aggregatedXBassFeature != null)
            {
                this.aggregatedXBassFeature.FeatureToggledHandler -= this.OnBassFeatureChange;
            }

            if (this.aggregatedBassFeature != null)
            {
                this.aggregatedBassFeature.FeatureToggledHandler -= this.OnBassFeatureChange;
            }

            this.aggregatedBassFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "ApoBassRedirectionFeatureId", EDataFlow.eRender);
            this.aggregatedXBassFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "BassMgmtXBassEnableAttributeId", EDataFlow.eRender);

            if (this.aggregatedXBassFeature != null)
            {
                this.aggregatedXBassFeature.FeatureToggledHandler += this.OnBassFeatureChange;
            }
            if (this.aggregatedBassFeature != null)
            {
                this.aggregatedBassFeature.FeatureToggledHandler += this.OnBassFeatureChange;
            }

            this.RefreshBassFeature();
        }

        /// <summary>
        /// Only speaker mode is reapplied here. In headphone mode the direct change goes through
        /// SetHPToStereo instead.
        /// </summary>
        private void SetSpeakerConfigWhenDirectChanged()
        {
            if (this.isHeadphoneMode == false)//speaker mode
            {
                SetOutput();
            }
        }

        /// <summary>
        /// The new state comes from the event when it carries a uint, where any non-zero value
        /// counts as on; otherwise, including a null argument, the device is read again. On a real
        /// change the handler redoes the IsDirectMode setter's steps, but it does not write the
        /// flag back to the device and it runs SetHPToStereo before reapplying speakers.
        /// </summary>
        private void OnStereoDirectFeatureChanged(object parameters)
        {
            object value = ((IPropertyChangedEvent)parameters)?.GetValue();
            bool result = false;

            if (value != null && value is uint)
            {
                result = (uint)value != 0;
            }
            else
            {
                result = this.GetStereoDirect();
            }

            if (result != isDirectMode)
            {
                isDirectMode = result;

                InitAdditionalPhysicalSpeakerConfigs();
                InitAdditionalPhysicalHpeadphoneConfigs();

                this.SetHPToStereo();
                SetSpeakerConfigWhenDirectChanged();

                RefreshSpkConfigNames();

                RaisePropertyChanged(() => this.IsShowNormalSpkMode);
                RaisePropertyChanged(() => this.IsSPConfigBtnAvailable);
                RaisePropertyChanged(() => this.IsEnableHPConfigBtn);
                RaisePropertyChanged(() => this.IsDirectMode);
                RaisePropertyChanged(() => this.IsShowHpConfigSelection);
            }
        }

        /// <summary>
        /// With no feature it reports true. Otherwise it tests bit 0x20 of the parameter. Example:
        /// 0x24 gives true and 0x04 gives false.
        /// </summary>
        protected bool GetStereoDirect()
        {
            AggregatedFeature aggregatedFeature = this.aggregatedStereoDirectFeature;
            if (aggregatedFeature == null)
            {
                return true;
            }
            else
            {
                return (aggregatedFeature.GetValue<uint>("StereoDirectParameterId") & 0x20) != 0;
            }
        }

        /// <summary>
        /// Writes 1 or 0 from isDirectMode, skipped when the feature is missing. It then forces
        /// headphones to 0x3 in direct mode, or restores the saved headphone config otherwise.
        /// </summary>
        protected void SetStereoDirect()
        {
            this.aggregatedStereoDirectFeature?.SetValue<uint>((uint)(this.isDirectMode ? 1 : 0), "StereoDirectParameterId");
            this.SetHPToStereo();
        }
        #endregion
        #region isHPLineOut

        /// <summary>
        /// Line-out state is read from the inherited headphone output feature when it exists and is
        /// written to the field without touching the device. The load lists are then filled, which
        /// depends on the gain feature from InitHeadphoneLoadFeature.
        /// </summary>
        protected override void InitializeHeadphoneVirtualization()
        {
            if (aggregatedHeadphoneOutputFeature != null)
            {
                isHPLineOut = aggregatedHeadphoneOutputFeature.IsEnabled();
                RaisePropertyChanged(() => this.IsHPLineOut);
            }

            this.InitializeHeadphoneLoad();
        }

        #endregion
        #region HeadphoneLoad

        /// <summary>
        /// Both lists are filled in the same order, and the gain enabled state picks the index:
        /// disabled gives 0 and enabled gives 1. The fields are written directly, so the change
        /// hooks do not write back to the device.
        /// </summary>
        protected override void InitializeHeadphoneLoad()
        {
            if (this.headphoneGainFeature != null)
            {
                // fill in the headphone load display strings
                HeadphoneLoadDisplay.Clear();
                HeadphoneLoadDisplay.Add(Utility.GetLocalizedValue<string>("resHeadphoneLoado32"));
                HeadphoneLoadDisplay.Add(Utility.GetLocalizedValue<string>("resHeadphoneLoado150"));
                // G5 shortName variants.
                HPLoadDisplayShort.Clear();
                HPLoadDisplayShort.Add(Utility.GetLocalizedValue<string>("resHpGainNormal"));
                HPLoadDisplayShort.Add(Utility.GetLocalizedValue<string>("resHpGainHigh"));

                int headphoneLoad = headphoneGainFeature.IsEnabled() ? 1 : 0;
                selectedHeadphoneLoad = HeadphoneLoadDisplay[headphoneLoad];
                retainHeadphoneLoad = headphoneGainSaveFeature.IsEnabled();

                RaisePropertyChanged(() => this.SelectedHeadphoneLoad);
                RaisePropertyChanged(() => this.RetainHeadphoneLoad);

                SelectedHPLoad = HPLoadDisplayShort[headphoneLoad];
                RaisePropertyChanged(() => this.SelectedHPLoad);
            }
        }

        /// <summary>
        /// The chosen display string is mapped back to its index. Index 0 disables gain and any
        /// other index enables it. The string must come from HeadphoneLoadDisplay, because the same
        /// index selects the short label.
        /// </summary>
        protected override void SelectedHeadphoneLoadChanged()
        {
            int index = HeadphoneLoadDisplay.IndexOf(selectedHeadphoneLoad);
            headphoneGainFeature.SetEnabled(index == 0 ? false : true);

            SelectedHPLoad = HPLoadDisplayShort[index];
            RaisePropertyChanged(() => this.SelectedHPLoad);
        }

        /// <summary>
        /// Requires the inherited headphone output feature to exist. SetOutput calls it only when
        /// there is no multiplexer.
        /// </summary>
        protected override void SelectedHeadphoneOutputChanged()
        {
            aggregatedHeadphoneOutputFeature.SetEnabled(isHPLineOut);
        }
        /// <summary>
        /// Requires the gain save feature to exist; the retain flag is written straight to it.
        /// </summary>
        protected override void RetainHeadphoneLoadChanged()
        {
            headphoneGainSaveFeature.SetEnabled(retainHeadphoneLoad);
        }

        /// <summary>
        /// Headphone mode comes from the device's logical config, and without a config nothing
        /// changes. In headphone mode a valid index replaces the config with that supported entry.
        /// In direct headphone mode any mask other than 0x3 is forced to the 0x3 headphone config
        /// on the device, along with its full-range mask. Outside direct mode the resulting mask is
        /// saved as the headphone mask.
        /// </summary>
        protected override void RefreshHeadphoneConfig()
        {
            SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return;
            }

            isHeadphoneMode = speakerConfig.SpeakerMode == SpeakerMode.Headphone ? true : false;
            RaisePropertyChanged(() => this.IsHeadphoneMode);

            this.UpdateSelectedHpConfig(speakerConfig);

            if (this.isHeadphoneMode && this.ValidateHeadphoneConfigChange(this.selectedHeadphoneConfig))
            {
                speakerConfig = supportedHeadphoneConfigs[selectedHeadphoneConfig];
            }

            if (isDirectMode && isHeadphoneMode && speakerConfig.SpeakerChannelMask != 0x3)
            {
                speakerConfig = supportedHeadphoneConfigs.FirstOrDefault(c => c.SpeakerChannelMask == 0x3);
                aggregatedSpeakerConfigFeature?.SetSpeakerConfig(speakerConfig);
                selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.Equals(speakerConfig));
                SetFullRangeSpeakerMask(speakerConfig.SpeakerChannelMask);
            }

            if (this.isHeadphoneMode && !this.isDirectMode)
            {
                UserManager.Instance.GetProductSettings(this.device.DeviceName).SetSelectedHeadphoneChannelMask(speakerConfig.SpeakerChannelMask);
            }
            RefreshSelectedHpConfigName();
        }

        /// <summary>
        /// In headphone mode outside direct mode, the physical mask is matched. In direct mode, the
        /// whole config is matched with Equals. In speaker mode, the saved headphone mask is used,
        /// or 0 when no settings exist. A miss leaves -1, which SelectedHeadphoneConfig shows as 0.
        /// </summary>
        private void UpdateSelectedHpConfig(SpeakerConfig speakerConfig)
        {
            if (this.isHeadphoneMode)
            {
                if (!this.isDirectMode)
                {
                    var physicalConfig = aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig();
                    selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == physicalConfig);
                }
                else
                {
                    this.selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.Equals(speakerConfig));
                }
            }
            else
            {
                uint orginalHpMask = UserManager.Instance.GetProductSettings(this.device.DeviceName)?.GetSelectedHeadphoneChannelMask() ?? 0u;
                this.selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == orginalHpMask);
            }
        }

        /// <summary>
        /// In speaker mode outside direct mode, the physical mask is capped at the logical mask
        /// before the lookup. Example: logical 0x3f with physical 0x63f looks up 0x3f, and physical
        /// 0x33 looks up 0x33. In headphone mode the saved speaker mask is used instead.
        /// </summary>
        protected override void UpdateSelectedSpConfig(SpeakerConfig speakerConfig)
        {
            if (!this.isHeadphoneMode)
            {
                if (!this.isDirectMode)
                {
                    var phyConfig = this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig();
                    phyConfig = (phyConfig > speakerConfig.SpeakerChannelMask) ? speakerConfig.SpeakerChannelMask : phyConfig;
                    selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == phyConfig);
                }
                else
                {
                    this.selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.Equals(speakerConfig));
                }
            }
            else
            {
                uint orginalHpMask = UserManager.Instance.GetProductSettings(this.device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0u;
                this.selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == orginalHpMask);
            }
        }

        /// <summary>
        /// Picks which saved slot to write. With a multiplexer, the view model's headphone flag
        /// decides. Without one, the device's logical mode decides, and Virtual71Stereo counts as
        /// headphone. The value saved is the physical mask capped at the logical mask. Example:
        /// logical 0x3f with physical 0x33 saves 0x33. Direct mode saves nothing.
        /// </summary>
        protected override void SaveSelectedSpkChannelMask()
        {
            SpeakerConfig spConfigFeature = this.aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (spConfigFeature == null)
            {
                return;
            }

            bool isHeadphoneMode = false;

            if (this.outputTargetFeature != null)
            {
                isHeadphoneMode = this.isHeadphoneMode;
            }
            else
            {
                isHeadphoneMode = spConfigFeature.SpeakerMode == SpeakerMode.Headphone || spConfigFeature.SpeakerMode == SpeakerMode.Virtual71Stereo;
            }

            uint spkChannelMask = this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig();
            spkChannelMask = (this.isDirectMode || spkChannelMask > spConfigFeature.SpeakerChannelMask) ? spConfigFeature.SpeakerChannelMask : spkChannelMask;

            if (isDirectMode)
            {
                return;
            }
            if (isHeadphoneMode)
            {
                UserManager.Instance.GetProductSettings(this.device.DeviceName).SetSelectedHeadphoneChannelMask(spkChannelMask);
            }
            else if (!isHeadphoneMode)
            {
                UserManager.Instance.GetProductSettings(this.device.DeviceName)?.SetSelectedSpeakerChannelMask(spkChannelMask);
            }
        }

        /// <summary>
        /// Acts only for the two device names compared below, and only when the playback endpoint
        /// is not already the console default. For any other device it does nothing and the base
        /// version is not called.
        /// </summary>
        protected override void SetEndpointAsDefault()
        {
            if (null == playbackEndpoint)
            {
                return;
            }

            // exception for G3/G4
            if (this.device.DeviceName == "G3" || this.device.DeviceName == "G4")
            {
                if (!playbackEndpoint.IsDefault(ERole.eConsole))
                {
                    this.mixerDeviceEndpoints = DeviceManager.Instance.GetMixerDeviceEndpoints(device);
                    DeviceEndpoint headphoneVC = null;
                    if (mixerDeviceEndpoints.Count != 0)
                    {
                        // The mixer endpoint list is refetched on each call; only a headset render
                        // endpoint qualifies.
                        headphoneVC = mixerDeviceEndpoints.FirstOrDefault(p => p.EndpointFormFactor == EndpointFormFactor.Headset && p.DataFlow == EDataFlow.eRender);
                    }

                    // only easy selection with new hd hardware
                    if (headphoneVC != null && headphoneVC.IsDefault(ERole.eConsole))
                    {
                        List<string> defaultEndpointIds = UserManager.Instance.GetProductSettings(this.device.DeviceName).GetEndpointAsDefaultDevice();
                        defaultEndpointIds = defaultEndpointIds == null ? new List<string>() : defaultEndpointIds;
                        if (!defaultEndpointIds.Contains(playbackEndpoint.DeviceEndpointId))
                        {
                            defaultEndpointIds.Add(playbackEndpoint.DeviceEndpointId);
                            playbackEndpoint.SetAsDefault(ERole.eConsole);
                            headphoneVC.SetAsDefault(ERole.eCommunications);
                            UserManager.Instance.GetProductSettings(this.device.DeviceName).SetEndpointAsDefaultDevice(defaultEndpointIds);
                        }
                    }
                }

                return;
            }
        }

        #endregion

        /// <summary>
        /// When the logical config has a subwoofer, the redirection feature gets the enable flag
        /// and the crossover frequency; otherwise the X-bass feature does. A missing feature or
        /// config means nothing is written.
        /// </summary>
        protected override void UpdateBassXOverFreq()
        {
            SpeakerConfig spkConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (spkConfig == null)
            {
                return;
            }

            if (SpeakerConfig.HasSubwoofer(spkConfig))
            {
                aggregatedBassFeature?.SetEnabled(isBassEnabled);
                aggregatedBassFeature?.SetValue(this.GetBassXOverFreq(), "BassMgmtCrossOverFreqEffectParameterId");
            }
            else
            {
                aggregatedXBassFeature?.SetEnabled(isBassEnabled);
                aggregatedXBassFeature?.SetValue(this.GetBassXOverFreq(), "XBassCrossOverFrequencyEffectParameterId");
            }
        }

        /// <summary>
        /// Reads range, frequency and state back from the feature that matches the config, writing
        /// fields so the setters do not push them back to the device. The Builtin speaker type
        /// skips the reads, but the notifications still fire.
        /// </summary>
        protected override void RefreshBassFeature()
        {
            if (selectedSpeakerType == null || aggregatedSpeakerConfigFeature == null)
            {
                return;
            }
            SpeakerConfig spkConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (spkConfig == null)
            {
                return;
            }

            try
            {
                if (SpeakerConfig.HasSubwoofer(spkConfig))
                {
                    if (aggregatedBassFeature != null && selectedSpeakerType.ConfigId != "Builtin")
                    {
                        Logger.Debug("RefreshBassFeature");
                        EffectParameterRangeConfig<float> rangeConfig = aggregatedBassFeature.GetRangeConfig<float>("BassMgmtCrossOverFreqEffectParameterId");
                        crossOverFrequencyMin = rangeConfig.Min;
                        crossOverFrequencyMax = rangeConfig.Max;
                        customCrossOverFrequency = aggregatedBassFeature.GetValue<float>("BassMgmtCrossOverFreqEffectParameterId");
                        isBassEnabled = aggregatedBassFeature.IsEnabled();
                        IsSubwooferGainOn = aggregatedBassFeature.GetValue<bool>("BassMgmtSubwooferGainId");
                    }
                }
                else if (aggregatedXBassFeature != null && selectedSpeakerType.ConfigId != "Builtin")
                {
                    Logger.Debug("RefreshBassFeature");
                    EffectParameterRangeConfig<float> rangeConfig = aggregatedXBassFeature.GetRangeConfig<float>("XBassCrossOverFrequencyEffectParameterId");
                    crossOverFrequencyMin = rangeConfig.Min;
                    crossOverFrequencyMax = rangeConfig.Max;
                    customCrossOverFrequency = aggregatedXBassFeature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId");
                    isBassEnabled = aggregatedXBassFeature.IsEnabled();
                    IsSubwooferGainOn = false;
                }

                RaisePropertyChanged(() => this.CrossOverFrequencyMax);
                RaisePropertyChanged(() => this.CrossOverFrequencyMin);
                RaisePropertyChanged(() => this.CustomCrossOverFrequency);
                RaisePropertyChanged(() => this.IsBassEnabled);
                RaisePropertyChanged(() => this.SelectedSpeakerType);
                RaisePropertyChanged(() => this.IsBassSliderEnabled);
            }
            catch (EffectParameterNotSupportedException ex)
            {
                Logger.Debug("Effect parameter not supported, exception is {0}", ex);
            }
        }

        /// <summary>
        /// Acts only in headphone mode. Direct mode forces the logical config to the 0x3 headphone
        /// entry whenever the device holds another mask. Otherwise the saved headphone mask is
        /// restored, with uint.MaxValue meaning none saved and becoming 0x3, and applied through
        /// HeadphoneConfigChanged. A mask not in the list gives -1, which applies entry 0.
        /// </summary>
        private void SetHPToStereo()
        {
            if (!this.isHeadphoneMode)
            {
                return;
            }

            if (this.isDirectMode)
            {
                SpeakerConfig spkConfig = this.aggregatedSpeakerConfigFeature.GetSpeakerConfig();
                if (spkConfig != null && spkConfig.SpeakerChannelMask != 0x3)
                {
                    spkConfig = supportedHeadphoneConfigs.FirstOrDefault(c => c.SpeakerChannelMask == 0x3);
                    aggregatedSpeakerConfigFeature?.SetSpeakerConfig(spkConfig);
                    SetFullRangeSpeakerMask(spkConfig.SpeakerChannelMask);
                }
            }
            else
            {
                uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName).GetSelectedHeadphoneChannelMask();
                if (spkChannelMask == uint.MaxValue)
                {
                    spkChannelMask = 0x3;
                }

                selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == spkChannelMask);
                HeadphoneConfigChanged();
            }
        }

        #region OutputTarget

        /// <summary>
        /// The handler is swapped as in InitStereoDirectFeature. The current output is read, and if
        /// it differs from the view model's mode, both mode flags are set directly and notified,
        /// without applying a config to the device.
        /// </summary>
        protected override void InitOutputTargetFeature()
        {
            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder -= this.OnOutputTargetChanged;
            }

            outputTargetFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);

            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder += this.OnOutputTargetChanged;
                // G3/4 with VC layer, will hited when select the preset
                uint outProp = outputTargetFeature.GetValue<uint>("MultiplexOutputParameterId");
                // hp is 4
                isOutputHP = (outProp == (uint)SoundCoreMultiplexOutput.Headphone);
                if (isHeadphoneMode != isOutputHP)
                {
                    isHeadphoneMode = isOutputHP;
                    isSpeakerMode = !isOutputHP;

                    RaisePropertyChanged(() => this.IsHeadphoneMode);
                    RaisePropertyChanged(() => this.IsSpeakerMode);
                }
            }
        }

        /// <summary>
        /// Firmware speaker config notifications on this feature are ignored. A value equal to
        /// headphone output switches to headphone mode and applies the headphone config. Any other
        /// value, including null, switches to speaker mode and applies the speaker config. A
        /// non-null value is unboxed as uint.
        /// </summary>
        private void OnOutputTargetChanged(Object parameters)
        {
            string effectParameterId = ((IPropertyChangedEvent)parameters)?.GetEffectParameterId();

            Logger.Debug("SpeakerConfigVM OutputTargetChanged effectId is " + effectParameterId);

            if (effectParameterId == "SpeakerConfigFirmwareParameterId")
            {
                return;
            }
            //hp is 4
            object outProp = ((IPropertyChangedEvent)parameters)?.GetValue();

            if (outProp != null && (uint)outProp == (uint)SoundCoreMultiplexOutput.Headphone)
            {
                isHeadphoneMode = true;
                isOutputHP = true;
                isSpeakerMode = false;

                HeadphoneConfigChanged();

                Logger.Debug("SpeakerConfigVM OutputTargetChanged output is Headphone");
            }
            else
            {
                isHeadphoneMode = false;
                isOutputHP = false;
                isSpeakerMode = true;

                SpeakerConfigChanged();

                Logger.Debug("SpeakerConfigVM OutputTargetChanged output is Speaker");
            }
            RaisePropertyChanged(() => this.IsHeadphoneMode);
            RaisePropertyChanged(() => this.IsSpeakerMode);

            RaisePropertyChanged(() => this.IsSPConfigBtnAvailable);
            RaisePropertyChanged(() => this.IsEnableHPConfigBtn);
        }

        #endregion

        #region OutputDeviceConfig

        /// <summary>
        /// Chooses the headphone label from the saved headphone mask and what the device reports,
        /// using the same uint.MaxValue marker as the speaker version. It never changes
        /// selectedHeadphoneConfig.
        /// </summary>
        private void RefreshSelectedHpConfigName()
        {
            if (this.aggregatedSpeakerConfigFeature == null)
            {
                return;
            }

            uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName).GetSelectedHeadphoneChannelMask();
            uint spkConfigMask = uint.MaxValue;

            if (this.isDirectMode && this.aggregatedSpeakerConfigFeature.GetSpeakerConfig() != null)
            {
                spkConfigMask = this.aggregatedSpeakerConfigFeature.GetSpeakerConfig().SpeakerChannelMask;
            }
            else if (!this.isDirectMode && this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig() != 0)
            {
                spkConfigMask = this.aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig();
            }

            // In headphone mode with nothing saved, the device mask is used. Example: physical
            // 0x33 gives 0x33. In speaker mode with nothing saved, 0x3 is used, and a saved mask
            // stays. In headphone mode a saved mask that differs from the device gives way to the
            // device.
            if (spkChannelMask == uint.MaxValue && spkConfigMask != uint.MaxValue && this.isHeadphoneMode)
            {
                spkChannelMask = spkConfigMask;
            }
            else if (spkChannelMask == uint.MaxValue && !this.isHeadphoneMode)
            {
                spkChannelMask = 3;
            }
            else if (this.isHeadphoneMode && spkChannelMask != spkConfigMask)
            {
                spkChannelMask = spkConfigMask;
            }

            int index = this.supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == spkChannelMask);

            // A miss falls back to 0x3. If that is missing too, the label keeps its previous
            // value.
            if (index < 0)
            {
                spkChannelMask = 3;
                index = this.supportedHeadphoneConfigs.FindIndex(c => c.SpeakerChannelMask == spkChannelMask);
            }

            if (index < 0)
            {
                return;
            }

            if (this.HpSpeakerConfigName.Count > 0 && index < this.HpSpeakerConfigName.Count)
            {
                this.SelectedHeadphoneConfigName = this.HpSpeakerConfigName[index];
            }

            RaisePropertyChanged(() => this.SelectedHeadphoneConfigName);
        }

        private void SyncOutput()
        {
            if (null == outputTargetFeature)
            {
                if (isSpeakerMode != !isHPLineOut)
                {
                    isHeadphoneMode = isHPLineOut;
                    isSpeakerMode = !isHPLineOut;

                    if (isHeadphoneMode)
                    {
                        this.HeadphoneConfigChanged();
                    }
                    else
                    {
                        this.SpeakerConfigChanged();
                    }
                }
            }
        }

        /// <summary>
        /// A toggle on either bass feature rereads all bass state.
        /// </summary>
        private void OnBassFeatureChange(Object parameters)
        {
            Logger.Debug("OnBassFeatureChange");

            this.RefreshBassFeature();
        }

        #endregion

        /// <summary>
        /// Keeps only the headphone-mode configs, sorted by mask. It then merges the additional
        /// physical configs and syncs the selection and mode from the device.
        /// </summary>
        protected override void InitializeSetupHeadphoneConfig()
        {
            supportedHeadphoneConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs().Where(c => c.SpeakerMode == SpeakerMode.Headphone).OrderBy(p => p.SpeakerChannelMask).ToList();
            this.InitAdditionalPhysicalHpeadphoneConfigs();
            RefreshHeadphoneConfig();
        }

        /// <summary>
        /// Masks added by an earlier call are removed first, so repeated calls do not stack
        /// duplicates; removing the null returned by a failed FirstOrDefault simply returns false.
        /// additionalConfigs is then reloaded from the device. This field is also read by the
        /// speaker paths in this class, so it reflects the latest call.
        /// </summary>
        private void InitAdditionalPhysicalHpeadphoneConfigs()
        {
            #region remove additional configs
            if (additionalConfigs.Count > 0)
            {
                foreach (SpeakerConfig item in additionalConfigs)
                {
                    supportedHeadphoneConfigs.Remove(supportedHeadphoneConfigs.FirstOrDefault(c => c.SpeakerChannelMask == item.SpeakerChannelMask));

                }
                additionalConfigs.Clear();
            }
            #endregion
            additionalConfigs = aggregatedSpeakerConfigFeature.GetAdditionalPhysicalSpeakerConfigs();
            List<SpeakerConfig> headphoneAdditionalConfigs = new List<SpeakerConfig>();
            foreach (SpeakerConfig config in additionalConfigs)
            {
                SpeakerConfig headphoneConfig = new SpeakerConfig(SpeakerMode.Headphone, config.SpeakerChannelMask);
                headphoneAdditionalConfigs.Add(headphoneConfig);
            }


            #region Hide additonal configs

            // Only outside direct mode are headphone copies merged in, through
            // AddPhycialSpeakerConfigs, and the list is resorted by mask. In direct mode the list
            // keeps only the device's headphone configs.
            if (!isDirectMode)
            {

                List<SpeakerConfig> mergedConfigs = this.AddPhycialSpeakerConfigs(supportedHeadphoneConfigs, headphoneAdditionalConfigs);
                supportedHeadphoneConfigs = supportedHeadphoneConfigs.Concat(mergedConfigs).OrderBy(p => p.SpeakerChannelMask).ToList();
            }

            #endregion
        }

        /// <summary>
        /// Config notifications are ignored while line-out is on and the multiplexer is not on
        /// headphones. Otherwise both selections are reread from the device, and the test page,
        /// qualities and full-range mask are then rebuilt.
        /// </summary>
        protected override void OnSpeakerConfigFeatureChange(Object parameters)
        {
            Logger.Debug(string.Format("OnSpeakerConfigFeatureChange {0}", parameters));

            if (outputTargetFeature != null && isHPLineOut && !isOutputHP)
            {
                return;
            }

            RefreshSpeakerConfig();
            RefreshHeadphoneConfig();

            UpdateSpeakerTestPageViewModel();

            RaisePropertyChanged(() => this.SpkTestPageViewModel);
            RaisePropertyChanged(() => this.IsSPConfigBtnAvailable);
            RaisePropertyChanged(() => this.IsEnableHPConfigBtn);

            this.InitAudioQualities();

            this.UpdateFullRangeSpeakerMask();
        }

        /// <summary>
        /// Looks up the full-range mask saved for a channel mask and writes it to the device.
        /// Callers pass 0x3f when a physical config is mapped onto the 0x3f logical config.
        /// </summary>
        private void SetFullRangeSpeakerMask(uint channelMask)
        {
            FullRangeSpeakerMask fullRamgeSpeakerMask = UserManager.Instance.GetProductSettings(device.DeviceName).GetChannelMaskAndFullRangeSpkMask(channelMask);
            aggregatedSpeakerConfigFeature?.SetFullRangeSpeakerMask(fullRamgeSpeakerMask);
        }

        /// <summary>
        /// Stores the mask under the device's current logical channel mask. Nothing is stored when
        /// the device reports no config.
        /// </summary>
        protected override void SaveFullRangeSpeakerMask(FullRangeSpeakerMask fullRangeSpeakerMask)
        {
            SpeakerConfig supportSpkConfig = this.aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (supportSpkConfig == null)
            {
                return;
            }

            UserManager.Instance.GetProductSettings(device.DeviceName).SetChannelMaskAndFullRangeSpkMask(supportSpkConfig.SpeakerChannelMask, fullRangeSpeakerMask);
        }

        #endregion
    }
}
