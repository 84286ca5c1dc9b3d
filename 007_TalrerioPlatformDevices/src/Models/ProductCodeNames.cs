namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// Inner Codenames registered in onStandardize.
    /// </summary>
    public static class ProductCodeNames
    {
        /// <summary> SoundBlaster X 360 </summary>
        public const string SBX360 = "SBX360";

        /// <summary> SoundBlaster X 720 </summary>
        public const string SBX720 = "SBX720";

        /// <summary> SoundBlaster X when device is not plugged-in. </summary>
        public const string SBXOffline = "SBXOffline";

        /// <summary> SoundBlaster X for consoles </summary>
        public const string Malcolm = "Malcolm";

        /// <summary>
        /// Code name strings are matched against names produced by IProductCodeNameGenerator, so
        /// their text must not change.
        /// </summary>
        public const string AE5 = "AE5";

        /// <summary> DTS SBX Pro Studio </summary>
        public const string SBXProStudio = "SBXProStudio";

        /// <summary> PlayForm (Melo) </summary>
        public const string Appo = "Vanguard";

        /// <summary> PlayForm (Surround) </summary>
        public const string Cody = "Siege";

        /// <summary> PlayForm (Melo - GER) </summary>
        public const string AppoGer = "VanguardGer";

        /// <summary> PlayForm (Melo - NOR) </summary>
        public const string AppoNor = "VanguardNor";

        /// <summary>
        /// Several constants here hold strings unlike their names, such as Avenger holding
        /// "Katana".
        /// </summary>
        public const string Kratos2 = "Kratos2";
        public const string Avenger = "Katana";
        public const string iRoarGo = "iRoarGo";
        public const string G6 = "G6";
        /// <summary>
        /// The four Megatron names and OptimusBT map to distinct device strings.
        /// </summary>
        public const string MegatronUSB = "H6";
        public const string MegatronBT = "SX1";
        public const string MegatronW = "SX2";
        public const string MegatronAS = "SX3";
        public const string MegatronAS2 = "SXGame";
        public const string OptimusBT = "SXAirGamer";
        public const string Nighthawk = "SXFiAmp";
        public const string AE9 = "AE9";
        public const string AE9PE = "AE9PE";
        public const string AE7 = "AE7";
        public const string X3 = "X3";

        /// <summary>
        /// Strings are compared exactly and are case sensitive.
        /// </summary>
        public const string G3 = "G3";
        public const string AE5Plus = "AE5Plus";

        public const string G4 = "G4";

        public const string Z = "Z";
        public const string Zx = "Zx";
        public const string ZxR = "ZxR";
        public const string ZSE = "ZSE";

        public const string X4 = "X4";
    }
}
