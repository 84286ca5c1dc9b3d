namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    ///     This is for SoundBlasterX only
    /// </summary>
    public enum SVMPlusMode
    {
        /// <summary>
        /// Invalid is negative so it cannot clash with a real mode.
        /// </summary>
        Invalid = -1,
        Off = 0,
        Auto = 1,
        Night = 2
    }
}
