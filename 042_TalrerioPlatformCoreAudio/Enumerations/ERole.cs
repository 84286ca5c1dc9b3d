namespace Talrerio.Platform.CoreAudio.Enumerations
{
    /// <summary>
    /// Role of a default audio endpoint (mmdeviceapi.h ERole).
    /// </summary>
    public enum ERole
    {
        eConsole,
        eMultimedia,
        eCommunications,

        // Other names callers use for the same values.
        ERole_Console = eConsole,
        eMutiMedia = eMultimedia,
        ERole_Communications = eCommunications
    }
}
