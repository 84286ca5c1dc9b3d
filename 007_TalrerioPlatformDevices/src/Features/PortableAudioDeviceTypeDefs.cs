namespace Talrerio.Platform.Devices.Features
{
    #region BEGIN enums

    /// <summary>
    /// Values start at 1. TOTAL is one past the last real type, so it acts as a count or bound and
    /// is not a selectable type.
    /// </summary>
    public enum CADISPI_SURROUND_TYPE
    {
        CADISPI_SURROUND_TYPE_CMSS3D = 1,
        CADISPI_SURROUND_TYPE_SIMPLESURROUND = 2,
        CADISPI_SURROUND_TYPE_TOTAL = 3
    }

    /// <summary>
    /// -1 means no filter. DACFilter_Last shares the value 10 with BrickWall, so it is an inclusive
    /// upper bound for range checks, and converting 10 back to a name may return either member.
    /// </summary>
    public enum DACFilter : int
    {
        DACFilter_None = -1,
        DACFilter_FastRolloff = 0,
        DACFilter_SlowRolloff = 1,
        DACFilter_MinimumPhase = 2,
        DACFilter_FastRolloffMinimumPhase = 3,
        DACFilter_SlowRolloffMinimumPhase = 4,
        DACFilter_NonOverSampling = 5,
        DACFilter_FastRolloffLinearPhase = 6,
        DACFilter_SlowRolloffLinearPhase = 7,
        DACFilter_ApodizingFastRolloff = 8,
        DACFilter_HybridFastRolloff = 9,
        DACFilter_BrickWall = 10,
        DACFilter_Last = 10
    }

    /// <summary>
    /// -1 marks an unread or unsupported value. The valid range is 0 to 2.
    /// </summary>
    public enum CMSSMode : int
    {
        Invalid = -1,
        Normal = 0,
        Wide = 1,
        UltraWide = 2,

        // Other names callers use for the same values: Dsp is the default processing mode, Off
        // a mode in which no surround is applied.
        Dsp = Normal,
        Off = Invalid
    }

    /// <summary>
    /// -1 marks an unread or unsupported value. The valid range is 0 to 3.
    /// </summary>
    public enum DialogAdvantageMode : int
    {
        Invalid = -1,
        Off = 0,
        Normal = 1,
        Balanced = 2,
        DialogFocus = 3,

        // Another name callers use for the same value.
        Unknown = Invalid
    }

    /// <summary>
    /// Aliases share values: Minimum and Full are both 1, and Night and Maximum are both 3. A
    /// switch on this enum cannot list both names of an alias, and ToString may return either name.
    /// </summary>
    public enum FentetiaDigitalMode : int
    {
        Minimum = 1,
        Night = 3,
        Normal = 2,
        Maximum = 3,
        Full = 1,

        // Other names callers use: the RF-mod, line-out and headphone dynamic ranges are the
        // Normal, Full and Night modes.
        eFentetiaDigitalModeRfMod = Normal,
        eFentetiaDigitalModeLineOut = Full,
        eFentetiaDigitalModeHeadphone = Night
    }

    /// <summary>
    /// Implicit values: Off is 0 and On is 1.
    /// </summary>
    public enum FentetiaIndicator : int
    {
        Off,
        On
    }

    #endregion
}
