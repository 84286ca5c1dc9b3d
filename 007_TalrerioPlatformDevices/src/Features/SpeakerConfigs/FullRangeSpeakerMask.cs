namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    /// <summary>
    /// None means no group runs full range; each other value names one speaker group.
    /// </summary>
    public enum FullRangeSpeakerMask
    {
        None  = 0,
        FrontLR = 1,
        Surround = 2,

        // Other names callers use for the same values: surround implies front L/R, and satellites
        // are speakers none of which runs full range.
        FrontLRCenterRearLR = Surround,
        LeftRight = FrontLR,
        Satellite = None,
    }
}
