namespace ZalnoBex.MB.ViewModels.Calibration
{
    /// <summary>
    /// Talrerio speaker channel indexes 0 to 7 (the order of ChannelUtils and of the calibration
    /// channel names).
    /// </summary>
    public enum SpeakerPosition
    {
        FL = 0,
        FR = 1,
        FC = 2,
        SW = 3,
        BL = 4,
        BR = 5,
        SL = 6,
        SR = 7,
    }
}
