/*
 * Holds the string keys that name device attributes, one public const string per attribute,
 * loosely grouped by the feature they belong to. Because they are const, the C# compiler copies
 * each value into every assembly that uses it, so changing a value means rebuilding those callers,
 * while renaming a constant only touches source. No two constants here share a value, and a key is
 * matched by its string, never by the constant's name.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Define all attribute ids in this static class to facilitate code verification.
    /// </summary>
    public static class AttributeIds
    {
        /// <summary>
        /// The value drops the word Attribute that the name carries, so the stored key is
        /// MasterOnOffLastStateId; build keys from the constant, not from its name.
        /// </summary>
        public const string MasterOnOffLastStateAttributeId = "MasterOnOffLastStateId";

        /// <summary>
        /// Same pattern as the one above: the value is SvmModeId, without the Attribute part of the
        /// name.
        /// </summary>
        public const string SvmModeAttributeId = "SvmModeId";

        public const string StereoSurroundFixedEnableAttributeId = "StereoSurroundFixedEnableAttributeId";

        public const string SurroundTypeAttributeId = "SurroundTypeAttributeId";

        public const string Reality3DModeAttributeId = "Reality3DModeAttributeId";

        public const string Reality3DScoutLastStateAttributeId = "Reality3DScoutLastStateAttributeId";

        public const string ScoutMasterOnOffLastStateAttributeId = "ScoutMasterOnOffLastStateAttributeId";

        public const string ScoutEqLastStateAttributeId = "ScoutEqLastStateAttributeId";

        public const string ScoutReverbLastStateAttributeId = "ScoutReverbLastStateAttributeId";

        public const string ScoutReality3DLastStateAttributeId = "ScoutReality3DLastStateAttributeId";

        public const string ChannelMaskAttributeId = "ChannelMaskAttributeId";

        /// <summary>
        /// The name abbreviates to Hp but the value spells out Headphone, so searching stored keys
        /// for Hp will not find this one.
        /// </summary>
        public const string SpeakerConfigHpOverrideAttributeId = "SpeakerConfigHeadphoneOverrideAttributeId";

        public const string SpeakerModeAttributeId = "SpeakerModeAttributeId";

        public const string FullRangeSpeakerAttributeId = "FullRangeSpeakerAttributeId";

        public const string DeviceFormatAttributeId = "DeviceFormatAttributeId";

        public const string RealtekHpAttributeId = "RealtekHpAttributeId";

        public const string RealtekInternalSpeakerAttributeId = "RealtekInternalSpeakerAttributeId";

        public const string SpeakerConfigAttributeId = "SpeakerConfigAttributeId";
        /// <summary>
        /// Both name and value read Enumrate, while EnumerateMultiplexInputAttributeId below uses
        /// Enumerate, so a text search for one spelling misses the other.
        /// </summary>
        public const string EnumrateSpeakerConfigsAttributeId = "EnumrateSpeakerConfigsAttributeId";
        public const string PhysicalSpeakerConfigAttributeId = "PhysicalSpeakerConfigAttributeId";

        public const string HpSpeakerEqPresetFileAttributeId = "HpSpeakerEqPresetFileAttributeId";

        public const string BassMgmtXBassEnableAttributeId = "BassMgmtXBassEnableAttributeId";

        public const string SpeakerEqPresetFileAttributeId = "SpeakerEqPresetFileAttributeId";

        public const string IntegratedSpeakerEqPresetFileAttributeId = "IntegratedSpeakerEqPresetFileAttributeId";

        /// <summary>
        /// The eight PitchShift keys differ only in their middle word, and the three formant
        /// frequencies are numbered 1 to 3 in both name and value.
        /// </summary>
        public const string PitchShiftFormantFreq1AttributeId = "PitchShiftFormantFreq1AttributeId";
        public const string PitchShiftFormantFreq2AttributeId = "PitchShiftFormantFreq2AttributeId";
        public const string PitchShiftFormantFreq3AttributeId = "PitchShiftFormantFreq3AttributeId";
        public const string PitchShiftPitchFactorAttributeId = "PitchShiftPitchFactorAttributeId";
        public const string PitchShiftFormantFactorAttributeId = "PitchShiftFormantFactorAttributeId";
        public const string PitchShiftPitchVariabilityAttributeId = "PitchShiftPitchVariabilityAttributeId";
        public const string PitchShiftQuiverDepthAttributeId = "PitchShiftQuiverDepthAttributeId";
        public const string PitchShiftContourDepthAttributeId = "PitchShiftContourDepthAttributeId";

        public const string HeadphoneLoadAttributeId = "HeadphoneLoadAttributeId";

        public const string HeadphoneLoadRetainAttributeId = "HeadphoneLoadRetainAttributeId";

        public const string HeadphoneOutputAttributeId = "HeadphoneOutputAttributeId";

        /// <summary>
        /// This shares its stem with DACFilterFeatureId and DACFilterEnumerableParameterId among
        /// the settings ids, but all three strings differ, so each is a separate key.
        /// </summary>
        public const string DACFilterAttributeId = "DACFilterAttributeId";

        public const string UAC2AttributeId = "UAC2AttributeId";

        public const string EnumerateMultiplexInputAttributeId = "EnumerateMultiplexInputAttributeId";

        public const string MultiplexInputAttributeId = "MultiplexInputAttributeId";

        public const string CMSSModeAttributeId = "CMSSModeAttributeId";

        public const string SvmPlusModeAttributeId = "SvmPlusModeAttributeId";

        public const string DialogAdvantageModeAttributeId = "DialogAdvantageModeAttributeId";

        public const string VoicingEqAttributeId = "VoicingEqAttributeId";

        /// <summary>
        /// Enable, Mode and Gain are three separate keys; nothing in this class ties them together
        /// except the shared prefix.
        /// </summary>
        public const string DTSInteractiveEnableAttributeId = "DTSInteractiveEnableAttributeId";

        public const string DTSInteractiveModeAttributeId = "DTSInteractiveModeAttributeId";

        public const string DTSInteractiveGainAttributeId = "DTSInteractiveGainAttributeId";
    }
}
