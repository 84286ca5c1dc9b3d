/*
 * Adapts the shared speaker configuration page to this device by adding a direct mode, in which
 * the driver gets a direct speaker or headphone configuration instead of a normal one. It also
 * adds extra handling for device names listed in Constants.ZSeriesProducts. Toggling direct,
 * headphone or speaker mode updates the local flags and then calls SetOutput. SetOutput picks a
 * configuration from the user's saved channel mask, writes it through
 * aggregatedSpeakerConfigFeature and copies the direct flag into AEDirectFeature.
 * SpeakerConfigChanged turns the user's list pick into a direct or normal configuration, writes it
 * and saves the selection; display names and the selected index follow the same direct flag.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using ZalnoBex.UI.Framework.Utils;
using System.Linq;
using System.Windows;

namespace Talrerio.SBConnect2.AE9.ViewModels.Audio
{
    public class SpeakerConfigViewModel : CMDSpeakerConfigViewModel
    {
        #region Public Properties
        public override bool IsDirectMode
        {
            get => isDirectMode;

            set
            {
                if (value != isDirectMode)
                {
                    isDirectMode = value;
                    // Order matters: the waiting dialog appears before the driver is reconfigured,
                    // and the extra physical configs are rebuilt before SetOutput uses them. Names
                    // are refreshed only after the new output has been written.
                    PopUpWaitingDialog();
                    InitAdditionalPhysicalSpeakerConfigs();
                    SetOutput();
                    RefreshSpkConfigNames();
                    RaisePropertyChanged(() => IsShowNormalSpkMode);
                    RaisePropertyChanged(() => IsDirectMode);
                    RaisePropertyChanged(() => IsDirectHpAvailable);
                }
            }
        }
        public override bool IsDirectModeAvailable
        {
            get
            {
                // Direct mode is always offered on this device.
                return true;
            }
        }

        public AEDirectFeature AEDirectFeature { get; set; }

        public override bool IsAEHpVirtualizationAvailable
        {
            get
            {
                // Headphone virtualization is hidden for Z-series device names and shown for every
                // other name.
                return !Constants.ZSeriesProducts.Contains(device.DeviceName);
            }
        }

        public override bool IsUSBHpVirtualizationAvailable
        {
            get
            {
                return false;
            }
        }

        public override bool IsFilterAvailable
        {
            get
            {
                // A null filter list and an empty one both count as unavailable.
                return FiltersVM.FilterItems != null && FiltersVM.FilterItems.Count > 0;
            }
        }

        public override bool IsShowHpConfigBtn
        {
            get
            {
                return IsHPLoadAvailable || IsHPSelectionAvailable || IsAEHpVirtualizationAvailable;
            }
        }

        public override bool IsShowHpConfigSelection
        {
            get
            {
                return false;
            }
        }

        public override bool IsHeadphoneMode
        {
            get
            {
                return isHeadphoneMode;
            }
            set
            {
                if (isHeadphoneMode != value)
                {
                    isHeadphoneMode = value;
                    RaisePropertyChanged(() => IsHeadphoneMode);

                    isSpeakerMode = !isHeadphoneMode;
                    RaisePropertyChanged(() => IsSpeakerMode);

                    // On Z-series, choosing headphones stores in the product settings whether
                    // direct mode was on, then turns it off; the IsSpeakerMode setter reads that
                    // value back. Only the field changes here, so no IsDirectMode notification is
                    // raised.
                    if (isHeadphoneMode && Constants.ZSeriesProducts.Contains(device.DeviceName))
                    {
                        if (isDirectMode)
                        {
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetZLastSpDirectOn(true);
                            isDirectMode = false;
                        }
                        else
                        {
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetZLastSpDirectOn(false);
                        }
                    }

                    SetOutput();
                }
            }
        }

        public override bool IsSpeakerMode
        {
            get
            {
                return isSpeakerMode;
            }
            set
            {
                if (isSpeakerMode != value)
                {
                    isSpeakerMode = value;
                    RaisePropertyChanged(() => IsSpeakerMode);

                    isHeadphoneMode = !isSpeakerMode;
                    RaisePropertyChanged(() => IsHeadphoneMode);

                    if (isSpeakerMode && Constants.ZSeriesProducts.Contains(device.DeviceName))
                    {
                        // Restores the direct state saved when headphones were selected; false
                        // when no product settings exist. As in the IsDirectMode setter, the extra
                        // physical configs follow it before SetOutput, and the names after.
                        isDirectMode = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetZLastSpDirectOn() ?? false;
                        InitAdditionalPhysicalSpeakerConfigs();
                    }
                    SetOutput();
                    if (isSpeakerMode && Constants.ZSeriesProducts.Contains(device.DeviceName))
                    {
                        RefreshSpkConfigNames();
                        RaisePropertyChanged(() => IsShowNormalSpkMode);
                        RaisePropertyChanged(() => IsDirectMode);
                        RaisePropertyChanged(() => IsDirectHpAvailable);
                    }
                }
            }
        }
        #endregion

        #region Constructors
        public SpeakerConfigViewModel(Device device) : base(device)
        {
        }
        #endregion

        #region Main Methods
        protected override void GetIsDirectMode()
        {
            // Uses the same three direct modes as AEDirectFeature; a null config leaves
            // isDirectMode as it was.
            SpeakerConfig config = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (config == null)
                return;

            if ((config.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_HP)
                || (config.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR)
                || (config.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER))
            {
                isDirectMode = true;
            }
            else
            {
                isDirectMode = false;
            }
        }

        protected override void RefreshSpkConfigNames() 
        {
            SpeakerConfigName.Clear();
            var tmpSpkCongifs = new System.Collections.Generic.List<SpeakerConfig>();
            if (isDirectMode)
            {
                // Direct mode lists only the direct speaker configurations, HDR or plain, so
                // DIRECT_HP never appears as a speaker choice.
                tmpSpkCongifs = allSupportedSpkHpConfigs.FindAll(p =>
                    p.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR
                    || p.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER);
            }
            else
            {
                tmpSpkCongifs = supportedSpeakerConfigs;
            }

            // An empty list returns after the names were cleared but before the change
            // notification and the selected-name refresh.
            if (tmpSpkCongifs.Count == 0)
                return;

            foreach (var config in tmpSpkCongifs) 
            {
                var cfg = config;
                if (isDirectMode)
                {
                    // Each direct entry is swapped for the normal supported config with the same
                    // channel mask, so the resource lookup below uses that normal entry as its
                    // key.
                    cfg = supportedSpeakerConfigs.FirstOrDefault(
                        p => p.SpeakerChannelMask == config.SpeakerChannelMask);
                }

                string rName = AudioConstants.speakerConfigToResourceDict[cfg];
                // Stereo (mask 0x3) gets no suffix, so its name ends in just a trailing space. Any
                // other mask has the localized surround title appended after the space.
                string strSurroundConfig = config.SpeakerChannelMask == 0x3
                                    ? "" : Utility.GetLocalizedValue<string>("CMSSSurroundFeatureTitle");

                SpeakerConfigName.Add(
                    Utility.GetLocalizedValue<string>("resSpeakerConfig" + rName) 
                    + " " 
                    + strSurroundConfig);
            }
            RaisePropertyChanged(() => SpeakerConfigName);

            RefreshSelectedSpkConfigName();
        }

        public override void SpeakerConfigChanged()
        {
            if (!ValidateSpeakerConfigChange(SelectedSpeakerConfig))
            {
                return;
            }
            // Align GUI with Z-Series
            var spConfig = supportedSpeakerConfigs[SelectedSpeakerConfig];
            // In direct mode the list index still points into supportedSpeakerConfigs. Only its
            // channel mask is carried over, and the first direct speaker config (HDR or plain)
            // with that mask, in allSupportedSpkHpConfigs order, is written instead. If none
            // matches, the method returns without saving.
            if (isDirectMode)
            {
                // Align GUI with Z-Series - Select hardware type based on channel mask
                spConfig = allSupportedSpkHpConfigs.FindAll(c => c.SpeakerChannelMask == spConfig.SpeakerChannelMask
                    && (c.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR ||
                    c.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER)).FirstOrDefault();
                if (spConfig == null)
                    return;
            }

            // This additional-config test runs first, even in direct mode. A direct pick whose
            // mask is in additionalConfigs is written as AUTO/0x3F plus a physical mask, not as
            // the direct config. A 0x3F pick outside direct mode takes the same route.
            if (additionalConfigs.Exists(s => s.SpeakerChannelMask == spConfig.SpeakerChannelMask) ||
                (spConfig.SpeakerChannelMask == 0x3F && !isDirectMode))
            {
                // Set "DEVICE_SPEAKER_MODE_AUTO/0x3F" to driver if the physical speaker config is additional one
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(new SpeakerConfig(SpeakerMode.DEVICE_SPEAKER_MODE_AUTO, 0x3F));
                // Set the physical speaker config which is what we selected
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(spConfig.SpeakerChannelMask);
            }
            else if (isDirectMode)
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(spConfig);
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(spConfig.SpeakerChannelMask);
            }
            else
            {
                // A normal config that is not an additional one is written as is, and no physical
                // mask is set.
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(spConfig);
            }

            // Reached only after validation passes and, in direct mode, a match is found; the
            // early returns above skip the save.
            SaveSelectedSpkChannelMask();

            Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", AudioConstants.speakerConfigToNameDict[spConfig], 0);

            //reset speaker type to desktop
            if (selectedSpeakerType.ConfigId == "Builtin")
            {
                // A Builtin speaker type is replaced with Desktop after any configuration change.
                SelectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault((vm) => vm.ConfigId == "Desktop");
            }

            // A new test page is built so it reads the configuration just written.
            SpkTestPageViewModel = new SpeakerTestPageViewModel(device);
            RaisePropertyChanged(() => SpkTestPageViewModel);
            RaisePropertyChanged(() => HasSubWoofer);
            RaisePropertyChanged(() => SelectedSpeakerType);
            RefreshSelectedSpkConfigName();
            InitAudioQualities();
        }

        protected override void SetOutput()
        {
            base.SetOutput();

            // Runs on every call, and SetEnabled raises FeatureToggledHandler even when the flag
            // has not changed.
            AEDirectFeature?.SetEnabled(isDirectMode);

            if (isDirectMode)
            {
                SpeakerConfig spkConfig;

                if (isHeadphoneMode)
                {
                    if (Constants.ZSeriesProducts.Contains(device.DeviceName))
                    {
                        // Align GUI with Z-Series
                        spkConfig = allSupportedSpkHpConfigs.FirstOrDefault(c => c.SpeakerMode ==
                        SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER && c.SpeakerChannelMask == 0x3);
                        // On Z-series, direct headphone output is written as direct stereo
                        // speaker, and isSpeakerMode is forced true. The speaker branch below then
                        // also sets the physical mask and list index, while isHeadphoneMode stays
                        // true.
                        isSpeakerMode = true;
                    }
                    else
                    {
                        // Other devices use the first DIRECT_HP config in the list.
                        spkConfig = allSupportedSpkHpConfigs.Find(c => c.SpeakerMode
                        == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_HP);
                    }
                }    
                else
                {
                    // With no readable driver config, SetOutput returns here and
                    // GetSelectedAudioFormat is skipped.
                    if (aggregatedSpeakerConfigFeature.GetSpeakerConfig() == null)
                        return;

                    // Missing product settings give 0, which is then looked up as a mask.
                    // 0xFFFFFFFF means unset and becomes stereo 0x3. A saved mask with no HDR
                    // entry drops to the stereo fallback below.
                    uint currentSpkHpChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask() ?? 0u;
                    if (currentSpkHpChannelMask == 0xFFFFFFFF)
                        currentSpkHpChannelMask = 0x3;

                    spkConfig = allSupportedSpkHpConfigs.FirstOrDefault(c => c.SpeakerMode
                        == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR && c.SpeakerChannelMask == currentSpkHpChannelMask);

                    // The fallback is always stereo: DIRECT_SPEAKER 0x3 on Z-series,
                    // DIRECT_SPEAKER_HDR 0x3 elsewhere.
                    if (spkConfig == null)
                    {
                        // Align GUI with Z-Series 
                        if (Constants.ZSeriesProducts.Contains(device.DeviceName))
                        {
                            spkConfig = allSupportedSpkHpConfigs.FirstOrDefault(c => c.SpeakerMode
                            == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER && c.SpeakerChannelMask == 0x3);
                        }
                        else
                        {
                            spkConfig = allSupportedSpkHpConfigs.FirstOrDefault(c => c.SpeakerMode
                            == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR && c.SpeakerChannelMask == 0x3);
                        }
                    }
                }

                // If no config matched, the driver is left untouched and GetSelectedAudioFormat is
                // also skipped.
                if (spkConfig == null)
                    return;

                aggregatedSpeakerConfigFeature.SetSpeakerConfig(spkConfig);
                if (isSpeakerMode)
                {
                    aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(spkConfig.SpeakerChannelMask);
                    // FindIndex gives -1 when the mask has no normal counterpart.
                    selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == spkConfig.SpeakerChannelMask);
                }
            }
            else if (isHeadphoneMode)
            {
                // A negative headphone index is clamped to 0 before it is applied.
                selectedHeadphoneConfig = selectedHeadphoneConfig < 0 ? 0 : selectedHeadphoneConfig;
                HeadphoneConfigChanged();
            }
            else
            {
                var currentSpkConfigMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0u;
                // Unlike the direct path, an unset saved mask defaults here to 0x3F rather than
                // 0x3; SpeakerConfigChanged then writes and saves it.
                if (currentSpkConfigMask == 0xFFFFFFFF)
                    currentSpkConfigMask = 0x3F;

                selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == currentSpkConfigMask);

                SpeakerConfigChanged();
            }

            GetSelectedAudioFormat();
        }

        protected override void UpdateSelectedSpConfig(SpeakerConfig speakerConfig)
        {
            // Outside direct mode the index comes from the driver's physical mask, because an
            // additional config is stored as AUTO/0x3F with the real mask only in the physical
            // setting. In direct mode it comes from the passed config's mask. Either lookup gives
            // -1 when nothing matches.
            if (!isDirectMode)
            {
                uint physicalConfig = aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig();
                selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == physicalConfig);
            }
            else
            {
                selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerConfig.SpeakerChannelMask);
            }
        }

        protected override void UpdateSpeakerTestPageViewModel()
        {
            // Replaces the test page without raising SpkTestPageViewModel; SpeakerConfigChanged
            // raises it itself after its own rebuild.
            SpkTestPageViewModel = new SpeakerTestPageViewModel(device);
        }
        #endregion
    }
}
