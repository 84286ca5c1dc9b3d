/*
 * Adds getting and setting of the active VoicingEQPresets value, passed as presetId, to the base
 * feature contract.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedVoicingEQFeature : IAggregatedFeature
    {
        VoicingEQPresets GetActiveVoicingEQPreset();

        void SetActiveVoicingEQPreset(VoicingEQPresets presetId);
    }
}
