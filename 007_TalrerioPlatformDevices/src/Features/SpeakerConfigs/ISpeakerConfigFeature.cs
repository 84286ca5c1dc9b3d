/*
 * Speaker-config feature with current and supported configs and supported modes. Its setter's
 * isSetCDC flag defaults to true when omitted.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public interface ISpeakerConfigFeature : IDevicePropertySupported, IRestoreable, IDevicePropertyNotifiable
    {
        SpeakerConfig GetSpeakerConfig();

        List<SpeakerConfig> GetSupportedSpeakerConfigs();

        void SetSpeakerConfig(SpeakerConfig config, bool isSetCDC = true);

        List<SpeakerMode> GetSupportedSpeakerModes();
    }
}
