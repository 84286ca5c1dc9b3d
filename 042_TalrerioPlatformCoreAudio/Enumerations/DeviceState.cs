namespace Talrerio.Platform.CoreAudio.Enumerations
{
    /// <summary>
    /// Endpoint state bits (mmdeviceapi.h DEVICE_STATE_XXX).
    /// </summary>
    public enum DeviceState : uint
    {
        Active = 0x00000001
    }

    /// <summary>
    /// The same state bits as plain numbers, for calls that take the state mask as a uint.
    /// </summary>
    public static class DEVICE_STATE
    {
        public const uint DEVICE_STATE_ACTIVE = 0x00000001;
        public const uint DEVICE_STATE_DISABLED = 0x00000002;
    }
}
