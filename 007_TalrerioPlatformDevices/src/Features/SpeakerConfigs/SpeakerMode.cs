namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    /// <summary>
    /// SpeakerModeCatTotal is the number of categories, not a category itself.
    /// </summary>
    public enum SpeakerModeCat
    {
        SpeakerModeCatSpeaker = 0,
        SpeakerModeCatHP      = 1,
        SpeakerModeCatTotal   = 2,
    }

    /// <summary>
    /// Values are sequential from zero, so they can be used as array indexes.
    /// </summary>
    public enum SpeakerMode : ulong
    {
        SpeakerModeExternal = 0,
        SpeakerModeIntegrated = 1,
        SpeakerModeHeadPhone = 2,
        SpeakerModeDirectModeExternal = 3,
        SpeakerModeDirectModeIntegrated = 4,
        SpeakerModeDirectModeHeadPhone = 5,
        SpeakerModeDirect192External = 6,
        /// <summary>
        /// Count of modes, not a selectable mode; use it as a bound when iterating.
        /// </summary>
        SpeakerModeTotal = 7,
        // Max speaker mode supported
    }
}
