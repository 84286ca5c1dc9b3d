/*
 * Moves a profile's bass settings (on/off, strength, crossover) between this object and a render
 * device's aggregated feature. SetDevice binds that feature plus a speaker-configuration and an
 * output-multiplexer feature, which only Retrieve uses. Retrieve reads device values, Commit
 * writes back those that differ, and the change handler forwards notifications only on a mismatch.
 * SetDevice must run first, since the other methods use feature unchecked.
 */
using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    public class Bass : ProfileFeature
    {
        public bool Enable { get; set; }
        public float Level { get; set; }
        public float XOver { get; set; }
        public bool SubWooferGain{ get; set; }
        private AggregatedSpeakerConfigFeature speakerFeature;
        private AggregatedFeature outputModeFeature;

        public Bass() : base("XBassXFi23FeatureId", EDataFlow.eRender) {
        }

        public override void SetDevice(Device device) {
            // Overrides the constructor's id and must precede base.SetDevice, which looks the
            // feature up by featureId.
            featureId = "BassMgmtXBassEnableAttributeId";

            base.SetDevice(device);

            speakerFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);

            outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
        }

        public override void Commit() {
            Logger.Debug("Profile.Bass Get" + feature.IsEnabled().ToString() + " " +
                feature.GetValue<float>("XBassStrengthEffectParameterId").ToString() + " " +
                feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId").ToString());
            Logger.Debug("Profile.Bass Set" + Enable.ToString() + " " + Level.ToString() + " " + XOver.ToString());

            // Each value is written only when it differs, by exact float comparison, so committing
            // unchanged settings makes only reads.
            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            if (XOver != feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId")) {
                feature.SetValue<float>(XOver, "XBassCrossOverFrequencyEffectParameterId");
            }

            if (Level != feature.GetValue<float>("XBassStrengthEffectParameterId")) {
                feature.SetValue<float>(Level, "XBassStrengthEffectParameterId");
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();

            // Level is refreshed only when a speaker feature exists and the mode is surround, no
            // subwoofer is present, or the multiplexer reports headphones; a non-surround setup
            // with a subwoofer on non-headphone output keeps the previous Level.
            if (null != speakerFeature) {
                SpeakerConfig config = speakerFeature.GetSpeakerConfig();
                bool hasSubwoofer = SpeakerConfig.HasSubwoofer(config);

                //Only allow bass control when there is NO subwoofer OR BYO set to OFF
                if ((config.SpeakerMode == SpeakerMode.SurroundSound) ||
                     !hasSubwoofer || (outputModeFeature != null && IsHeadphoneMode()))
                {
                    Level = feature.GetValue<float>("XBassStrengthEffectParameterId");
                }
            }

            XOver = feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId");
        }

        public override void EffectParameterValueChangedHandler(object parameters) {
            // Checks the three values Commit writes, so a notification whose device values already
            // match these properties is dropped.
            if (!Enable.Equals(feature.IsEnabled()) ||
                !Level.Equals(feature.GetValue<float>("XBassStrengthEffectParameterId")) ||
                !XOver.Equals(feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId"))) {
                // only if any value changed, take an update
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        public override void PropertyCopy(IProfileFeature obj) {
            // Throws InvalidCastException if obj is not a Bass; the device binding is not copied.
            Bass bass = (Bass)obj;

            Enable = bass.Enable;
            Level = bass.Level;
            XOver = bass.XOver;
            SubWooferGain = bass.SubWooferGain;
        }

        private bool IsHeadphoneMode() {
            // Callers must null-check outputModeFeature first, as Retrieve does.
            return outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == (uint)MultiplexOutput.Headphone;
        }
    }
}
