namespace Talrerio.Platform.CoreAudio.Enumerations.Flags
{
    /// <summary>
    /// STGM access flags for IMMDevice.OpenPropertyStore.
    /// </summary>
    [System.Flags]
    public enum StorageAccessMode : uint
    {
        Read = 0x00000000
    }
}
