/*
 * Sound core speaker-config contract: the physical speaker config as a uint channel mask with get
 * and set, extra physical configs listed as SpeakerConfig values, and the FullRangeSpeakerMask
 * read and written.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public interface ISoundCoreSpeakerConfigFeature
    {
        uint GetPhysicalSpeakerConfig();

        void SetPhysicalSpeakerConfig(uint speakerChannelMask);

        List<SpeakerConfig> GetAdditionalPhysicalSpeakerConfigs();

        FullRangeSpeakerMask GetFullRangeSpeakerMask();

        void SetFullRangeSpeakerMask(FullRangeSpeakerMask fullRangeSpeakerMask);
    }
}
