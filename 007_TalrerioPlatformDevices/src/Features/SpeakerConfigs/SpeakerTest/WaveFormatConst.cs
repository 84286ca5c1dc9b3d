/*
 * Named channel-mask bits, one bit per speaker position, combined with a bitwise OR to describe a
 * layout.
 */
namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    /// <summary>
    /// Speaker position bits of a channel mask (ksmedia.h).
    /// </summary>
    public static class WaveFormatConst
    {
        /// <summary>
        /// Example: front left, front right and low frequency combine to 0x1 | 0x2 | 0x8 = 0xB.
        /// </summary>
        public const uint SPEAKER_FRONT_LEFT = 0x1;
        public const uint SPEAKER_FRONT_RIGHT = 0x2;
        public const uint SPEAKER_FRONT_CENTER = 0x4;
        public const uint SPEAKER_LOW_FREQUENCY = 0x8;
        public const uint SPEAKER_BACK_LEFT = 0x10;
        public const uint SPEAKER_BACK_RIGHT = 0x20;
        public const uint SPEAKER_BACK_CENTER = 0x100;
        public const uint SPEAKER_SIDE_LEFT = 0x200;
        public const uint SPEAKER_SIDE_RIGHT = 0x400;
    }
}
