/*
 * Speaker configuration contract that does not derive from IAggregatedFeature: lists supported
 * configs and speaker modes, gets and sets the current config, and offers Restore and a change
 * event.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedSpeakerConfigFeature
    {
        List<SpeakerConfig> GetSupportedSpeakerConfigs();

        SpeakerConfig GetSpeakerConfig();

        void SetSpeakerConfig(SpeakerConfig config);

        List<SpeakerMode> GetSupportedSpeakerModes();

        void Restore();

        event SpeakerConfigChangedDelegate SpeakerConfigChangedHandler;
    }
}
