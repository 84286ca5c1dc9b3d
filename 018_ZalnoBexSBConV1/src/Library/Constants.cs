namespace ZalnoBex.SBConV1.Library
{
    /// <summary>Display texts shared by the settings pages.</summary>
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
    }
}
