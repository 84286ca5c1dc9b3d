namespace Talrerio.App.UI.Framework.Enums
{
    /// <summary>
    /// What the microphone voice-activity indicator shows.
    /// </summary>
    public enum EVADMicMode
    {
        Off,
        On,
        Mute,
        NotSupport,
        Silence,
        Speaking,
        VoiceDetected
    }
}
