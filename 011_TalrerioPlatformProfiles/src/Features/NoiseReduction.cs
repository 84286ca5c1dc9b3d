/*
 * Mirrors a capture device's noise-reduction feature as an on/off flag and a level. Retrieve
 * copies both from the device, Commit writes back only differing values, and the change handler
 * forwards a notification only when a device value differs from this object. SetDevice from the
 * base class must bind the feature first.
 */
using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    public class NoiseReduction : ProfileFeature
    {
        public bool Enable { get; set; }
        public float Level { get; set; }

        public NoiseReduction() : base("NoiseReductionFeatureId", EDataFlow.eCapture) {
        }

        public override void Commit() {
            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            // Exact float comparison; no write when the level already matches.
            if (Level != feature.GetValue<float>("NoiseReductionEffectParameterId")) {
                feature.SetValue<float>(Level, "NoiseReductionEffectParameterId");
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("NoiseReductionEffectParameterId");
        }

        public override void EffectParameterValueChangedHandler(object parameters) {
            // Drops notifications whose values already equal these properties.
            if (!Enable.Equals(feature.IsEnabled()) ||
                !Level.Equals(feature.GetValue<float>("NoiseReductionEffectParameterId"))) {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}
