namespace Talrerio.SuperXFi.CloudSDK
{
    /// <summary>
    /// Each value is ten characters: a four-character mode prefix padded with spaces, then a
    /// six-character channel layout zero-padded on the left, so they can be compared as fixed-width
    /// fields.
    /// </summary>
    public static class ModeChannelFormat
    {
        public const string Movie_2_0 = "MV  0002.0";
        public const string Movie_7_1 = "MV  0007.1";
        public const string Movie_5_1_2 = "MV  05.1.2";
        public const string Movie_7_1_2 = "MV  07.1.2";

        public const string Music_2_0 = "MSC 0002.0";
        public const string Music_7_1 = "MSC 0007.1";
        public const string Music_5_1_2 = "MSC 05.1.2";
        public const string Music_7_1_2 = "MSC 07.1.2";

        public const string FPS_7_1 = "FPS 0007.1";
        public const string FPS_5_1_2 = "FPS 05.1.2";
        public const string FPS_7_1_2 = "FPS 07.1.2";

        public const string PCG_2_0 = "PCG 0002.0";
        public const string PCG_7_1 = "PCG 0007.1";
        public const string PCG_5_1_2 = "PCG 05.1.2";
        public const string PCG_7_1_2 = "PCG 07.1.2";
    }
}
