/*
 * Lists the supported speaker configs, their channel masks as uints, and the supported speaker
 * modes.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public interface ISpeakerConfigService
    {
        List<SpeakerConfig> GetSupportedConfigs();

        List<uint> GetSupportedMsChannelMasks();

        List<SpeakerMode> GetSupportedSpeakerModes();
    }
}
