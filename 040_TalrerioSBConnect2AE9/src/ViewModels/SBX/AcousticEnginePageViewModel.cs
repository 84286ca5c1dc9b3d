/*
 * Adapts the acoustic engine page for this device. The IsEnabled setter pushes the master switch
 * to the device feature and recomputes control availability. When the master switch turns off,
 * SetLastStates copies each effect's enabled flag from the active audio profile into its view
 * model and saves it in the device's product settings.
 */
using ZalnoBex.UI.Framework.CMDViewModels.SBX;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;

namespace Talrerio.SBConnect2.AE9.ViewModels.SBX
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
                // Acts only on a real change, so OnMasterOnOffToggled can assign the feature's own
                // state without writing it back; the feature is set and availability recomputed
                // before listeners are notified.
                if (isMasterOnOffEnabled != value)
                {
                    isMasterOnOffEnabled = value;
                    masterOnOffFeature.SetEnabled(value);
                    SetOnOffAvailability();
                    RaisePropertyChanged(() => this.IsEnabled);
                }
            }
        }

        public override bool IsXBassActive
        {
            get 
            {
                // Without a speaker config feature XBass reads as inactive; otherwise it is active
                // exactly when the configuration has no subwoofer.
                if (aggregatedSpeakerConfigFeature == null)
                {
                    return false;
                }
                bool hasSubwoofer = SpeakerConfig.HasSubwoofer(aggregatedSpeakerConfigFeature.GetSpeakerConfig());
                return !hasSubwoofer;
            }
        }

        public AcousticEnginePageViewModel(Device device) : base(device)
        {
        }

        protected override void OnMasterOnOffToggled(object parameters)
        {
            // Reads the state back from the feature; only the switch-off case records last states.
            IsEnabled = masterOnOffFeature.IsEnabled();

            if (!IsEnabled)
            {
                SetLastStates();
            }
        }

        protected override void SetLastStates()
        {
            // Headphone or headset output uses profile setting 0 and every other mode setting 1;
            // with no speaker config, GetSpeakerMode returns the enum's default value and the
            // comparison decides from that.
            bool isHeadset = GetSpeakerMode() == Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode.Headphone
                || GetSpeakerMode() == Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode.Headset;
            int curProfileSettingIndex = isHeadset ? 0 : 1;

            if (profileManager == null)
            {
                return;
            }

            // Null when the active profile is not an AudioProfile, which ends the method at the
            // check below.
            var curProfileSetting = (profileManager.GetActiveProfile() as Talrerio.Platform.Profiles.Audio.AudioProfile)?.Settings[curProfileSettingIndex];
            if (curProfileSetting == null || curProfileSetting.Scout == null || curProfileSetting.SBXMaster == null)
            {
                Logger.Info("curProfileSetting or curProfileSetting.Scout/SBXMaster is null");
                return;
            }
            // Scout mode's own flags are read when scout mode is enabled, else the SBX master
            // flags.
            bool isScoutMode = curProfileSetting.Scout.Enable;
            for (int i = 0; i < EffectViewModels.Count; ++i)
            {
                var effectVM = EffectViewModels[i];
                // Entries without a feature ID are skipped and nothing is saved for them.
                if (effectVM.FeatureId == null)
                {
                    Logger.Info("FeatureId is null");
                    continue;
                }
                // Feature IDs outside these four keep their current LastEnabled, which is still
                // saved below.
                switch (effectVM.FeatureId)
                {
                    case "CMSSSurroundFeatureId":
                        effectVM.LastEnabled = isScoutMode ? curProfileSetting.Scout.SurroundEnable : curProfileSetting.SBXMaster.SurroundEnable;
                        break;
                    case "CrystalizerFeatureId":
                        effectVM.LastEnabled = isScoutMode ? curProfileSetting.Scout.CrystalizerEnable : curProfileSetting.SBXMaster.CrystalizerEnable;
                        break;
                    case "XBassXFi23FeatureId":
                        effectVM.LastEnabled = isScoutMode ? curProfileSetting.Scout.XBassEnable : curProfileSetting.SBXMaster.XBassEnable;
                        break;
                    case "DialogAdvantageFeatureId":
                        effectVM.LastEnabled = isScoutMode ? curProfileSetting.Scout.DialogPlusEnable : curProfileSetting.SBXMaster.DialogPlusEnable;
                        break;
                }

                //Save lastEnabled to settingItems
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(effectVM.FeatureId, effectVM.LastEnabled);
            }

            // Smart volume sits outside EffectViewModels, so it is read and saved separately.
            if (SmartVolumeViewModel != null)
            {
                SmartVolumeViewModel.LastEnabled = isScoutMode ? curProfileSetting.Scout.SVMEnable : curProfileSetting.SBXMaster.SVMEnable;
                //Save lastEnabled to settingItems
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(SmartVolumeViewModel.FeatureId, SmartVolumeViewModel.LastEnabled);
            }
            else
            {
                Logger.Info("SmartVolumeViewModel is null");
            }
        }

        public override void ResetLastStates()
        {
            // Calls the base implementation directly, bypassing the profile-based override above.
            base.SetLastStates();
        }

        private SpeakerMode GetSpeakerMode()
        {
            SpeakerConfig speakerConfigObj = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            return speakerConfigObj?.SpeakerMode ?? default(SpeakerMode);
        }
    }
}
