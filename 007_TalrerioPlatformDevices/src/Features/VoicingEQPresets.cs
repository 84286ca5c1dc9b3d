namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    ///     This is for SoundBlasterX only (for now)
    /// </summary>
    public enum VoicingEQPresets
    {
        /// <summary>
        /// Undefined is 0xff, far from the valid presets 0 to 3.
        /// </summary>
        Voicing_Neutral = 0x00,
        Voicing_Warm = 0x01,
        Voicing_Energetic = 0x02,
        Voicing_SuperWide = 0x03,
        Voicing_Undefined = 0xff,
    }
}
