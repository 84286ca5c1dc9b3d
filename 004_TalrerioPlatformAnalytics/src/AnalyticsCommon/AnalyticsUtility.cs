using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Analytics.AnalyticsCommon
{
    /// <summary>
    /// Turns raw feature values into the labels analytics reports.
    /// </summary>
    public static class AnalyticsUtility
    {
        /// <summary>
        /// A 0..1 level as "low" (up to a third), "medium" (up to two thirds) or "high".
        /// </summary>
        public static string ToAudioLevel(float level)
        {
            return level <= 1f / 3 ? "low" : level <= 2f / 3 ? "medium" : "high";
        }

        /// <summary>
        /// The lower-case name of the microphone type whose value matches, or null.
        /// </summary>
        public static string ToMicType(List<KeyValuePair<string, float>> micTypes, float value)
        {
            return micTypes.Where(t => t.Value == value).Select(t => t.Key.ToLowerInvariant()).FirstOrDefault();
        }
    }
}
