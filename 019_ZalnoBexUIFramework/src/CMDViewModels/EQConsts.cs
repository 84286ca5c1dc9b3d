/*
 * Shared equalizer constants. FeatureSectionIds holds section id strings. EQMode numbers EQ1 to
 * EQ3 as 0 to 2 and SXFiEQ as 3. SyncApoWithDeviceResult gives the outcome of syncing the APO with
 * the device. The delegates report a preset together with the EQ mode it belongs to.
 */
using Talrerio.Platform.Profiles;

namespace ZalnoBex.UI.Framework.CMDViewModels
{
    public static class FeatureSectionIds
    {
        public const string Direct = "Direct";
        public const string Scout = "Scout";
        public const string SBXMaster = "SBXMaster";
        public const string SXFi = "SXFi";
        public const string VoiceMorph = "VoiceMorph";
        public const string NoiseFeature = "NoiseFeature";
        public const string SvmFeature = "SvmFeature";
        public const string EchoFeature = "EchoFeature";
        public const string MicEqFeature = "MicEqFeature";
    }

    public enum EQMode
    {
        EQ1 = 0,
        EQ2,
        EQ3,
        SXFiEQ,
    }

    public enum SyncApoWithDeviceResult
    {
        Success,
        NullError,
        NotSync
    }

    public delegate void UpdateEQSlotSelectedPresetChangedDelegate(IdNamePair selectedPreset, EQMode mode);
    public delegate void UpdateEQSlotCheckedChangedDelegate(IdNamePair selectedPreset, EQMode mode);
    public delegate void UpdateItemCheckedChangedDelegate(int index);
}
