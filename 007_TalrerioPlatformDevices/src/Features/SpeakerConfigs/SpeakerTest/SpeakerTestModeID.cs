/*
 * Three speaker test kinds: general (0), calibration (1) and polarity (2).
 */
namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    public enum SpeakerTestModeID
    {
        SpeakerGeneralTest = 0,
        SpeakerCalibrationTest = 1,
        SpeakerPolarityTest = 2
    }
}
