/*
 * Defines a fixed catalogue of property keys, each built by pairing a Guid with a small integer
 * index in a PROPERTYKEY. Every key is a public static readonly field, so callers reference a name
 * rather than rebuilding the Guid and index by hand. Some Guids back exactly one key at index 0.
 * Others are shared by a family of related keys that differ only by index, such as eight channels,
 * ten equalizer bands or a long block of reverb settings. The class holds no other state and has
 * no methods, so there is no call order to respect beyond the static initialization order inside
 * the class itself.
 */
using Talrerio.Platform.CoreAudio.Externals;
using System;

namespace Talrerio.Platform.Devices.Features.PropKeys
{
    /// <summary>
    /// Static class with no members other than fields, so it is never instantiated. Its fields are
    /// initialized in textual order the first time any of them is touched. Each PROPERTYKEY
    /// initializer reads a Guid field declared above it. If a key were moved above the Guid it
    /// uses, the language would let it compile but the key would be built from a default, all-zero
    /// Guid. Any new Guid field must therefore be declared before the keys that use it.
    /// </summary>
    public static class CTTHXCommonPropKeys
    {
        /// <summary>
        /// Most settings follow this two-line pattern: a dedicated Guid, then one key using that
        /// Guid at index 0. Because the Guid alone tells such keys apart, the index is always 0 for
        /// them, and two different names never share a Guid at the same index.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_Enable_Guid = new Guid(0x0519A199, 0x4BC2, 0x4379, 0x8E, 0xD8, 0x3D, 0x4B, 0x26, 0xBD, 0xD5, 0xDB);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_Enable_Guid, 0);
        /// <summary>
        /// The small-speaker flags give each channel its own Guid with index 0. The calibrator
        /// groups further down instead share one Guid and vary the index per channel. Adding a
        /// channel here means adding a new Guid and key pair, not another index.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerLeft_Guid = new Guid(0x4F917F05, 0x4D1F, 0x40C5, 0x84, 0xFF, 0xDB, 0xAC, 0xEF, 0x80, 0x06, 0x08);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerLeft_Guid, 0);
        /// <summary>
        /// Follows the same one-Guid-per-channel pattern as the left channel above. Mixing up the
        /// Guid fields between the paired Guid and key lines would silently swap two channels,
        /// because every key is built only from the Guid field it names.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerRight_Guid = new Guid(0x7D7D82E6, 0x6FB8, 0x4FBD, 0x82, 0xA5, 0xF4, 0x89, 0xFD, 0xB1, 0xC3, 0x98);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerRight_Guid, 0);
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerCenter_Guid = new Guid(0xC327ED25, 0xF67A, 0x4F75, 0x84, 0x1C, 0x49, 0x74, 0x47, 0xA2, 0x62, 0xE8);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerCenter = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerCenter_Guid, 0);
        /// <summary>
        /// The LFE small-speaker key has its own Guid. It is independent of the LFE entries in the
        /// calibrator groups, which are index 3 under shared Guids.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerLFE_Guid = new Guid(0x4386093F, 0x0EF5, 0x47A8, 0x93, 0x1D, 0xF0, 0xBA, 0x86, 0xC1, 0xC8, 0xC8);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerLFE = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerLFE_Guid, 0);
        /// <summary>
        /// The rear and surround channels continue the per-channel Guid pattern, each with index 0.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerLRear_Guid = new Guid(0x15A830F4, 0x95E2, 0x412E, 0xA1, 0xCC, 0x21, 0x1B, 0x43, 0xD7, 0x83, 0xCE);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerLRear = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerLRear_Guid, 0);
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerRRear_Guid = new Guid(0x71D9454B, 0x680B, 0x4796, 0xBD, 0x36, 0x66, 0xC2, 0x9B, 0xBB, 0xB7, 0x5D);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerRRear = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerRRear_Guid, 0);
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerLSurr_Guid = new Guid(0xF8EB3B13, 0xD364, 0x485D, 0x8E, 0xA9, 0xAC, 0xD4, 0x8F, 0x77, 0x91, 0x5B);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerLSurr = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerLSurr_Guid, 0);
        public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerRSurr_Guid = new Guid(0xC3B3AC21, 0xE4DB, 0x401C, 0xBD, 0x72, 0xD0, 0xA2, 0xAA, 0x45, 0x19, 0xCC);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerRSurr = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SmallSpeakerRSurr_Guid, 0);
        /// <summary>
        /// Subwoofer boost and the strength below are separate bass-management keys with their own
        /// Guids. They are not indexed members of the enable key's Guid, so changing the enable
        /// Guid does not affect them.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_SubwooferBoost_Guid = new Guid(0x3414179D, 0x69EE, 0x4A36, 0x80, 0x9C, 0xCD, 0x30, 0x14, 0x8F, 0x77, 0x18);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_SubwooferBoost = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SubwooferBoost_Guid, 0);
        /// <summary>
        /// This XBass strength key is distinct from CTPKEY_Reality3D_XBass_Strength, which lives
        /// under the Reality3D Guid at index 20. The two names address different keys.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_XBassStrength_Guid = new Guid(0xDD527E35, 0x21A5, 0x4CA6, 0xAB, 0x90, 0x8A, 0xD4, 0x64, 0xFB, 0x55, 0xE3);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_XBassStrength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_XBassStrength_Guid, 0);
        /// <summary>
        /// This preset-file key uses its own Guid at index 0. It is a different key from the three
        /// per-output preset-file keys declared next, even though the names end the same way, so
        /// the two cannot be swapped for each other.
        /// </summary>
        public static readonly Guid CTPKEY_SpeakerEQ_PresetFile_Guid = new Guid(0xFF8128D6, 0x0F9F, 0x4179, 0x9D, 0xD2, 0x47, 0xF2, 0x58, 0x91, 0xA7, 0x0B);
        public static readonly PROPERTYKEY CTPKEY_SpeakerEQ_PresetFile = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_SpeakerEQ_PresetFile_Guid, 0);
        /// <summary>
        /// In this class the generically named CTPKEY_Guid backs only the three per-output
        /// preset-file keys that follow. The name does not mark it as a base for other groups.
        /// </summary>
        public static readonly Guid CTPKEY_Guid = new Guid(0xF7E70860, 0x8EB1, 0x4C6A, 0xB2, 0xE1, 0x10, 0x33, 0xB4, 0x09, 0xFF, 0x5D);
        /// <summary>
        /// Indices 0, 1 and 2 select external speaker, internal speaker and headphone, in that
        /// order. The crossover-frequency group below uses the same 0, 1, 2 order for the same
        /// three outputs, so a given index means the same output in both groups.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_ExtSpkr_SpeakerEQ_PresetFile = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_IntSpkr_SpeakerEQ_PresetFile = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_HP_SpeakerEQ_PresetFile = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Guid, 2);
        /// <summary>
        /// Speaker mode is a single key with its own Guid at index 0.
        /// </summary>
        public static readonly Guid CTPKEY_Speaker_Mode_Guid = new Guid(0x59FBB5C6, 0x4C98, 0x4741, 0xAD, 0xC0, 0x40, 0xAB, 0xB4, 0x74, 0xA9, 0x63);
        public static readonly PROPERTYKEY CTPKEY_Speaker_Mode = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Speaker_Mode_Guid, 0);
        /// <summary>
        /// One Guid covers crossover frequency for three outputs: index 0 external, 1 internal, 2
        /// headphone. For example, CTPKEY_Crossover_Freq_For_Headphone is this Guid with index 2.
        /// </summary>
        public static readonly Guid CTPKEY_Crossover_Freq_For_Guid = new Guid(0x3F23DBC5, 0x12D1, 0x4D62, 0x89, 0xED, 0xBC, 0x45, 0x83, 0x37, 0xE0, 0xFC);
        public static readonly PROPERTYKEY CTPKEY_Crossover_Freq_For_External_Spkr = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Crossover_Freq_For_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Crossover_Freq_For_Internal_Spkr = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Crossover_Freq_For_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_Crossover_Freq_For_Headphone = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Crossover_Freq_For_Guid, 2);
        /// <summary>
        /// The bass-management frequency key has a Guid of its own, separate from the crossover
        /// Guid above. It is not a fourth index in the crossover group.
        /// </summary>
        public static readonly Guid CTPKEY_BassMgmt_Frequency_Guid = new Guid(0x2888FF47, 0xEEB4, 0x4EE9, 0x82, 0xC8, 0x2D, 0xE8, 0x69, 0x71, 0x9D, 0x16);
        public static readonly PROPERTYKEY CTPKEY_BassMgmt_Frequency = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_BassMgmt_Frequency_Guid, 0);
        /// <summary>
        /// The calibrator section starts with single-key settings, each on its own Guid at index 0.
        /// The per-channel groups from the Level Guid onward follow after them.
        /// </summary>
        public static readonly Guid CTPKEY_Calibrator_Enable_Guid = new Guid(0x21B6B5D1, 0x65E0, 0x4BC7, 0xBE, 0x30, 0x49, 0x4C, 0xBB, 0x7D, 0xE3, 0x32);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Enable_Guid, 0);
        /// <summary>
        /// The center EQ, master volume, master mute and headroom keys each stand alone on their
        /// own Guid at index 0.
        /// </summary>
        public static readonly Guid CTPKEY_Calibrator_CenterEQ_Guid = new Guid(0xC6450CEA, 0xA83D, 0x461C, 0x8D, 0x23, 0xD1, 0xE2, 0x7D, 0x94, 0x05, 0xD0);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_CenterEQ = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_CenterEQ_Guid, 0);
        public static readonly Guid CTPKEY_Calibrator_MasterVolume_Guid = new Guid(0xFD43BF0A, 0xB248, 0x49D7, 0xAE, 0x7F, 0x4C, 0xB8, 0x10, 0x7B, 0x0F, 0x4E);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_MasterVolume = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_MasterVolume_Guid, 0);
        public static readonly Guid CTPKEY_Calibrator_MasterMute_Guid = new Guid(0x3397D160, 0x057C, 0x485A, 0xA9, 0xC0, 0x41, 0x8A, 0xD6, 0xE2, 0x09, 0xA9);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_MasterMute = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_MasterMute_Guid, 0);
        public static readonly Guid CTPKEY_Calibrator_Headroom_Guid = new Guid(0x7220943D, 0xA13A, 0x4828, 0x80, 0xF7, 0x8E, 0x42, 0x47, 0xF8, 0xB2, 0x6E);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Headroom = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Headroom_Guid, 0);
        /// <summary>
        /// Indices 0 to 7 follow a fixed channel order: front left, front right, center, LFE, rear
        /// left, rear right, surround left, surround right. The Invert and Delay groups below
        /// repeat exactly this order, so one channel index picks the same speaker in all three
        /// groups.
        /// </summary>
        public static readonly Guid CTPKEY_Calibrator_Level_Guid = new Guid(0x9066B02C, 0x3BA5, 0x4379, 0xB4, 0x7D, 0x86, 0xE5, 0xF4, 0x6C, 0xB5, 0x9C);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_FrontLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_FrontRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_Center = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 2);
        /// <summary>
        /// LFE is index 3 here. CTPKEY_Calibrator_Invert_LFE and CTPKEY_Calibrator_Delay_LFE use
        /// the same index 3 under their own Guids.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_LFE = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_RearLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_RearRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_SurroundLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Level_SurroundRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_Guid, 7);
        /// <summary>
        /// The polarity-invert keys reuse the 0 to 7 channel order of the Level group under a
        /// different Guid. For example, surround right is index 7 in both groups.
        /// </summary>
        public static readonly Guid CTPKEY_Calibrator_Invert_Guid = new Guid(0xAB8E88F9, 0xF3F4, 0x4C99, 0xB4, 0x16, 0x02, 0xAF, 0xE2, 0x92, 0x9B, 0x3A);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_FrontLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_FrontRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_Center = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_LFE = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_RearLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_RearRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_SurroundLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Invert_SurroundRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Invert_Guid, 7);
        /// <summary>
        /// The delay keys complete the three per-channel calibrator groups with the same 0 to 7
        /// order. Code that loops over a channel index can build the Level, Invert and Delay keys
        /// with one shared index.
        /// </summary>
        public static readonly Guid CTPKEY_Calibrator_Delay_Guid = new Guid(0x458522E9, 0x5269, 0x4416, 0xBD, 0x8E, 0xB1, 0x94, 0x8E, 0xD5, 0x5E, 0xD7);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_FrontLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_FrontRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_Center = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_LFE = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_RearLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_RearRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_SurroundLeft = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 6);
        /// <summary>
        /// Index 7 is the last channel in each of the three calibrator groups, so each group holds
        /// eight keys.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Calibrator_Delay_SurroundRight = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_Guid, 7);
        /// <summary>
        /// CMSS3D enable and immersion each have their own Guid. They are separate from
        /// CTPKEY_Reality3D_CMSS3D_Enable and CTPKEY_Reality3D_CMSS3D_Strength, which are indices
        /// 10 and 11 under the Reality3D Guid.
        /// </summary>
        public static readonly Guid CTPKEY_CMSS3D_Enable_Guid = new Guid(0x5B4777A4, 0x8AD4, 0x4D34, 0x89, 0x3A, 0xDF, 0x34, 0xDA, 0x0E, 0x56, 0xCA);
        public static readonly PROPERTYKEY CTPKEY_CMSS3D_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_CMSS3D_Enable_Guid, 0);
        public static readonly Guid CTPKEY_CMSS3D_Immersion_Guid = new Guid(0xA5A78EA4, 0xC156, 0x4DB7, 0x85, 0xAA, 0x81, 0xCF, 0xF1, 0xC3, 0xF1, 0x92);
        public static readonly PROPERTYKEY CTPKEY_CMSS3D_Immersion = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_CMSS3D_Immersion_Guid, 0);
        /// <summary>
        /// The SVM and DA enable and strength keys each take their own Guid at index 0, so there
        /// are four unrelated Guids. The Scout and Reality3D sections define their own SVM and DA
        /// keys under their shared Guids.
        /// </summary>
        public static readonly Guid CTPKEY_SVM_Enable_Guid = new Guid(0x9AD782D7, 0xF46E, 0x465C, 0x8D, 0xF5, 0x3C, 0xDA, 0x75, 0x42, 0x49, 0x87);
        public static readonly PROPERTYKEY CTPKEY_SVM_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_SVM_Enable_Guid, 0);
        public static readonly Guid CTPKEY_DA_Enable_Guid = new Guid(0xEA3137F9, 0xBE10, 0x4EAA, 0x8F, 0xCE, 0xA3, 0x69, 0x88, 0xBC, 0xA7, 0xDD);
        public static readonly PROPERTYKEY CTPKEY_DA_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_DA_Enable_Guid, 0);
        public static readonly Guid CTPKEY_SVM_Strength_Guid = new Guid(0x80B0C7BB, 0x0989, 0x434E, 0xAF, 0x5B, 0xFB, 0x90, 0x20, 0xF4, 0x71, 0xB3);
        public static readonly PROPERTYKEY CTPKEY_SVM_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_SVM_Strength_Guid, 0);
        public static readonly Guid CTPKEY_DA_Strength_Guid = new Guid(0xA79717E9, 0x81CF, 0x4272, 0xAD, 0xC6, 0xD1, 0x2B, 0x69, 0xB3, 0x89, 0xA0);
        public static readonly PROPERTYKEY CTPKEY_DA_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_DA_Strength_Guid, 0);
        /// <summary>
        /// The graphic equalizer has single keys for enable and preamp gain, plus three ten-band
        /// groups for gain, center frequency and bandwidth.
        /// </summary>
        public static readonly Guid CTPKEY_GraphicEQ_Enable_Guid = new Guid(0x9A9D0CB2, 0x4DC9, 0x494C, 0x82, 0x10, 0x98, 0x48, 0xAE, 0x1A, 0xA6, 0x29);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Enable_Guid, 0);
        public static readonly Guid CTPKEY_GraphicEQ_PreampGain_Guid = new Guid(0xDDCF8D90, 0xDE27, 0x4DE4, 0xAF, 0x57, 0x08, 0x8B, 0x8A, 0xD7, 0x8F, 0xDF);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_PreampGain = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_PreampGain_Guid, 0);
        /// <summary>
        /// Band gains use indices 0 to 9 on one shared Guid, with the band number equal to the
        /// index.
        /// </summary>
        public static readonly Guid CTPKEY_GraphicEQ_Gain_Guid = new Guid(0x2B88C76D, 0xD07C, 0x4E97, 0x89, 0x22, 0x1B, 0xAC, 0x9F, 0x6D, 0x59, 0x35);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Gain9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain_Guid, 9);
        /// <summary>
        /// Center frequencies reuse the band numbering of the gains. For example, band 4 is
        /// described by Gain4, CenterFreq4 and Bandwidth4, all at index 4 under three different
        /// Guids.
        /// </summary>
        public static readonly Guid CTPKEY_GraphicEQ_CenterFreq_Guid = new Guid(0xD24674DF, 0x40D7, 0x4442, 0x8E, 0x9E, 0x09, 0x65, 0x94, 0x51, 0x4C, 0xAC);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_CenterFreq9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_CenterFreq_Guid, 9);
        /// <summary>
        /// Bandwidths close out the ten-band triple. Every band from 0 to 9 has exactly one gain,
        /// one center-frequency key and one bandwidth key in this section.
        /// </summary>
        public static readonly Guid CTPKEY_GraphicEQ_Bandwidth_Guid = new Guid(0x02939409, 0x6AE1, 0x42DD, 0x86, 0x2B, 0x20, 0x9D, 0xEB, 0x05, 0x3F, 0xF4);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_GraphicEQ_Bandwidth9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Bandwidth_Guid, 9);
        /// <summary>
        /// The parametric equalizer mirrors the graphic equalizer's layout: enable, preamp gain and
        /// ten-band gain, center-frequency and bandwidth groups. Every one of these uses different
        /// Guids, so a graphic key and a parametric key with the same band number are different
        /// keys.
        /// </summary>
        public static readonly Guid CTPKEY_ParametricEQ_Enable_Guid = new Guid(0x9CF37CB9, 0x3A99, 0x48E1, 0x8C, 0xD9, 0x43, 0xFC, 0x06, 0xA8, 0x17, 0xC9);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Enable_Guid, 0);
        public static readonly Guid CTPKEY_ParametricEQ_PreampGain_Guid = new Guid(0xABD48477, 0x01EE, 0x4515, 0xBE, 0x95, 0xF2, 0x82, 0x25, 0xA8, 0x43, 0x5C);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_PreampGain = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_PreampGain_Guid, 0);
        /// <summary>
        /// Parametric band gains run over indices 0 to 9, matching the band number in the name.
        /// </summary>
        public static readonly Guid CTPKEY_ParametricEQ_Gain_Guid = new Guid(0xD2296EF7, 0x82A8, 0x48D0, 0x8A, 0x45, 0xEC, 0x93, 0xD5, 0xD4, 0x60, 0x62);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Gain9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Gain_Guid, 9);
        /// <summary>
        /// Parametric center frequencies share band numbering with the parametric gains and
        /// bandwidths. For example, band 9 is index 9 in each of the three groups.
        /// </summary>
        public static readonly Guid CTPKEY_ParametricEQ_CenterFreq_Guid = new Guid(0x2C0E5A73, 0x072E, 0x456E, 0x98, 0x30, 0x68, 0x29, 0xC8, 0xCC, 0xC7, 0xF0);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_CenterFreq9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_CenterFreq_Guid, 9);
        /// <summary>
        /// Parametric bandwidths are the last ten-band group in this class.
        /// </summary>
        public static readonly Guid CTPKEY_ParametricEQ_Bandwidth_Guid = new Guid(0x04622400, 0xD1B7, 0x4869, 0x85, 0x68, 0xA9, 0x3F, 0x53, 0xED, 0x3E, 0x3D);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_ParametricEQ_Bandwidth9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_ParametricEQ_Bandwidth_Guid, 9);
        /// <summary>
        /// Matrix encode enable is a single key with its own Guid at index 0.
        /// </summary>
        public static readonly Guid CTPKEY_MatrixEncode_Enable_Guid = new Guid(0x7371A109, 0x4E2F, 0x454E, 0x90, 0x50, 0x98, 0x08, 0x3E, 0x74, 0x1B, 0x33);
        public static readonly PROPERTYKEY CTPKEY_MatrixEncode_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MatrixEncode_Enable_Guid, 0);
        /// <summary>
        /// The speaker EQ enable and bypass-gain keys each have their own Guid. They are separate
        /// from the preset-file keys declared earlier.
        /// </summary>
        public static readonly Guid CTPKEY_SpeakerEQ_Enable_Guid = new Guid(0x42F4281E, 0x8326, 0x4006, 0xB8, 0xFF, 0x15, 0xF0, 0x2E, 0x96, 0x90, 0x77);
        public static readonly PROPERTYKEY CTPKEY_SpeakerEQ_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_SpeakerEQ_Enable_Guid, 0);
        public static readonly Guid CTPKEY_SpeakerEQ_BypassGain_Guid = new Guid(0xD3FAFEC9, 0x7A0F, 0x4344, 0x92, 0x30, 0x78, 0xDA, 0x1E, 0x27, 0x56, 0x6B);
        public static readonly PROPERTYKEY CTPKEY_SpeakerEQ_BypassGain = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_SpeakerEQ_BypassGain_Guid, 0);
        /// <summary>
        /// The crystalizer enable, level and pre-attenuation keys each use their own Guid at index
        /// 0. The Reality3D section defines separate crystalizer enable and level keys at indices
        /// 17 and 18.
        /// </summary>
        public static readonly Guid CTPKEY_Crystalizer_Enable_Guid = new Guid(0x3CD83C04, 0x868F, 0x4F08, 0x8D, 0x75, 0xB4, 0x62, 0x5F, 0xFE, 0x3B, 0x31);
        public static readonly PROPERTYKEY CTPKEY_Crystalizer_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Crystalizer_Enable_Guid, 0);
        public static readonly Guid CTPKEY_Crystalizer_Level_Guid = new Guid(0x0F03F0BB, 0x72C7, 0x4EC1, 0x84, 0x22, 0x7B, 0x8D, 0x74, 0x10, 0x69, 0x4A);
        public static readonly PROPERTYKEY CTPKEY_Crystalizer_Level = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Crystalizer_Level_Guid, 0);
        public static readonly Guid CTPKEY_Crystalizer_PreAttenuation_Guid = new Guid(0x3C663165, 0x48FC, 0x41D8, 0x81, 0x20, 0x81, 0xCB, 0x0B, 0x12, 0xB2, 0x30);
        public static readonly PROPERTYKEY CTPKEY_Crystalizer_PreAttenuation = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Crystalizer_PreAttenuation_Guid, 0);
        /// <summary>
        /// Limiter enable is a single key with its own Guid.
        /// </summary>
        public static readonly Guid CTPKEY_Limiter_Enable_Guid = new Guid(0xCF2AD3D5, 0x14E2, 0x4AE2, 0x99, 0x99, 0x20, 0xB4, 0x9D, 0xC8, 0xF0, 0x77);
        public static readonly PROPERTYKEY CTPKEY_Limiter_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Limiter_Enable_Guid, 0);
        /// <summary>
        /// The MicSVM enable and strength keys have Guids of their own. They are separate from the
        /// SVM keys above, so setting one pair does not address the other.
        /// </summary>
        public static readonly Guid CTPKEY_MicSVM_Enable_Guid = new Guid(0x400D2EF9, 0xCEC3, 0x4C2F, 0xAB, 0x54, 0x4F, 0x9B, 0x47, 0xF7, 0xD6, 0x15);
        public static readonly PROPERTYKEY CTPKEY_MicSVM_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicSVM_Enable_Guid, 0);
        public static readonly Guid CTPKEY_MicSVM_Strength_Guid = new Guid(0x22821D29, 0xDF1D, 0x4907, 0xA7, 0x21, 0x4B, 0x39, 0x37, 0x54, 0x2E, 0x87);
        public static readonly PROPERTYKEY CTPKEY_MicSVM_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicSVM_Strength_Guid, 0);
        /// <summary>
        /// Each AEC setting below gets its own Guid at index 0, so there are nine single-key Guids
        /// in this run. None of them shares a Guid with another AEC key.
        /// </summary>
        public static readonly Guid CTPKEY_AEC_Enable_Guid = new Guid(0x35F00393, 0x1ADF, 0x43CE, 0x84, 0xCB, 0x7A, 0x92, 0x6A, 0xC0, 0x12, 0xB6);
        public static readonly PROPERTYKEY CTPKEY_AEC_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_Enable_Guid, 0);
        public static readonly Guid CTPKEY_AEC_AcousticRefDelayMs_Guid = new Guid(0xC3DFF463, 0xC723, 0x43EF, 0xAF, 0x15, 0xA1, 0x79, 0xBC, 0xD2, 0x6C, 0x68);
        public static readonly PROPERTYKEY CTPKEY_AEC_AcousticRefDelayMs = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_AcousticRefDelayMs_Guid, 0);
        public static readonly Guid CTPKEY_AEC_SysRefDelayMs_Guid = new Guid(0x389ADD8A, 0x4D5A, 0x4956, 0x94, 0xB8, 0x72, 0xA6, 0x49, 0x69, 0xEA, 0x87);
        public static readonly PROPERTYKEY CTPKEY_AEC_SysRefDelayMs = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_SysRefDelayMs_Guid, 0);
        public static readonly Guid CTPKEY_AEC_AdaptStep_Guid = new Guid(0xC5E9808C, 0x450B, 0x4D7D, 0x95, 0xBE, 0xF9, 0x4F, 0x21, 0xFE, 0x99, 0xD7);
        public static readonly PROPERTYKEY CTPKEY_AEC_AdaptStep = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_AdaptStep_Guid, 0);
        /// <summary>
        /// The non-linear enable and strength keys are two separate Guids, not indices 0 and 1 of
        /// one Guid.
        /// </summary>
        public static readonly Guid CTPKEY_AEC_NonLinSubEnable_Guid = new Guid(0xA76E4E13, 0x8DF0, 0x4F52, 0x95, 0xF3, 0xC4, 0x1E, 0x07, 0xA5, 0x38, 0x75);
        public static readonly PROPERTYKEY CTPKEY_AEC_NonLinSubEnable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_NonLinSubEnable_Guid, 0);
        public static readonly Guid CTPKEY_AEC_NonLinSubStrength_Guid = new Guid(0xE88CE533, 0x4051, 0x498F, 0xBA, 0xAD, 0x5E, 0xCA, 0x85, 0xE7, 0xF4, 0x9B);
        public static readonly PROPERTYKEY CTPKEY_AEC_NonLinSubStrength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_NonLinSubStrength_Guid, 0);
        /// <summary>
        /// Noise-reduce enable and strength follow the same split: one Guid each, both at index 0.
        /// </summary>
        public static readonly Guid CTPKEY_AEC_NoiseReduceEnable_Guid = new Guid(0xA2639F16, 0xBF52, 0x4098, 0xB0, 0x1D, 0x95, 0x77, 0xA5, 0xC6, 0x52, 0x04);
        public static readonly PROPERTYKEY CTPKEY_AEC_NoiseReduceEnable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_NoiseReduceEnable_Guid, 0);
        public static readonly Guid CTPKEY_AEC_NoiseReduceStrength_Guid = new Guid(0x4AB280CE, 0x6E99, 0x4FFE, 0x92, 0x14, 0x3C, 0x42, 0xFC, 0x32, 0xFD, 0x42);
        public static readonly PROPERTYKEY CTPKEY_AEC_NoiseReduceStrength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_NoiseReduceStrength_Guid, 0);
        /// <summary>
        /// The auto reference-delay enable key is separate from the two explicit reference-delay
        /// keys above, each of which has its own Guid.
        /// </summary>
        public static readonly Guid CTPKEY_AEC_AutoRefDelayEnable_Guid = new Guid(0xAC602B7C, 0xF9DE, 0x4D2E, 0x94, 0xFB, 0x3B, 0x66, 0xF2, 0xCC, 0x40, 0x64);
        public static readonly PROPERTYKEY CTPKEY_AEC_AutoRefDelayEnable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_AutoRefDelayEnable_Guid, 0);
        public static readonly Guid CTPKEY_AEC_MaxAttendB_Guid = new Guid(0x9AAA4E2B, 0x2ED1, 0x4509, 0xA1, 0xCD, 0x4D, 0x56, 0x48, 0x18, 0x59, 0x8D);
        public static readonly PROPERTYKEY CTPKEY_AEC_MaxAttendB = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_AEC_MaxAttendB_Guid, 0);
        /// <summary>
        /// This Guid carries two keys: enable at index 0 and mic distance at index 11. No key in
        /// this class uses indices 1 to 10 on it, and the other MicBeamPlus settings below have
        /// Guids of their own.
        /// </summary>
        public static readonly Guid CTPKEY_MicBeamPlus_Guid = new Guid(0x40D0D021, 0x20BD, 0x4D15, 0xA9, 0x3C, 0x1D, 0xBE, 0x89, 0x22, 0xC6, 0x42);
        public static readonly PROPERTYKEY CTPKEY_MicBeamPlus_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicBeamPlus_Guid, 0);
        /// <summary>
        /// Mic distance sits at index 11, not 1. Following the usual consecutive numbering would
        /// produce a different key from this one.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_MicBeamPlus_MicDistance = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicBeamPlus_Guid, 11);
        /// <summary>
        /// Wedge angle, source angle and gain each use a separate Guid at index 0, even though they
        /// share the MicBeamPlus prefix with the two keys above.
        /// </summary>
        public static readonly Guid CTPKEY_MicBeamPlus_WedgeAngle_Guid = new Guid(0x72E09675, 0x2AF9, 0x485C, 0x89, 0xF1, 0x89, 0x8E, 0x53, 0x2B, 0xF0, 0x6E);
        public static readonly PROPERTYKEY CTPKEY_MicBeamPlus_WedgeAngle = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicBeamPlus_WedgeAngle_Guid, 0);
        public static readonly Guid CTPKEY_MicBeamPlus_SourceAngle_Guid = new Guid(0xA0D4F6A1, 0x9775, 0x48A2, 0x8D, 0x4D, 0xC0, 0x44, 0x14, 0x36, 0xBF, 0x60);
        public static readonly PROPERTYKEY CTPKEY_MicBeamPlus_SourceAngle = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicBeamPlus_SourceAngle_Guid, 0);
        public static readonly Guid CTPKEY_MicBeamPlus_Gain_Guid = new Guid(0x8D6DDB63, 0x253D, 0x424E, 0xBE, 0x3B, 0x73, 0x91, 0x72, 0x2C, 0x42, 0x27);
        public static readonly PROPERTYKEY CTPKEY_MicBeamPlus_Gain = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicBeamPlus_Gain_Guid, 0);
        /// <summary>
        /// The MicBeam preset-file key has its own Guid and is unrelated to the speaker EQ
        /// preset-file keys.
        /// </summary>
        public static readonly Guid CTPKEY_MicBeam_PresetFile_Guid = new Guid(0x8B0D04FF, 0x38AF, 0x48B8, 0x8E, 0xD0, 0x93, 0xD4, 0x24, 0xAB, 0x53, 0xDF);
        public static readonly PROPERTYKEY CTPKEY_MicBeam_PresetFile = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_MicBeam_PresetFile_Guid, 0);
        /// <summary>
        /// One Guid backs two keys: fixed stereo-surround enable at index 0 and focus at index 1.
        /// </summary>
        public static readonly Guid CTPKEY_StereoSurround_Guid = new Guid(0xFB28B0C2, 0x9FED, 0x4CAD, 0x94, 0xBE, 0x23, 0xF0, 0x71, 0x28, 0xE6, 0xF4);
        public static readonly PROPERTYKEY CTPKEY_StereoSurroundFixed_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_StereoSurround_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_StereoSurround_Focus_PcntP = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_StereoSurround_Guid, 1);
        /// <summary>
        /// The Scout Guid groups a whole feature set by index. Indices 0 to 5 hold enable, SVM and
        /// GEQ single settings, 10 to 19 hold the ten GEQ band gains, and 20 holds reverb enable.
        /// Indices 6 to 9 are not assigned in this class.
        /// </summary>
        public static readonly Guid CTPKEY_Scout_Guid = new Guid(0x156AC5B7, 0x384A, 0x4B15, 0xA3, 0xA4, 0x79, 0x35, 0x05, 0x63, 0xFC, 0x88);
        public static readonly PROPERTYKEY CTPKEY_Scout_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Scout_SVM_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_Scout_SVM_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_Scout_SVM_Mode = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_PreampGain = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 5);
        /// <summary>
        /// Band n gain is index 10 + n. For example, CTPKEY_Scout_GEQ_Gain7 is index 17.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 10);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 11);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 12);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 13);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 14);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 15);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 16);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 17);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 18);
        public static readonly PROPERTYKEY CTPKEY_Scout_GEQ_Gain9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 19);
        /// <summary>
        /// Reverb enable takes index 20, directly after Gain9 at 19. More than ten bands could not
        /// be added in this block without moving reverb.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Scout_Reverb_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Scout_Guid, 20);
        /// <summary>
        /// The Reality3D Guid groups many keys by index range. Index 0 is enable and index 1 is
        /// mode. Indices 10 to 22 hold sub-effect switches and levels, 30 to 39 hold the GEQ band
        /// gains, and 50 to 75 hold environment and reverb parameters.
        /// </summary>
        public static readonly Guid CTPKEY_Reality3D_Guid = new Guid(0x3BFE7018, 0xEDC0, 0x4DBE, 0xBD, 0x4B, 0x95, 0xEF, 0x91, 0x3B, 0x55, 0x48);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Mode = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 1);
        /// <summary>
        /// The sub-effect keys run consecutively from 10 (CMSS3D enable) to 22 (GEQ preamp gain),
        /// pairing each enable with its strength, level or mode. They are distinct from the
        /// standalone keys of similar name declared earlier.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_CMSS3D_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 10);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_CMSS3D_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 11);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_SVM_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 12);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_SVM_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 13);
        /// <summary>
        /// SVM mode sits at index 14, between SVM strength at 13 and DA enable at 15. Scout's own
        /// SVM mode key is index 3 under the Scout Guid.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_SVM_Mode = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 14);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_DA_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 15);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_DA_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 16);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Crystalizer_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 17);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Crystalizer_Level = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 18);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_XBass_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 19);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_XBass_Strength = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 20);
        /// <summary>
        /// GEQ enable and preamp gain take indices 21 and 22. The band gains that follow start at
        /// 30, not 23.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 21);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_PreampGain = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 22);
        /// <summary>
        /// Band n gain is index 30 + n. For example, CTPKEY_Reality3D_GEQ_Gain5 is index 35 and
        /// Gain9 is 39.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain0 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 30);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain1 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 31);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain2 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 32);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain3 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 33);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain4 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 34);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain5 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 35);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain6 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 36);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain7 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 37);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain8 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 38);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_GEQ_Gain9 = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 39);
        /// <summary>
        /// The environment block uses consecutive indices from 50 to 75 with no gaps. Each
        /// parameter name maps to exactly one index; for example, Room is 55 and DecayTime is 58.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Environment_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 50);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Environment_Level = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 51);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Environment = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 52);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Environmentsize = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 53);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_EnvironmentDiffusion = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 54);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Room = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 55);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_RoomHF = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 56);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_RoomLF = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 57);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_DecayTime = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 58);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_DecayHFRatio = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 59);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_DecayLFRatio = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 60);
        /// <summary>
        /// Reflections, reverb and echo settings continue the run at 61 to 68, each with its own
        /// index under the same Reality3D Guid.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Reflections = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 61);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_ReflectionsDelay = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 62);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_ReflectionsPan = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 63);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Reverb = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 64);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_ReverbDelay = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 65);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_ReverbPan = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 66);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_EchoTime = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 67);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_EchoDepth = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 68);
        /// <summary>
        /// Modulation, air absorption, reference and rolloff settings fill indices 69 to 74.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_ModulationTime = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 69);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_ModulationDepth = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 70);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_AirAbsorptionHF = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 71);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_HFReference = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 72);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_LFReference = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 73);
        public static readonly PROPERTYKEY CTPKEY_Reality3D_RoomRolloffFactor = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 74);
        /// <summary>
        /// Flags at index 75 is the highest index used under the Reality3D Guid.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Reality3D_Flags = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Reality3D_Guid, 75);
        /// <summary>
        /// Surround type is a single key with its own Guid at index 0.
        /// </summary>
        public static readonly Guid CTPKEY_SurroundType_Guid = new Guid(0x66E56F76, 0xFDAA, 0x4851, 0x9F, 0x90, 0x11, 0x3E, 0x6F, 0xEA, 0x3A, 0x6F);
        public static readonly PROPERTYKEY CTPKEY_SurroundType = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_SurroundType_Guid, 0);
        /// <summary>
        /// One Guid backs two direct-mode switches: index 0 for the APO device and index 1 for the
        /// SXFi variant. Swapping the indices would swap which switch each name addresses.
        /// </summary>
        public static readonly Guid CTPKEY_Device_DirectMode_Guid = new Guid(0xF3EAF467, 0x52BD, 0x4853, 0xBA, 0xA0, 0x82, 0xD2, 0x3A, 0x87, 0x59, 0xF5);
        public static readonly PROPERTYKEY CTPKEY_APODevice_DirectMode_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Device_DirectMode_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_APODevice_SXFi_DirectMode_Enable = new PROPERTYKEY(CTTHXCommonPropKeys.CTPKEY_Device_DirectMode_Guid, 1);
    }
}
