/*
 * String constants for software update. They cover the time stamp format, two value names for the
 * last check and the latest version, and name and id pairs for the app, its companion software and
 * device firmware.
 */
namespace ZalnoBex.UI.Framework.Services
{
    // Add more constants for all additional software up date component
    public static class AppUpdateConstants
    {
        /// <summary>
        /// Renders as a two-digit day, abbreviated month name, two-digit year, 24-hour hour and
        /// minutes, then the AM/PM designator. The month names and designator come from the
        /// formatting culture.
        /// </summary>
        public const string TimeStampFormat = "dd-MMM-yy HH:mm tt";
        /// <summary>
        /// AppId and Sbx2SoftwareName hold the same text but are separate constants, so editing one
        /// does not change the other.
        /// </summary>
        public const string AppId = "Sound Blaster Connect 2";

        public const string RegKeyLastCheck = "LastCheck";
        public const string RegKeyLatestVersion = "LatestVersion";

        // Software Update common name, for identify old version app
        public const string Sbx2SoftwareName = "Sound Blaster Connect 2";
        public const string Sbx2SoftwareId = "SOUND_BLASTER_CONNECT_2";

        public const string ConnectionServiceSoftwareName = "Connection Service";
        public const string ConnectionServiceSoftwareId = "CONNECTION_SERVICE";

        public const string SXFiControlSoftwareName = "SXFi Control";
        public const string SXFiControlSoftwareId = "SXFI_CONTROL";

        // Software Update common name, for identify Firmware
        public const string G6FirmwareName = "";
        /// <summary>
        /// Firmware ids from here on are mostly not paired with a name constant, so code that needs
        /// a name cannot take it from this class.
        /// </summary>
        public const string G6FirmwareId = "G6_FIRMWARE";

        public const string H6FirmwareName = "";
        public const string H6FirmwareId = "H6_FIRMWARE";

        public const string MegatronBTFirmwareId = "SX1_FIRMWARE";

        public const string MegatronWFirmwareId = "SX2_FIRMWARE";

        public const string MegatronASFirmwareId = "SX3_FIRMWARE";

        public const string MegatronAS2FirmwareId = "SXGame_FIRMWARE";

        public const string OptimusBTFirmwareId = "SXAirGamer_FIRMWARE";

        public const string NighthawkFirmwareId = "SXFIAMP_FIRMWARE";

        public const string IRoarGoFirmwareName = "";
        public const string IRoarGoFirmwareId = "IROARGO_FIRMWARE";

        public const string SBCommandSoftwareName = "Sound Blaster Command";
        public const string SBAE9PESoftwareName = "Sound Blaster AE-9PE Control";
        public const string SBCommandSoftwareId = "SOUND_BLASTER_COMMAND";
        public const string SBAE9PESoftwareId = "SOUND_BLASTER_AE9PE_Control";
    }
}
