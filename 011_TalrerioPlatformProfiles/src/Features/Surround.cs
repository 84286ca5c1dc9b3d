/*
 * Mirrors a render device's surround feature as an on/off flag, a level and, for one device name
 * only, a mode read and written through AggregatedCMSSFeature. Retrieve reads device values,
 * Commit writes only those that differ, and the change handler forwards notifications when enable
 * or level differ. SetDevice must bind the feature first.
 */
using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    public class Surround : ProfileFeature
    {
        public bool Enable { get; set; }
        public float Level { get; set; }
        public CMSSMode Mode { get; set; }

        public Surround() : base("CMSSSurroundFeatureId", EDataFlow.eRender) {
        }

        public override void Commit() {
            Logger.Debug("Profile.Surround Get" + feature.IsEnabled().ToString() + " " +
                                              feature.GetValue<float>("CmssSurroundEffectParameterId").ToString());
            Logger.Debug("Profile.Surround Set" + Enable.ToString() + " " + Level.ToString());
            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            if (Level != feature.GetValue<float>("CmssSurroundEffectParameterId")) {
                feature.SetValue<float>(Level, "CmssSurroundEffectParameterId");
            }

            // Only a case-sensitive match on this device name touches Mode; the feature is cast to
            // its surround-specific type for each call.
            if (device.DeviceName == "Katana") {
                if (Mode != (feature as AggregatedCMSSFeature).GetCMSSMode()) {
                    (feature as AggregatedCMSSFeature).SetCMSSMode(Mode);
                }
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("CmssSurroundEffectParameterId");

            if (device.DeviceName == "Katana") {
                Mode = (feature as AggregatedCMSSFeature).GetCMSSMode();
            }
        }

        public override void EffectParameterValueChangedHandler(object parameters) {
            // Mode is not compared, so a mode-only change raises no notification.
            if (!Enable.Equals(feature.IsEnabled()) ||
                !Level.Equals(feature.GetValue<float>("CmssSurroundEffectParameterId"))) {
                // only if any value changed, take an update
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        public override void PropertyCopy(IProfileFeature obj) {
            // Throws InvalidCastException if obj is not a Surround.
            Surround surround = (Surround)obj;

            Enable = surround.Enable;
            Level = surround.Level;
            Mode = surround.Mode;
        }
    }
}
