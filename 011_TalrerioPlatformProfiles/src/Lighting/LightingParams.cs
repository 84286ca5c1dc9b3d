/*
 * Serializable base for a profile's lighting parameters, typed with the lighting library's pattern
 * and direction enums.
 */
using System.Collections.Generic;
using System.ComponentModel;

using static Talrerio.Platform.Lighting.Library.CTLEDCommon;

using Newtonsoft.Json;

namespace Talrerio.Platform.Profiles.Lighting
{
    using Talrerio.Platform.Lighting;

    public class LightingParams
    {
        public CTLED_Pattern Pattern { get; set; }

        /// <summary>
        /// With DefaultValueHandling.Populate, Newtonsoft assigns the DefaultValue sentinel when
        /// Direction or DirectionFlag is missing from the JSON, rather than the enum's zero value.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(CTLED_PatternDirection.CTLED_EnablePatternSentinel)]
        public CTLED_PatternDirection Direction { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(CTLED_PatternDirectionFlag.CTLED_PatternFlags_Sentinel)]
        public CTLED_PatternDirectionFlag DirectionFlag { get; set; }

        public uint Speed { get; set; }

        public uint PulsateSpeed { get; set; }

        public List<ColorGroup> ColorGroups { get; set; }

        public LightingParams() { }
    }
}
