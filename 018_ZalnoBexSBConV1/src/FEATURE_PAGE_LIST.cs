namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Which feature pages a device shows.
    /// </summary>
    public class FEATURE_PAGE_LIST
    {
        public bool PageProfile;
        public bool PageEQ;
        public bool PageTHXTruStudioPro;
        public bool PageClarity;
        public bool PageVoiceFx;
        public bool PageLighting;
        public bool PageScout;
        public bool PageAccess;
        public bool PageGeneral;
        public bool PageDevice;
        public bool PagePerformance;
        public bool PageMacros;
        public bool PageFentetia;
    }

    /// <summary>
    /// The sub-tab groups of CommonTabPage; None is no group chosen yet.
    /// </summary>
    public enum SubTabGroupIndex
    {
        None,
        Sound,
        Voice,
        Macros,
        Settings
    }

    // Sub-tabs of each group; values run 0..n-1, as CommonTabPage stores pages at their value.
    public enum SoundSubTabIndex
    {
        None,
        EQ,
        THXTruStudioPro,
        Scout,
        Fentetia
    }

    public enum VoiceSubTabIndex
    {
        None,
        Clarity,
        VoiceFx
    }

    public enum SettingsSubTabIndex
    {
        None,
        General,
        Device,
        Access
    }
}
