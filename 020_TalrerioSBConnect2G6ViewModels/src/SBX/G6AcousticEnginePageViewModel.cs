/*
 * Decides whether XBass counts as active on a G6 device and restores each sound effect's "last
 * enabled" flag from the active audio profile. InitMasterOnOff runs the base setup and then
 * fetches two aggregated device features, the multiplex output feature and the speaker HRTF
 * feature. IsXBassActive and SetLastStates read uint parameters from these features through the
 * private getters. Until InitMasterOnOff has run, both feature fields are null, and the getters
 * treat that as false.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.SBX;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SBConnect2.AE9.ViewModels.SBX;

namespace Talrerio.SBConnect2.G6.ViewModels.SBX
{
    public class G6AcousticEnginePageViewModel :AcousticEnginePageViewModel
    {

        /// <summary>
        /// Multiplex output feature; its parameter value 4 is read as line-out in this class.
        /// </summary>
        private AggregatedFeature outputModeFeature;
        /// <summary>
        /// Speaker HRTF feature; its parameter value 1 means HRTF is on.
        /// </summary>
        private AggregatedFeature aggregatedSpeakerHRTFFeature;
        public override bool IsXBassActive
        {
            get
            {
                if (aggregatedSpeakerConfigFeature == null)
                    return false;
                if (aggregatedSpeakerConfigFeature.GetSpeakerConfig() == null)
                {
                    Logger.Info("SpeakerConfig is null");
                    return false;
                }
                // True if any one condition holds: output parameter 4, HRTF parameter 1, or a
                // speaker config without a subwoofer. For example, output 2 with HRTF 0 and a
                // subwoofer present gives false.
                return GetOutputMode()||
                    GetSpeakerHRTF() || 
                    !SpeakerConfig.HasSubwoofer(aggregatedSpeakerConfigFeature.GetSpeakerConfig());
            }
        }

        public G6AcousticEnginePageViewModel(Device device):base(device) { }

        /// <summary>
        /// The features are fetched only after the base master on/off setup has finished.
        /// </summary>
        protected override void InitMasterOnOff()
        {
            base.InitMasterOnOff();
            InitFeatures();
        }


        private void InitFeatures()
        {
            outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId");
            aggregatedSpeakerHRTFFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SpeakerHRTFFeatureId");
        }

        private bool GetSpeakerHRTF()
        {
            var feature = aggregatedSpeakerHRTFFeature;
            if (feature == null) return false;
            return feature.GetValue<uint>("SpeakerHRTFParameterId") ==1;
        }

        private bool GetOutputMode()
        {
            if (outputModeFeature == null) return false;
            return outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == 4u;
        }
        /// <summary>
        /// Only two results are produced here: LineOut when the output parameter is 4, and
        /// Headphone for any other value or a missing feature.
        /// </summary>
        private SpeakerMode GetSpeakerMode()
        {
            if (!GetOutputMode())
                return SpeakerMode.Headphone;

            return SpeakerMode.LineOut;
        }

        protected override void SetLastStates()
        {
            // Picks the profile settings slot. LineOut uses index 0 and every other mode uses
            // index 1. For example, output parameter 4 gives LineOut, so index 0 is used.
            int curIndex = (GetSpeakerMode() == SpeakerMode.LineOut ||
                            GetSpeakerMode() == SpeakerMode.LineOutSilentVideo)
                            ? 0 :
                            1;
            if (profileManager == null)
                return;
            var profile = (AudioProfile)profileManager.GetActiveProfile();
            var curProfileSetting = profile?.Settings[curIndex];
            if (curProfileSetting == null || curProfileSetting.Scout == null || curProfileSetting.SBXMaster == null)
            {
                Logger.Info("curProfileSetting or curProfileSetting.Scout/SBXMaster is null");
                return;
            }

            // When the master is on but all five sub-effects are off in the saved master settings,
            // nothing is restored or persisted.
            if (curProfileSetting.SBXMaster.Enable &&
                !curProfileSetting.SBXMaster.SurroundEnable &&
                !curProfileSetting.SBXMaster.CrystalizerEnable &&
                !curProfileSetting.SBXMaster.XBassEnable &&
                !curProfileSetting.SBXMaster.DialogPlusEnable &&
                !curProfileSetting.SBXMaster.SVMEnable)
                return;

            // When Scout is enabled, its per-effect flags win over the SBX master flags for every
            // effect below.
            bool isScoutOn = curProfileSetting.Scout.Enable;
            for (int i = 0; i < EffectViewModels.Count; i++)
            {
                var effectViewModel = EffectViewModels[i];
                if (effectViewModel.FeatureId == null)
                {
                    Logger.Info("FeatureId is null");
                    continue;
                }

                // Feature IDs that match no case keep their current LastEnabled, and that value is
                // still saved below.
                switch (effectViewModel.FeatureId)
                {
                    case "CMSSSurroundFeatureId":
                        effectViewModel.LastEnabled = isScoutOn ? curProfileSetting.Scout.SurroundEnable : curProfileSetting.SBXMaster.SurroundEnable;
                        break;
                    case "CrystalizerFeatureId":
                        effectViewModel.LastEnabled = isScoutOn ? curProfileSetting.Scout.CrystalizerEnable : curProfileSetting.SBXMaster.CrystalizerEnable;
                        break;
                    case "XBassXFi23FeatureId":
                        effectViewModel.LastEnabled = isScoutOn ? curProfileSetting.Scout.XBassEnable : curProfileSetting.SBXMaster.XBassEnable;
                        break;
                    case "DialogAdvantageFeatureId":
                        effectViewModel.LastEnabled = isScoutOn ? curProfileSetting.Scout.DialogPlusEnable : curProfileSetting.SBXMaster.DialogPlusEnable;
                        break;
                }
                // Each effect's flag is saved per device name. This is skipped when no product
                // settings exist for that name.
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(effectViewModel.FeatureId, effectViewModel.LastEnabled);
            }

            // Smart volume is not in EffectViewModels, so its flag is restored and saved
            // separately.
            if (SmartVolumeViewModel != null)
            {
                SmartVolumeViewModel.LastEnabled = isScoutOn ? curProfileSetting.Scout.SVMEnable : curProfileSetting.SBXMaster.SVMEnable;
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(SmartVolumeViewModel.FeatureId, SmartVolumeViewModel.LastEnabled);
            }

            else
                Logger.Info("SmartVolumeViewModel is null");

        }

    }
}
