/*
 * Pushes a uint speaker channel mask to the APO device output.
 */
namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public interface IApoCDCSpeakerConfigFeature
    {
        void SyncAPODeviceOutput(uint speakerChannelMask);
    }
}
