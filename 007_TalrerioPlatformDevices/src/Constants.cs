/*
 * Gathers feature, parameter and attribute ids from FeatureIds, EffectParameterIds and
 * AttributeIds under the names callers use, so each constant equals its source. Because they are
 * const, their values are compiled into every referencing assembly, and changing a source id means
 * rebuilding those callers.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices
{
    /// <summary>
    /// Ids the features use, under the names they use them by.
    /// </summary>
    public static class Constants
    {
        public const string ScoutFeatureId = FeatureIds.ScoutFeatureId;
        public const string Reality3DFeatureId = FeatureIds.Reality3DFeatureId;
        public const string HeadphoneGainParameterId = EffectParameterIds.HeadphoneGainParameterId;
        /// <summary>
        /// The constant's name drops the word Attribute from its source's name, but the value is
        /// the same.
        /// </summary>
        public const string MasterOnOffLastStateId = AttributeIds.MasterOnOffLastStateAttributeId;
        public const string SvmModeId = AttributeIds.SvmModeAttributeId;
        public const string Reality3DModeAttributeId = AttributeIds.Reality3DModeAttributeId;
        public const string Reality3DScoutLastStateAttributeId = AttributeIds.Reality3DScoutLastStateAttributeId;
        public const string ScoutMasterOnOffLastStateAttributeId = AttributeIds.ScoutMasterOnOffLastStateAttributeId;
        public const string ScoutEqLastStateAttributeId = AttributeIds.ScoutEqLastStateAttributeId;
        public const string ScoutReverbLastStateAttributeId = AttributeIds.ScoutReverbLastStateAttributeId;
        public const string ScoutReality3DLastStateAttributeId = AttributeIds.ScoutReality3DLastStateAttributeId;
        public const string HpSpeakerEqPresetFileAttributeId = AttributeIds.HpSpeakerEqPresetFileAttributeId;

        public static class DeviceState
        {
            /// <summary>
            /// The enum's Active value as a uint, for comparing with raw device state numbers.
            /// </summary>
            public const uint Active = (uint)CoreAudio.Enumerations.DeviceState.Active;
        }
    }
}
