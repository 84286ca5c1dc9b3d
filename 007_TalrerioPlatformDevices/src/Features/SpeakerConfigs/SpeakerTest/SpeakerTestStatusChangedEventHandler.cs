/*
 * Callback receiving a speaker test status and the affected speaker channel number.
 */
namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    public delegate void SpeakerTestStatusChangedEventHandler(SpeakerTestStatusID AID, uint nSpeakerChannel);
}
