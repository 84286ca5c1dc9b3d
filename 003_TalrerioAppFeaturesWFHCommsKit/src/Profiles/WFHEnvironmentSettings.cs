/*
 * Keeps per-profile settings for the comms kit's audio features and moves them between the profile
 * and the device. BuildFeatureList binds each feature to the device and drops those the device
 * lacks. SetDevice, Commit, Retrieve and Listen then act only on that list, so they do nothing
 * until BuildFeatureList has run. Retrieve reads the device's current switch and parameter values,
 * Commit writes back only the values that differ, and Listen forwards any feature change as one
 * profile-changed event.
 */
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Features;

namespace Talrerio.App.Features.WFHCommsKit
{
    /// <summary>
    /// The comms kit's settings kept per profile: each of its features that the device has.
    /// </summary>
    public class WFHEnvironmentSettings : BaseProfileSettings
    {
        /// <summary>
        /// The trailing arguments list bool parameters and the array before them lists float ones,
        /// so noise reduction keeps one level and one auto switch.
        /// </summary>
        public WFHFeatureSettings NoiseReduction { get; set; } = new WFHFeatureSettings("NoiseReductionFeatureId", EDataFlow.eCapture,
            new[] { "NoiseReductionEffectParameterId" }, "NoiseReductionAutoEnabledEffectParameterId");
        public WFHFeatureSettings FarEndNoiseReduction { get; set; } = new WFHFeatureSettings("FarEndNoiseReductionFeatureId", EDataFlow.eRender,
            new[] { "FarEndNoiseReductionEffectParameterId" }, "FarEndNoiseReductionAutoEnabledEffectParameterId");
        /// <summary>
        /// Voice activity detection and voice focus pass no flag ids, so they keep only float
        /// values.
        /// </summary>
        public WFHFeatureSettings VoiceActivityDetection { get; set; } = new WFHFeatureSettings("VoiceActivityDetectionFeatureId", EDataFlow.eCapture,
            new[] { "VoiceActivityDetectionThresholdModeEffectParameterId", "VoiceActivityDetectionPresetVoiceEffectParameterId",
                    "VoiceActivityDetectionPresetEnvironmentEffectParameterId", "VoiceActivityDetectionMuteDelayEffectParameterId",
                    "VoiceActivityDetectionPresetMicrophoneEffectParameterId" });
        public WFHFeatureSettings VoiceFocus { get; set; } = new WFHFeatureSettings("VoiceFocusFeatureId", EDataFlow.eCapture,
            new[] { "VoiceFocusWedgeAngleParameterId" });

        /// <summary>
        /// Stays empty until BuildFeatureList fills it.
        /// </summary>
        private List<IProfileFeature> FeatureList = new List<IProfileFeature>();

        public override event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        public override void BuildFeatureList(Device device)
        {
            // The list is rebuilt from the four properties on each call, so a feature dropped for
            // an earlier device returns for the next one.
            FeatureList = new List<IProfileFeature> { NoiseReduction, FarEndNoiseReduction, VoiceActivityDetection, VoiceFocus };
            FeatureList.ForEach(f => f.SetDevice(device));
            // Removal comes after SetDevice because availability is judged against the bound
            // device.
            FeatureList.RemoveAll(f => !f.IsFeatureAvailable());
        }

        public override void SetDevice(Device device) => FeatureList.ForEach(f => f.SetDevice(device));

        public override void Commit() => FeatureList.ForEach(f => f.Commit());

        public override void Retrieve() => FeatureList.ForEach(f => f.Retrieve());

        /// <summary>
        /// Calling this with true twice subscribes OnFeatureChanged twice, so calls should
        /// alternate between true and false.
        /// </summary>
        public override void Listen(bool bListen)
        {
            foreach (var item in FeatureList)
            {
                if (bListen)
                    item.ProfileFeatureParamChangedHandler += OnFeatureChanged;
                else
                    item.ProfileFeatureParamChangedHandler -= OnFeatureChanged;
                item.Listen(bListen);
            }
        }

        private void OnFeatureChanged() => ProfileSettingsChangedHandler?.Invoke();
    }

    /// <summary>
    /// One feature as a profile keeps it: its switch and the values of its float and bool
    /// parameters. A value the profile holds none of yet is left as the device has it.
    /// </summary>
    public class WFHFeatureSettings : ProfileFeature
    {
        /// <summary>
        /// Ids of float parameters, which are read with GetValue&lt;float&gt;.
        /// </summary>
        private readonly string[] valueIds;
        private readonly string[] flagIds;

        /// <summary>
        /// Null means the profile leaves the device's switch as it is.
        /// </summary>
        public bool? Enable { get; set; }
        public Dictionary<string, float> Values { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, bool> Flags { get; set; } = new Dictionary<string, bool>();

        public WFHFeatureSettings(string featureId, EDataFlow flow, string[] valueIds, params string[] flagIds) : base(featureId, flow)
        {
            this.valueIds = valueIds;
            this.flagIds = flagIds;
        }

        public override void Commit()
        {
            // Writes only where the stored value differs from the device, so a commit with nothing
            // changed sets nothing.
            if (Enable.HasValue && Enable != feature.IsEnabled())
                feature.SetEnabled(Enable.Value);
            foreach (var value in Values.Where(v => v.Value != feature.GetValue<float>(v.Key)))
                feature.SetValue(value.Value, value.Key);
            foreach (var flag in Flags.Where(f => f.Value != feature.GetValue<bool>(f.Key)))
                feature.SetValue(flag.Value, flag.Key);
        }

        /// <summary>
        /// Only the parameters the device's feature has are kept.
        /// </summary>
        public override void Retrieve()
        {
            // The first selected endpoint is used for the support check, so Retrieve needs at
            // least one endpoint.
            var deviceFeature = feature.SelecteDeviceEndpoints[0].GetFeature(featureId);
            Enable = feature.IsEnabled();
            // Parameters the device lacks are left out of the dictionaries, so Commit never writes
            // them.
            Values = valueIds.Where(id => deviceFeature.GetEffectParameter(id) != null).ToDictionary(id => id, id => feature.GetValue<float>(id));
            Flags = flagIds.Where(id => deviceFeature.GetEffectParameter(id) != null).ToDictionary(id => id, id => feature.GetValue<bool>(id));
        }
    }
}
