namespace Talrerio.Platform.CoreAudio.Enumerations
{
    /// <summary>
    /// Speaker position bits of a channel mask (ksmedia.h SPEAKER_XXX).
    /// </summary>
    [System.Flags]
    public enum EndpointChannelMask : uint
    {
        FL = 0x00000001,
        FR = 0x00000002,
        C = 0x00000004,
        LFE = 0x00000008,
        SL = 0x00000200,
        SR = 0x00000400
    }
}
