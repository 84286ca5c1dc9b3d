/*
 * Keeps the active VoicingEQPresets value in step with the device, but only when the device
 * feature is an AggreatedVoicingEQFeature, as found in SetDevice. Otherwise Commit and Retrieve do
 * nothing and PresetId keeps its last value. The change handler is inherited as it stands, with no
 * comparison filter.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using log4net;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Profiles.Features
{
    public class VoicingEQ : ProfileFeature
    {
        // Models
        public VoicingEQPresets PresetId { get; set; }

        AggreatedVoicingEQFeature aggregatedVoicingEQFeature = null;

        // CTOR
        public VoicingEQ() : base("VoicingEqFeatureId", EDataFlow.ERender)
        {
        }

        public override void SetDevice(Device device)
        {
            base.SetDevice(device);
            aggregatedVoicingEQFeature = feature as AggreatedVoicingEQFeature;
        }

        // Commit
        public override void Commit()
        {
            // The preset is written only when it differs from the active one.
            if (aggregatedVoicingEQFeature != null &&
                PresetId != aggregatedVoicingEQFeature.GetActiveVoicingEQPreset())
            {
                aggregatedVoicingEQFeature.SetActiveVoicingEQPreset(PresetId);
            }
        }

        // Retrieve
        public override void Retrieve()
        {
            if (aggregatedVoicingEQFeature != null)
            {
                PresetId = aggregatedVoicingEQFeature.GetActiveVoicingEQPreset();
            }
        }
    }
}
