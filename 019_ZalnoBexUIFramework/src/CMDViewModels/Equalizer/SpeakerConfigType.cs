/*
 * Speaker is 0 and Headphone is 1, so an unset field reads as Speaker.
 */
namespace ZalnoBex.UI.Framework.CMDViewModels.Equalizer
{
    public enum SpeakerConfigType
    {
        Speaker = 0,
        Headphone,
    }
}
