namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    /// <summary>
    /// Windows speaker channel masks (KSAUDIO_SPEAKER_* of ksmedia.h) that name the speaker
    /// layouts.
    /// </summary>
    public static class ChannelMask
    {
        public const uint KSAUDIO_SPEAKER_DISABLED = 0x0;
        public const uint KSAUDIO_SPEAKER_STEREO = 0x3;
        public const uint KSAUDIO_SPEAKER_2POINT1 = 0xB;
        public const uint KSAUDIO_SPEAKER_QUAD = 0x33;
        public const uint KSAUDIO_SPEAKER_4POINT1 = 0x3B;
        public const uint KSAUDIO_SPEAKER_5POINT1 = 0x3F;
        public const uint KSAUDIO_SPEAKER_5POINT1_SIDE = 0x60F;
        public const uint KSAUDIO_SPEAKER_7POINT1_SIDE = 0x63F;
    }
}
