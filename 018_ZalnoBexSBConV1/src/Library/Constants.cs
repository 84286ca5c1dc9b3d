using System.Collections.Generic;

namespace ZalnoBex.SBConV1.Library
{
    /// <summary>Display texts and the colour chart shared by the settings and lighting pages.</summary>
    public static class Constants
    {
        /// <summary>
        /// Audio prompt language names, indexed by the audio prompt ID the device reports.
        /// </summary>
        public static readonly string[] daAudioPrompt =
        {
            "English", "Chinese (Simplified)", "Chinese (Traditional)", "Japanese", "Korean",
            "German", "French", "Spanish", "Italian", "Russian"
        };

        /// <summary>
        /// The lighting colour chart by id: 0 is black (no colour), 1 the solo red and 2 to 8 the
        /// keyboard page's bouncing colours.
        /// </summary>
        public static readonly List<Dictionary<string, string>> ColorlList = new List<Dictionary<string, string>>
        {
            Chart("0", "#FF000000"), Chart("1", "#FFE00000"), Chart("2", "#FFFF0000"), Chart("3", "#FFFF8000"),
            Chart("4", "#FFFFFF00"), Chart("5", "#FF00FF00"), Chart("6", "#FF0000FF"), Chart("7", "#FFFF00FF"),
            Chart("8", "#FFFFFFFF")
        };

        private static Dictionary<string, string> Chart(string id, string color)
        {
            return new Dictionary<string, string> { { "id", id }, { "color", color } };
        }
    }
}
