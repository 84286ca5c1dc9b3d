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

        // Other names callers use for the same values.
        Wide = Normal,
        DEFAULT = Normal,
        NA = Normal,
        SVM_NORMAL = Normal,
        LOUD = Loud,
        SVM_ON = Loud,
        Narrow = Night,
        NIGHT = Night,
        SVM_OFF = Night,
    }
}
