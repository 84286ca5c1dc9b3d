/*
 * Device property feature that reads and selects the active voicing EQ preset.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IVoicingEQFeature : IDevicePropertySupported
    {
        VoicingEQPresets GetActiveVoicingEQPresetId();

        void SetActiveVoicingEQPresetId(
                VoicingEQPresets presetId);
    }
}
