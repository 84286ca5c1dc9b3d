namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    ///     This is for SoundBlasterX only
    /// </summary>
    public enum SVMMode
    {
        /// <summary>
        /// Modes for SmartVolume.
        /// </summary>
        Normal = 0,
        Loud = 1,
        Night = 2,
    }
}
