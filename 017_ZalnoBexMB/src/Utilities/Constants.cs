/*
 * Gathers fixed settings as static readonly fields: the display unit, file names and path
 * prefixes, the Windows autorun key, a latency in milliseconds, registry names for a connection
 * service, launcher commands and a layout length. They are static readonly rather than const, so
 * their values are read from this class at run time instead of being copied into calling
 * assemblies.
 */
using Microsoft.Win32;

namespace ZalnoBex.MB.Utilities
{
    public class Constants
    {
        public static readonly string DefaultUnit = "dB";
        public static readonly string SupportedLanguageFilePath = @"SupportedLanguages.json";

        public static readonly string ProductName = "ZalnoBex";
        /// <summary>
        /// Subkey of the Windows Run key; programs named by values under it are started by Windows
        /// at user logon.
        /// </summary>
        public static readonly string AutoRunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public static readonly string RunBackgroundArg = "/background";
        public static readonly int PlayerbackLatency = 300; //ms

        public static readonly string DefaultPresetFileName = "PresetConfig.json";
        public static readonly string DefaultPresetFilePathPrefix = "Product";

        // Connection Service constants
        public static readonly RegistryKey ScoutRadarBaseKey = Registry.LocalMachine;
        /// <summary>
        /// Has no hive of its own; ScoutRadarBaseKey above is LocalMachine, and the two names below
        /// are value names rather than keys.
        /// </summary>
        public static readonly string ScoutRadarKeyPath = @"Software\Talrerio Tech\Connection Service";
        public static readonly string ScoutRadarAppName = "Connection Service.exe";
        public static readonly string ScoutRadarRegistryVersionName = "Talrerio.TalrerioConnectionService.Version";
        public static readonly string ScoutRadarRegistryExeFullPathName = "Talrerio.TalrerioConnectionService.Path";
        public static readonly string ScoutRadarDownloadLink = "http://www.product-downloads.example/scoutradar";
        public static readonly string CalibrationLearnMoreLink = "http://www.product-downloads.example/scoutradar";

        /// <summary>
        /// ncpa.cpl is the Control Panel applet for Network Connections, and control.exe opens
        /// Control Panel.
        /// </summary>
        public static readonly string NetworkConnectionsLancher = "ncpa.cpl";
        public static readonly string FirewallLancher = "control.exe";
        
        // Circurlar mode expend length
        public static readonly int CircularModeControlExtendLength = 12;

        // Default Preset Config Setting
        public static readonly string DefaultPresetConfigType = "Common";

        // Background image
        public static readonly string BackgroundImageFolderAndName = @"\Background\Background.jpg";
        public static readonly string BackgroundImagePathPrefix = "Product";
    }
}
