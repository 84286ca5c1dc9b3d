namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Load_default and Load_Last are aliases of 16 and 600 ohms, so they are not separate choices.
    /// </summary>
    public enum HeadphoneLoad
    {
        Load_default = Load_16_ohms,
        Load_16_ohms = 0,
        Load_32_ohms = 1,
        Load_150_ohms = 2,
        Load_330_ohms = 3,
        Load_600_ohms = 4,
        Load_Last = Load_600_ohms,

        // Other names callers use for the same values.
        O16 = Load_16_ohms,
        O32 = Load_32_ohms,
        O150 = Load_150_ohms,
        O330 = Load_330_ohms,
        O600 = Load_600_ohms,

        // Loads a device may report beyond the five listed ones; the speaker page never lists them.
        HighImpedance = 5,
        LineOut = 6,
        Custom = 7,
    }
}
