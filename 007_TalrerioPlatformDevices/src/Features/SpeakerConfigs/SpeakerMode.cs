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

        // Other names callers use for the same values.
        Speaker = SpeakerModeCatSpeaker,
        Stereo = SpeakerModeCatSpeaker,
        Headphone = SpeakerModeCatHP,
        HEADPHONE = SpeakerModeCatHP,
        Multi = SpeakerModeCatHP,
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

        // Other names callers use for the same values. Speakers; None and Default are what a
        // caller reads when no config is reported.
        STEREO = SpeakerModeExternal,
        Speaker = SpeakerModeExternal,
        Speakers = SpeakerModeExternal,
        Normal = SpeakerModeExternal,
        External = SpeakerModeExternal,
        Desktop = SpeakerModeExternal,
        LineOut = SpeakerModeExternal,
        LegacySpeaker = SpeakerModeExternal,
        Speaker_Stereo = SpeakerModeExternal,
        DEVICE_SPEAKER_MODE_SPEAKER = SpeakerModeExternal,
        DEVICE_SPEAKER_MODE_AUTO = SpeakerModeExternal,
        None = SpeakerModeExternal,
        Default = SpeakerModeExternal,
        // Built-in speakers: no subwoofer, so bass stays adjustable.
        BuiltIn = SpeakerModeIntegrated,
        Builtin = SpeakerModeIntegrated,
        Built_In_Speaker = SpeakerModeIntegrated,
        SurroundSound = SpeakerModeIntegrated,
        CONFIG_50 = SpeakerModeIntegrated,
        LineOutSilentVideo = SpeakerModeIntegrated,
        // Headphones; Off is "no speakers selected".
        Headphone = SpeakerModeHeadPhone,
        HEADPHONE = SpeakerModeHeadPhone,
        HeadPhone = SpeakerModeHeadPhone,
        Headphones = SpeakerModeHeadPhone,
        HeadphoneStereo = SpeakerModeHeadPhone,
        HeadphoneSwitchesOnly = SpeakerModeHeadPhone,
        A7_Includes_7_1_Phyiscal_Headphone = SpeakerModeHeadPhone,
        StanHP = SpeakerModeHeadPhone,
        WHP = SpeakerModeHeadPhone,
        Stereo_7_1 = SpeakerModeHeadPhone,
        Off = SpeakerModeHeadPhone,
        // Direct (unprocessed) speakers.
        DirectSpeaker = SpeakerModeDirectModeExternal,
        DirectSpeakers = SpeakerModeDirectModeExternal,
        MultiFactor = SpeakerModeDirectModeExternal,
        DEVICE_SPEAKER_MODE_DIRECT_SPEAKER = SpeakerModeDirectModeExternal,
        SpatialVirtualist = SpeakerModeDirectModeIntegrated,
        // Direct headphones, the second headphone mode beside Headphone.
        DirectHeadphone = SpeakerModeDirectModeHeadPhone,
        HeadphoneVirtualist = SpeakerModeDirectModeHeadPhone,
        HertzX2Bypassed = SpeakerModeDirectModeHeadPhone,
        HeadphonesVirtual = SpeakerModeDirectModeHeadPhone,
        A7_Includes_5_1_Phyiscal_Headphone = SpeakerModeDirectModeHeadPhone,
        HeadphoneSurround = SpeakerModeDirectModeHeadPhone,
        HeadphoneLineOut = SpeakerModeDirectModeHeadPhone,
        HeadphoneLineOutSwitchesOnly = SpeakerModeDirectModeHeadPhone,
        Virtual71Stereo = SpeakerModeDirectModeHeadPhone,
        CustomOut = SpeakerModeDirectModeHeadPhone,
        SpHp = SpeakerModeDirectModeHeadPhone,
        BLUETOOTH = SpeakerModeDirectModeHeadPhone,
        Headset = SpeakerModeDirectModeHeadPhone,
        SPDIF = SpeakerModeDirectModeHeadPhone,
        DEVICE_SPEAKER_MODE_DIRECT_HP = SpeakerModeDirectModeHeadPhone,
        // The second direct stereo mode.
        DirectSpeakerGen2 = SpeakerModeDirect192External,
        DirectStereo = SpeakerModeDirect192External,
        HeadphoneVirtual = SpeakerModeDirect192External,
        DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR = SpeakerModeDirect192External,
        // Not a mode any device reports: the start value of a profile's last mode, in neither
        // category, so the first mode read always selects a settings block.
        Stereo = SpeakerModeTotal,
        R5 = SpeakerModeTotal,
    }
}
