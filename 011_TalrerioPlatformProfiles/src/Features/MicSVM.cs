/*
 * Mirrors a capture device's smart-volume feature as an on/off flag and a level. Retrieve reads
 * both from the device, Commit writes back only values that differ, and the change handler
 * forwards a notification only when the device no longer matches. The device must be bound through
 * the inherited SetDevice first.
 */
using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    public class MicSVM : ProfileFeature
    {
        public bool Enable { get; set; }
        public float Level { get; set; }

        public MicSVM() : base("MicSVMFeatureId", EDataFlow.eCapture) {
        }

        public override void Commit() {
            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            // Exact float comparison; an equal level causes no write.
            if (Level != feature.GetValue<float>("MicSmartVolumeEffectParameterId")) {
                feature.SetValue<float>(Level, "MicSmartVolumeEffectParameterId");
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("MicSmartVolumeEffectParameterId");
        }

        public override void EffectParameterValueChangedHandler(object parameters) {
            // Same two values Commit writes; matching notifications are dropped.
            if (!Enable.Equals(feature.IsEnabled()) ||
                !Level.Equals(feature.GetValue<float>("MicSmartVolumeEffectParameterId"))) {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}
