namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Headphone output mode; zero is the default mode.
    /// </summary>
    public enum HeadphoneOutput
    {
        HPOutput_Default = 0,
        HPOutput_Lineout = 1,

        // Other names callers use for the same values.
        Default = HPOutput_Default,
        Lineout = HPOutput_Lineout,
    }
}
