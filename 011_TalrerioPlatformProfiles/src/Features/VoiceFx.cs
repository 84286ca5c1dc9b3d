/*
 * Mirrors a capture device's voice-effect feature as an on/off flag and eight indexed values.
 * SetDevice rebuilds the eight settings with indexes 0 to 7, Retrieve fills their values from the
 * device, and Commit writes back each one that differs. The change handler forwards a notification
 * when enable or any value differs. SetDevice with a non-null device must precede Retrieve, Commit
 * and events, or Settings[i] is out of range.
 */
using System.Collections.Generic;

using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    public class VoiceFx : ProfileFeature
    {
        /// <summary>
        /// Fixed count; parameter indexes 0 to 7 are used.
        /// </summary>
        public const int NUM_SETTINGS = 8;
        public List<VoiceFXSetting> Settings;
        public bool Enable { get; set; }

        public VoiceFx() : base("VoiceFxFeatureId", EDataFlow.eCapture) {
            // Sets only capacity; the list stays empty until SetDevice fills it.
            Settings = new List<VoiceFXSetting>(NUM_SETTINGS);
        }

        public override void SetDevice(Device device) {
            base.SetDevice(device);

            if (null != device) {
                // Rebuilding replaces earlier values, so Retrieve is needed after a device change.
                Settings.Clear();

                for (int i = 0; i < NUM_SETTINGS; ++i) {
                    VoiceFXSetting setting = new VoiceFXSetting();
                    setting.Index = i;
                    Settings.Add(setting);
                }
            }
        }

        public override void Commit() {
            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            for (int i = 0; i < NUM_SETTINGS; ++i) {
                // Exact float comparison per index; only differing entries are written.
                if (Settings[i].Value != feature.GetValue<float>("VoiceFxEffectParameterId", i)) {
                    feature.SetValue<float>(Settings[i].Value, "VoiceFxEffectParameterId", i);
                }
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();

            for (int i = 0; i < NUM_SETTINGS; ++i) {
                Settings[i].Value = feature.GetValue<float>("VoiceFxEffectParameterId", i);
            }
        }

        public override void EffectParameterValueChangedHandler(object parameters) {
            bool settingValueChanged = false;

            for (int i = 0; i < NUM_SETTINGS; ++i) {
                if (!Settings[i].Value.Equals(feature.GetValue<float>("VoiceFxEffectParameterId", i))) {
                    // take the first change
                    settingValueChanged = true;
                    // Stops at the first differing index; one difference is enough to forward.
                    break;
                }
            }

            if (!Enable.Equals(feature.IsEnabled()) || settingValueChanged) {
                // only if any value changed, take an update
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}
