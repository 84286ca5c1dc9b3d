/*
 * Static lookup tables and string constants for the audio pages: they map speaker configurations,
 * raw channel masks, headphone loads and headphone outputs to short suffix strings, and list the
 * speaker type names. Each dictionary is built once, when the class is first used, through a
 * collection initializer that calls Add for every entry. A repeated key would therefore throw, and
 * the class would fail to initialize. Lookups keyed by a newly constructed SpeakerConfig use the
 * dictionary's default equality comparer, so they find an entry only if SpeakerConfig compares by
 * value.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using System.Collections.Generic;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    public static class AudioConstants
    {
        /// <summary>
        /// Speaker type identifiers; these same five strings, in this order, make up the
        /// speakerTypes array below.
        /// </summary>
        public const string SpeakerTypeBuiltin = "Builtin";
        public const string SpeakerTypeDesktop = "Desktop";
        public const string SpeakerTypeBookshelf = "Bookshelf";
        public const string SpeakerTypeTower = "Tower";
        public const string SpeakerTypeCustom = "Custom";
        /// <summary>
        /// Prefix strings with no separator at the end, so any suffix appended to them is joined
        /// directly, e.g. "SpeakerConfigImage" + "51" gives "SpeakerConfigImage51".
        /// </summary>
        public const string SpeakerConfigBgColorResourcePrefix = "SpeakerConfigBgColor";
        public const string SpeakerConfigImageResourcePrefix = "SpeakerConfigImage";
        public const string SpeakerTypeBgColorResourcePrefix = "SpeakerTypeBgColor";
        public const string SpeakerTypeImageResourcePrefix = "SpeakerTypeImage";
        public const string HeadphoneEqBgColorResourcePrefix = "HeadphoneEqBgColor";
        public const string HeadphoneEqImageResourcePrefix = "HeadphoneEqImage";
        public const string SpeakerConfigNamePrefix = "resSpeakerConfig";
        public const string SpeakerTypeNamePrefix = "resSpeakerType";
        public const string HeadphoneEqNamePrefix = "resHeadphoneEq";
        public const string HeadphoneLoadNamePrefix = "resHeadphoneLoad";
        public const string HeadphoneOutputNamePrefix = "resHeadphoneOutput";

        /// <summary>
        /// Five entries whose index order is Builtin (0), Desktop (1), Bookshelf (2), Tower (3),
        /// Custom (4).
        /// </summary>
        public static readonly string[] speakerTypes = { SpeakerTypeBuiltin, SpeakerTypeDesktop, SpeakerTypeBookshelf, SpeakerTypeTower, SpeakerTypeCustom };

        /// <summary>
        /// Different keys can share a suffix: both 5.1 masks map to "51", and DirectSpeakers stereo
        /// and HeadphoneVirtual stereo both map to "DirectStereo". Headphone is listed only with
        /// the disabled mask here, so reading Headphone plus stereo through the indexer throws
        /// KeyNotFoundException; TryGetValue avoids that.
        /// </summary>
        public static readonly Dictionary<SpeakerConfig, string> speakerConfigToResourceDict = new Dictionary<SpeakerConfig, string>()
        {
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_DISABLED),  "Headphone" },
            { new SpeakerConfig(SpeakerMode.DirectHeadphone, ChannelMask.KSAUDIO_SPEAKER_DISABLED), "DirectHeadphone" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_STEREO), "Stereo" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_QUAD), "40" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_5POINT1), "51" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_5POINT1_SIDE), "51" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_7POINT1_SIDE), "71" },
            { new SpeakerConfig(SpeakerMode.DirectSpeakers, ChannelMask.KSAUDIO_SPEAKER_STEREO), "DirectStereo" },
            { new SpeakerConfig(SpeakerMode.HeadphoneVirtual, ChannelMask.KSAUDIO_SPEAKER_STEREO), "DirectStereo" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_2POINT1), "21" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_4POINT1), "41" },
        };

        /// <summary>
        /// Covers more keys than the resource table, including Headphone with several masks and
        /// DirectSpeakers 5.1. The name formats differ from the resource suffixes: "5.1" versus
        /// "51", and the side variant is kept apart as "5.1S". Headphone quad and Speakers quad
        /// both yield "4".
        /// </summary>
        public static readonly Dictionary<SpeakerConfig, string> speakerConfigToNameDict = new Dictionary<SpeakerConfig, string>()
        {
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_DISABLED),  "Headphone" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_STEREO), "HeadphoneStereo" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_5POINT1), "Headphone5.1" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_5POINT1_SIDE), "Headphone5.1S" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_7POINT1_SIDE), "Headphone7.1" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_2POINT1), "21" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_QUAD), "4" },
            { new SpeakerConfig(SpeakerMode.Headphone, ChannelMask.KSAUDIO_SPEAKER_4POINT1), "41" },
            { new SpeakerConfig(SpeakerMode.DirectHeadphone, ChannelMask.KSAUDIO_SPEAKER_DISABLED), "DirectHeadphone" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_STEREO), "Stereo" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_QUAD), "4" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_5POINT1), "5.1" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_5POINT1_SIDE), "5.1S" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_7POINT1_SIDE), "7.1" },
            { new SpeakerConfig(SpeakerMode.DirectSpeakers, ChannelMask.KSAUDIO_SPEAKER_STEREO), "DirectStereo" },
            { new SpeakerConfig(SpeakerMode.DirectSpeakers, ChannelMask.KSAUDIO_SPEAKER_5POINT1), "Direct5.1" },
            { new SpeakerConfig(SpeakerMode.HeadphoneVirtual, ChannelMask.KSAUDIO_SPEAKER_STEREO), "DirectStereo" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_2POINT1), "21" },
            { new SpeakerConfig(SpeakerMode.Speakers, ChannelMask.KSAUDIO_SPEAKER_4POINT1), "41" },
        };

        /// <summary>
        /// Keyed by the raw mask alone, so the speaker mode is ignored. Only five masks are
        /// present; 2.1 and 4.1 are absent, and looking them up through the indexer throws.
        /// </summary>
        public static readonly Dictionary<uint, string> channelMaskToResourceDict = new Dictionary<uint, string>()
        {
            { ChannelMask.KSAUDIO_SPEAKER_STEREO, "Stereo" },
            { ChannelMask.KSAUDIO_SPEAKER_QUAD, "40" },
            { ChannelMask.KSAUDIO_SPEAKER_5POINT1, "51" },
            { ChannelMask.KSAUDIO_SPEAKER_5POINT1_SIDE, "51" },
            { ChannelMask.KSAUDIO_SPEAKER_7POINT1_SIDE, "71" },
        };

        /// <summary>
        /// Unlike speakerConfigToNameDict, both 5.1 masks give the same name "5.1" here, so the
        /// side layout cannot be told apart.
        /// </summary>
        public static readonly Dictionary<uint, string> channelMaskToNameDict = new Dictionary<uint, string>()
        {
            { ChannelMask.KSAUDIO_SPEAKER_STEREO, "Stereo" },
            { ChannelMask.KSAUDIO_SPEAKER_QUAD, "4" },
            { ChannelMask.KSAUDIO_SPEAKER_5POINT1, "5.1" },
            { ChannelMask.KSAUDIO_SPEAKER_5POINT1_SIDE, "5.1" },
            { ChannelMask.KSAUDIO_SPEAKER_7POINT1_SIDE, "7.1" },
        };

        /// <summary>
        /// Five load values, each mapped to a lowercase suffix.
        /// </summary>
        public static readonly Dictionary<HeadphoneLoad, string> headphoneLoadToResDict = new Dictionary<HeadphoneLoad, string>
        {
            { HeadphoneLoad.O16, "o16" },
            { HeadphoneLoad.O32, "o32" },
            { HeadphoneLoad.O150, "o150" },
            { HeadphoneLoad.O330, "o330" },
            { HeadphoneLoad.O600, "o600" }
        };

        /// <summary>
        /// Only two output values are mapped.
        /// </summary>
        public static readonly Dictionary<HeadphoneOutput, string> headphoneOutputToResDict = new Dictionary<HeadphoneOutput, string>
        {
            { HeadphoneOutput.Default, "HPODef" },
            { HeadphoneOutput.Lineout, "HPOLineout" }
        };
    }
}
