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
        Night = 2,
        // The third firmware plus mode, beside the wideband (Auto) and narrowband (Night) ones.
        SoundClarity = 3,

        // Other names callers use for the same values.
        None = Off,
        Wide = Auto,
        SuperWideband = Auto,
        Narrow = Night,
        Narrowband = Night
    }
}
