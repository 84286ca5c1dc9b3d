namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    ///     This is for SoundBlasterX only (for now)
    /// </summary>
    public enum SoundCoreMultiplexOutput
    {
        /// <summary>
        /// Values are single bits; Minimum and Maximum alias the first and last outputs for range
        /// checks.
        /// </summary>
        Minimum = 1,
        Lineout = Minimum,
        PowerAmplifierOut = 2,
        Headphone = 4,
        Maximum = Headphone,
    }
}
