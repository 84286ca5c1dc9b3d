namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Headphone output mode; zero is the default mode.
    /// </summary>
    public enum HeadphoneOutput
    {
        HPOutput_Default = 0,
        HPOutput_Lineout = 1,
    }
}
