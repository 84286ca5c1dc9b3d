/*
 * Encoder status codes: None is 0, and the others number 1 to 10 in order, ending with Others.
 */
namespace ZalnoBex.UI.Framework.CMDViewModels.Cinematic
{
    public enum EncoderErrorCode
    {
        None = 0,
        SPDIFOutDisabled,
        WUHDisabled,
        SPDIFOutInUse,
        AudioServiceStopped,
        SpeakerNotDefault,
        SPDIFOutNotDefault,
        MicAccesDenied,
        AudioEnhancementDisabled,
        ExclusiveModeDisabled,
        Others
    }
}
