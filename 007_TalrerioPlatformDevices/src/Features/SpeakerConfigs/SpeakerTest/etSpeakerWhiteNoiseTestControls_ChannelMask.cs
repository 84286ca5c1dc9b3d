namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    /// <summary>
    /// Single-bit channel flags, so several channels can be combined into one mask.
    /// </summary>
    public enum etSpeakerWhiteNoiseTestControls_ChannelMask : uint
    {
        /// <summary>
        /// Example: front left plus front right is 0x1 | 0x2 = 0x3, and adding the subwoofer gives
        /// 0xB.
        /// </summary>
        SetWhiteNoise_ChannelMaskNone = 0x00000000,
        SetWhiteNoise_ChannelMaskFrontLeft = 0x00000001 /* please refer channelmask.h */,
        SetWhiteNoise_ChannelMaskFrontRight = 0x00000002 /* please refer channelmask.h */,
        SetWhiteNoise_ChannelMaskFrontCentre = 0x00000004 /* please refer channelmask.h */,
        SetWhiteNoise_ChannelMaskSubwoofer = 0x00000008 /* please refer channelmask.h */,
        SetWhiteNoise_ChannelMaskRearLeft = 0x00000010 /* please refer channelmask.h */,
        SetWhiteNoise_ChannelMaskRearRight = 0x00000020 /* please refer channelmask.h */,
    }
}
