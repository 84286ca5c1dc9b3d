namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
   /// <summary>
   /// Status values a speaker test reports through SpeakerTestStatusChangedEventHandler.
   /// </summary>
   public enum SpeakerTestStatusID
    {
        SpeakerTestEnable = 0,
        SpeakerTestDisable = 1,
        SpeakerTestReady = 2,
        SpeakerTestStarted = 3,
        SpeakerTestEnded = 4,

        // Other names callers use for the same values.
        SPEAKERTEST_STATUS_BEGIN = SpeakerTestStarted,
        SPEAKERTEST_STATUS_END = SpeakerTestEnded
    }
}
