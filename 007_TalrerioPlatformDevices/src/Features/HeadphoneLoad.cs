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
    }
}
