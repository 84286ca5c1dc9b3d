namespace Talrerio.Platform.CoreAudio.Enumerations
{
    /// <summary>
    /// Stream sharing mode (audiosessiontypes.h).
    /// </summary>
    public enum AUDCLNT_SHAREMODE
    {
        AUDCLNT_SHAREMODE_SHARED,
        AUDCLNT_SHAREMODE_EXCLUSIVE
    }

    /// <summary>
    /// Stream flags passed to IAudioClient.Initialize (audiosessiontypes.h).
    /// </summary>
    [System.Flags]
    public enum AUDCLNT_STREAMFLAGS : uint
    {
        AUDCLNT_STREAMFLAGS_EVENTCALLBACK = 0x00040000,
        AUDCLNT_STREAMFLAGS_NOPERSIST = 0x00080000
    }

    /// <summary>
    /// STGM access mode for IMMDevice.OpenPropertyStore.
    /// </summary>
    public enum Access : uint
    {
        STGM_READ = 0x00000000
    }
}
