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
    }
}
