/*
 * Acoustic-engine page view model that keeps a device's effect on/off states in step with the
 * active audio profile around the master switch. Turning the master switch off first writes the
 * live effect states into the profile's settings slot for the current speaker mode. SetLastStates
 * then reads them back into each effect's LastEnabled and into the per-product user settings. The
 * slot is 0 for the two stereo speaker modes and 1 for every other mode, including the Headphone
 * fallback used when no speaker config can be read.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.SBX;
using ZalnoBex.UI.Framework.ViewModels;
using System.Collections.Generic;

namespace Talrerio.SBConnect2.X3.ViewModels.SBX
{
    public class AcousticEnginePageViewModel : BaseAcousticEnginePageViewModel
    {
        public override bool IsEnabled
        {
            get
            {
                return isMasterOnOffEnabled;
            }

            set
            {
                if (isMasterOnOffEnabled != value)
                {
                    // The save runs before the flag changes, so SaveAEStatesToProfile still sees
                    // the old value. Switching off records the effect states that were live, while
                    // switching on only saves the profile again as it is.
                    SaveAEStatesToProfile();
                    isMasterOnOffEnabled = value;
                    masterOnOffFeature.SetEnabled(value);
                    SetOnOffAvailability();
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }

        public override bool IsXBassActive
        {
            get
            {
                // The result is false when the speaker-config feature or its config is missing.
                if (aggregatedSpeakerConfigFeature == null)
                {
                    return false;
                }

                if (aggregatedSpeakerConfigFeature.GetSpeakerConfig() == null)
                {
                    Logger.Info("SpeakerConfig is null");
                    return false;
                }

                // The result is true for stereo mode or for any config without a subwoofer, e.g. a
                // multichannel mode with no subwoofer still counts as active.
                return aggregatedSpeakerConfigFeature.GetSpeakerConfig().SpeakerMode == SpeakerMode.Stereo
                || !SpeakerConfig.HasSubwoofer(aggregatedSpeakerConfigFeature.GetSpeakerConfig());
            }
        }

        public AcousticEnginePageViewModel(Device device) : base(device)
        {
        }

        protected override void OnMasterOnOffToggled(object parameters)
        {
            // The state is read back from the feature rather than taken from the toggle. After a
            // switch-off, the saved profile states are copied into LastEnabled.
            IsEnabled = masterOnOffFeature.IsEnabled();

            if (!IsEnabled)
            {
                SetLastStates();
            }
        }

        protected override void SetLastStates()
        {
            // For example, Stereo or Speaker_Stereo selects slot 0, while Headphone or any other
            // mode selects slot 1.
            int source = (GetSpeakerMode() == SpeakerMode.Stereo || GetSpeakerMode() == SpeakerMode.Speaker_Stereo) ? 0 : 1;

            if (profileManager == null)
            {
                return;
            }

            var settings = (profileManager.GetActiveProfile() as Talrerio.Platform.Profiles.Audio.AudioProfile).Settings[source];
            // Values are copied only when the profile's master is off or at least one effect is
            // on. A profile with master on and every effect off leaves the current LastEnabled
            // values untouched.
            if (settings.SBXMaster.Enable == false ||
                settings.SBXMaster.SurroundEnable == true ||
                settings.SBXMaster.CrystalizerEnable == true ||
                settings.SBXMaster.XBassEnable == true ||
                settings.SBXMaster.DialogPlusEnable == true ||
                settings.SBXMaster.SVMEnable == true)
            {
                for (int i = 0; i < EffectViewModels.Count; i++)
                {
                    switch (EffectViewModels[i].FeatureId)
                    {
                        case "CMSSSurroundFeatureId":
                            EffectViewModels[i].LastEnabled = settings.SBXMaster.SurroundEnable;
                            break;
                        case "CrystalizerFeatureId":
                            EffectViewModels[i].LastEnabled = settings.SBXMaster.CrystalizerEnable;
                            break;
                        case "BassMgmtXBassEnableAttributeId":
                            EffectViewModels[i].LastEnabled = settings.SBXMaster.XBassEnable;
                            break;
                        case "DialogAdvantageFeatureId":
                            EffectViewModels[i].LastEnabled = settings.SBXMaster.DialogPlusEnable;
                            break;
                    }

                    // Every effect is written to the product settings, including ones whose
                    // FeatureId matched no case and so keep their existing LastEnabled. The call
                    // is skipped when no product settings exist for the device name.
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(EffectViewModels[i].FeatureId, EffectViewModels[i].LastEnabled);
                }

                SmartVolumeViewModel.LastEnabled = settings.SBXMaster.SVMEnable;
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(SmartVolumeViewModel.FeatureId, SmartVolumeViewModel.LastEnabled);
            }
        }

        public override void ResetLastStates()
        {
            // This calls the base implementation directly, which bypasses the profile-based
            // override in this class.
            base.SetLastStates();
        }

        private SpeakerMode GetSpeakerMode()
        {
            var speakerConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();

            if (speakerConfig != null)
            {
                return speakerConfig.SpeakerMode;
            }

            // Falling back to Headphone means a missing config selects profile slot 1.
            return SpeakerMode.Headphone;
        }

        private void SaveAEStatesToProfile()
        {
            // Effect states are copied only while the master is still on. In every case, the
            // active profile is saved at the end when a profile manager exists.
            if (isMasterOnOffEnabled)
            {
                int source = (GetSpeakerMode() == SpeakerMode.Stereo || GetSpeakerMode() == SpeakerMode.Speaker_Stereo) ? 0 : 1;

                if (profileManager == null)
                {
                    return;
                }

                var settings = (profileManager.GetActiveProfile() as Talrerio.Platform.Profiles.Audio.AudioProfile).Settings[source];

                for (int i = 0; i < EffectViewModels.Count; i++)
                {
                    switch (EffectViewModels[i].FeatureId)
                    {
                        case "CMSSSurroundFeatureId":
                            settings.SBXMaster.SurroundEnable = EffectViewModels[i].IsEnabled;
                            break;
                        case "CrystalizerFeatureId":
                            settings.SBXMaster.CrystalizerEnable = EffectViewModels[i].IsEnabled;
                            break;
                        case "BassMgmtXBassEnableAttributeId":
                            settings.SBXMaster.XBassEnable = EffectViewModels[i].IsEnabled;
                            break;
                        case "DialogAdvantageFeatureId":
                            settings.SBXMaster.DialogPlusEnable = EffectViewModels[i].IsEnabled;
                            break;
                    }
                }

                // Smart volume is not in EffectViewModels, so its state is stored separately.
                settings.SBXMaster.SVMEnable = SmartVolumeViewModel.IsEnabled;
            }

            profileManager?.SaveProfile(profileManager.GetActiveProfile());
        }

        protected override void InitEffetsShowOnPage()
        {
            // Each effect feature id maps to the parameter id shown for it on this page. Surround
            // has no entry.
            effectsShowOnPage = new Dictionary<string, string>()
            {
                { "CrystalizerFeatureId", "CrystalizerLevelEffectParameterId" },
                { "BassMgmtXBassEnableAttributeId", "XBassStrengthEffectParameterId" },
                { "DialogAdvantageFeatureId", "DialogAdvantageEffectParameterId" },
            };
        }
    }
}
