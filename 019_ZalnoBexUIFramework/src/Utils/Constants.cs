/*
 * Gathers the application's fixed settings: web addresses and address templates, login app ids
 * keyed by application id, registry paths, file names, and lookup tables from product keys to
 * driver type, firmware model, series and server product names. Most members are const. The rest
 * are static fields set once, in declaration order, when the class is first touched.
 * SxfiAppAccessToken is the only member that branches, choosing between two tokens by the running
 * application's id. The product-list entries depend on ProductsConfigUrlSetting being set before
 * them.
 */
using ZalnoBex.UI.Framework.Services.Products;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using System.Collections.Generic;
using ZalnoBex.UI.Framework.Views;
using System.Windows;
using System.Configuration;

namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// Public const members are copied into calling code when it compiles, so an edit reaches other
    /// assemblies only after they are rebuilt. Static readonly members, such as DefaultUnit, are
    /// read at run time instead.
    /// </summary>
    public class Constants
    {
        //devicemanager
        public const string OfflineDeviceName = "SXFiOffline";
        //policy
        public const string policyUri = "http://www.vendor.example//personaldata";
        public const string CONTACTLINK = "http://vendor.example/contactus";
        public const string SXFI_NEED_HELP_LINK = "https://sg.vendor.example/sxfisupport/";
        public static readonly string DefaultUnit = "dB";

        public const int STARTYEAR = 1917;
        public const int LEGALAGE = 14;
        /// <summary>
        /// DateMinValue is written in the same pattern that DateFormat gives, so it parses with
        /// that format string.
        /// </summary>
        public const string DateMinValue = "1900-01-01";
        public const string DefaultBirthDay = "10";
        public const string DateFormat = "yyyy-MM-dd";
        public const string EmptyDateString = "-";
        public const string RegistrationSource = "WindowsApp";

        //Facebook
        public const string AppId = "YOUR_FACEBOOK_APP_ID";
        public const string AppIdSXFIControl = "YOUR_FACEBOOK_APP_ID_SXFI_CONTROL";
        public const string AppIdSBCommand = "YOUR_FACEBOOK_APP_ID_SB_COMMAND";
        public const string ExtendedPermissions = "email";
        public const string FbSuccess = "https://api.vendor.example/clpl/v1/facebook/redirect";
        public const string DefaultPassword = "YOUR_DEFAULT_PASSWORD";
        public const string FBLoginDialogDisplayStyle="popup";
        public const string ResponseType = "token";
        public const string AccessToken = "access_token";
        public const string FbLogoutUri = "https://www.facebook.com/";
        public const string FbDesktopAppUrl = "https://ssl.facebook.com/desktopapp.php";
        public const string FbLoginUri = "https://login.facebook.com/login.php";

        //Google
        public const string GoogleSXFIClientId = "YOUR_GOOGLE_SXFI_CLIENT_ID";
        public const string GoogleSXFIClientSecret = "YOUR_GOOGLE_SXFI_CLIENT_SECRET";
        public const string GoogleSBCommandClientId = "YOUR_GOOGLE_SB_COMMAND_CLIENT_ID";
        public const string GoogleSBCommandClientSecret = "YOUR_GOOGLE_SB_COMMAND_CLIENT_SECRET";

        //SXFiCloud AccessToken
        private const string SxfiCloudAccessToken = "YOUR_SXFI_CLOUD_ACCESS_TOKEN";
        private const string SxfiSBCCloudAccessToken = "YOUR_SXFI_SBC_CLOUD_ACCESS_TOKEN";
        public static string SxfiAppAccessToken
        {
            get
            {
                // Application.Current is null outside a running WPF application, and the as cast
                // gives null when the application does not implement IApplication. In either case
                // appId is null.
                string appId = (Application.Current as IApplication)?.AppId;
                // SBCommandName.Equals(null) is false, so a null or different id falls through to
                // the default token. The comparison is ordinal and case-sensitive.
                if (SBCommandName.Equals(appId))
                {
                    return SxfiSBCCloudAccessToken;
                }
                else
                {
                    return SxfiCloudAccessToken;
                }
            }
        }        
        public const int SxfiProfileRetryCount = 1;

        //SXFI Active Profile Off ID
        public const string SxfiStateOff = "Off";

        //AppName
        public const string SBCommandName = "Sound Blaster Command";

        //application language file
        public static readonly string SupportedLanguageFilePath = "SupportedLanguages.json";

        //AutoRun
        public static readonly string AutoRunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public static readonly string RunBackgroundArg = "/background";

        //Latency Const
        public static readonly int PlayerbackLatency = 300;

        //Calibration
        public static readonly string DefaultPresetFileName = "PresetConfig.json";

        //Scoutradar
        public static readonly Microsoft.Win32.RegistryKey ScoutRadarBaseKey = Microsoft.Win32.Registry.LocalMachine;
        /// <summary>
        /// Read together with ScoutRadarBaseKey, which is the machine-wide LocalMachine hive, so
        /// these values live under HKEY_LOCAL_MACHINE rather than the current user's hive.
        /// </summary>
        public static readonly string ScoutRadarKeyPath = @"Software\Talrerio Tech\Connection Service";
        public static readonly string ScoutRadarAppName = "Connection Service.exe";
        public static readonly string ScoutRadarRegistryVersionName = "Talrerio.TalrerioConnectionService.Version";
        public static readonly string ScoutRadarRegistryExeFullPathName = "Talrerio.TalrerioConnectionService.Path";
        public static readonly string ScoutRadarDownloadLink = "http://www.brand.example/scoutradar";

        public const string SwitchToDirectMode = "Switch To Direct Mode";
        public const string SwitchOutDirectMode = "Switch Out Direct Mode";

        public static readonly string CalibrationLearnMoreLink = "http://www.brand.example/scoutradar";

        public static readonly string NetworkConnectionsLancher = "ncpa.cpl";
        public static readonly string FirewallLancher = "control.exe";

        public static readonly int CircularModeControlExtendLength = 12;

        public static readonly string DefaultPresetConfigType = "Common";
        public static readonly string BackgroundImageFolderAndName = @"Background\Background.jpg";
        /// <summary>
        /// Keyed by application id. Two of the three ids share one app id and the third has its
        /// own. The indexer throws KeyNotFoundException for an id not listed, so TryGetValue is
        /// needed for ids that may be missing.
        /// </summary>
        public static readonly Dictionary<string, string> FacebookAppIds = new Dictionary<string, string>()
        {
            {"Talrerio.SXFIControl", AppIdSXFIControl},
            {"Talrerio.SXFiGamerControl", AppIdSXFIControl},
            {"Talrerio.SBCommand", AppIdSBCommand}
        };

        /// <summary>
        /// Uses the same three keys as FacebookAppIds and GoogleClientSecrets, with the same
        /// two-to-one sharing, so a new application id has to be added to all three tables.
        /// </summary>
        public static readonly Dictionary<string, string> GoogleClientIds = new Dictionary<string, string>()
        {
            {"Talrerio.SXFIControl", GoogleSXFIClientId},
            {"Talrerio.SXFiGamerControl", GoogleSXFIClientId},
            {"Talrerio.SBCommand", GoogleSBCommandClientId}
        };

        public static readonly Dictionary<string, string> GoogleClientSecrets = new Dictionary<string, string>()
        {
            {"Talrerio.SXFIControl", GoogleSXFIClientSecret},
            {"Talrerio.SXFiGamerControl", GoogleSXFIClientSecret},
            {"Talrerio.SBCommand", GoogleSBCommandClientSecret }
        };

        public const string SBCommandOfflineDeviceName = "SBX2Offline";

        public static readonly string Language = "Language";
        public static readonly string SelectedSpeakerType = "SelectedSpeakerType";

        public const string DEFAULTFILEEXT = ".json";
        public const string FILEFILTER = "Json files (*.json)|*.json";

        /// <summary>
        /// The product list's address from the host's appSettings key "ProductsConfigUrl". When it
        /// is not set, each product list below keeps its own address.
        /// </summary>
        public static readonly string ProductsConfigUrlSetting = ConfigurationManager.AppSettings["ProductsConfigUrl"];

        /// <summary>
        /// The file name and default address are PRODUCTCONFIGFILE_SBCON and
        /// PRODUCTCONFIGFILE_URL_SBCON.
        /// </summary>
        public static readonly AppProductInfo PRODUCTINFO_SBCON = new AppProductInfo("Sound Blaster Connect 2",
            PRODUCTCONFIGFILE_SBCON,
            ProductsConfigUrlSetting ?? PRODUCTCONFIGFILE_URL_SBCON);

        /// <summary>
        /// Static field initializers run in textual order, so ProductsConfigUrlSetting must stay
        /// declared above these three AppProductInfo fields. If it were moved below them, it would
        /// still be null here and the override would be lost.
        /// </summary>
        public static readonly AppProductInfo PRODUCTINFO_SBCMD = new AppProductInfo("Sound Blaster Command",
            PRODUCTCONFIGFILE_SBCMD,
            ProductsConfigUrlSetting ?? PRODUCTCONFIGFILE_URL_SBCMD);

        /// <summary>
        /// When the appSettings key is present, all three product lists share that one address
        /// while keeping their own file names. A malformed config file makes the AppSettings read
        /// throw, which surfaces as a TypeInitializationException on the first use of any static
        /// field of this class.
        /// </summary>
        public static readonly AppProductInfo PRODUCTINFO_SXFI = new AppProductInfo("SXFi Control",
             PRODUCTCONFIGFILE_SXFI,
             ProductsConfigUrlSetting ?? PRODUCTCONFIGFILE_URL_SXFI);

        /// <summary>
        /// Fifteen product keys. One of them equals SBCommandOfflineDeviceName, so the offline
        /// device name counts as a member of this list.
        /// </summary>
        public static readonly List<string> SBCommandProductsName = new List<string>
        {
            "AE9",
            "SBX2Offline",
            "AE7",
            "X3",
            "AE5",
            "G3",
            "AE5Plus",
            "G6",
            "G4",
            "AE9PE",
            "Z",
            "Zx",
            "ZxR",
            "ZSE",
            "X4"
        };

        /// <summary>
        /// LineLevel, Microphone, SPDIF and UnknownFormFactor map to true, and every other listed
        /// form factor maps to false. A form factor with no entry makes the indexer throw, so
        /// TryGetValue is what separates a missing entry from false.
        /// </summary>
        public static readonly Dictionary<EndpointFormFactor, bool> EndpointMonitoringAvailabilityDic = new Dictionary<EndpointFormFactor, bool>
        {
            { EndpointFormFactor.RemoteNetworkDevice                , false},
            { EndpointFormFactor.Speakers                           , false},
            { EndpointFormFactor.LineLevel                          , true},
            { EndpointFormFactor.Headphones                         , false},
            { EndpointFormFactor.Microphone                         , true},
            { EndpointFormFactor.Headset                            , false},
            { EndpointFormFactor.Handset                            , false},
            { EndpointFormFactor.UnknownDigitalPassthrough          , false},
            { EndpointFormFactor.SPDIF                              , true},
            { EndpointFormFactor.DigitalAudioDisplayDevice          , false},
            { EndpointFormFactor.UnknownFormFactor                  , true}
        };

        public static readonly string DeviceDefaultSettingFileName = "DeviceDefaultSetting.json";

        /// <summary>
        /// A subset of SBCommandProductsName, and ProductToDriverType maps each of these five keys
        /// to the USB driver type.
        /// </summary>
        public static readonly List<string> SBCommandUSBProductsName = new List<string>
        {
            "X3",
            "G3",
            "G4",
            "G6",
            "X4"
        };

        /// <summary>
        /// Built only from consts, so its place in the initialization order does not matter.
        /// </summary>
        public static readonly ReleaseNotes RELEASENOTES_SBCMD = new ReleaseNotes("Sound Blaster Command",
            PRODUCTRELEASENOTES_SBCMD,
            PRODUCTRELEASENOTES_URL_SBCMD);

        /// <summary>
        /// Maps an app culture name to the server's language code. Most entries drop the region, so
        /// de-DE becomes de, while zh-CN and zh-TW become the script codes zh-Hans and zh-Hant.
        /// Cultures not listed have no entry.
        /// </summary>
        public static readonly Dictionary<string, string> AppLanCodeToServerLanCode = new Dictionary<string, string>()
        {
            { "de-DE", "de" },
            { "en-US", "en" },
            { "es-ES", "es" },
            { "fr-FR", "fr" },
            { "it-IT", "it" },
            { "ja-JP", "ja" },
            { "ko-KR", "ko" },
            { "pl-PL", "pl" },
            { "ru-RU", "ru" },
            { "zh-CN", "zh-Hans" },
            { "zh-TW", "zh-Hant" }
        };

        /// <summary>
        /// Every key here maps to the Z driver type in ProductToDriverType.
        /// </summary>
        public static readonly List<string> ZSeriesProducts = new List<string>
        {
            "Z",
            "Zx",
            "ZxR",
            "ZSE"
        };

        /// <summary>
        /// Covers four of the five keys in SBCommandUSBProductsName. The remaining USB key has no
        /// firmware model, so a lookup for it finds nothing.
        /// </summary>
        public static readonly Dictionary<string, string> ProductToFirmwareModel = new Dictionary<string, string>
        {
            { "X3", "SB1810"},
            { "G3", "SB1830"},
            { "G4", "SB1835"},
            { "X4", "SB1815"}
        };

        /// <summary>
        /// Upper-case words in this address, such as PRODUCT and FILENAME, are template tokens, and
        /// the text is not a working address until they are replaced. The field is static but not
        /// readonly, so any code can reassign it.
        /// </summary>
        public static string FirmwareUpdateFileURL = "http://files.vendor.example/vendor/bin/firmware/fwureleases/PRODUCT/FILENAME.json";

        /// <summary>
        /// Same template style, using PRODUCT, VERSION and MODE tokens. The MODE token sits
        /// directly before _metadata.json in the file name.
        /// </summary>
        public static string FirmwareMetaDataFileURL = "http://files.vendor.example/vendor/bin/firmware/fwureleases/PRODUCT/VERSION/MODE_metadata.json";

        public static string FirmwareInstallerURL = "http://files.vendor.example/vendor/bin/firmware/fwureleases/PRODUCT/zifs/MODULEID/FILENAME";

        /// <summary>
        /// Covers every key in SBCommandProductsName except the offline device name. Each key maps
        /// to one of three driver types: AE, USB or Z.
        /// </summary>
        public static readonly Dictionary<string, string> ProductToDriverType = new Dictionary<string, string>
        {
            { "AE5", "AE"},
            { "AE5Plus", "AE"},
            { "AE7", "AE"},
            { "AE9", "AE"},
            { "AE9PE", "AE"},
            { "X3", "USB"},
            { "G3", "USB"},
            { "G4", "USB"},
            { "G6", "USB"},
            { "Z", "Z"},
            { "Zx", "Z"},
            { "ZxR", "Z"},
            { "ZSE", "Z"},
            { "X4", "USB"}
        };

        /// <summary>
        /// DRIVERTYPE and RELEASETYPE are template tokens, and RELEASETYPE follows driverinfo with
        /// no separator. Like the firmware templates, these two fields can be reassigned.
        /// </summary>
        public static string DriverUpdateFileURL = "http://files.vendor.example/vendor/bin/driver/drvureleases/DRIVERTYPE/driverinfoRELEASETYPE.json";
        public static string DriverInstallerURL = "http://files.vendor.example/vendor/bin/driver/drvureleases/DRIVERTYPE/VERSION/FILENAME";

        /// <summary>
        /// Keys are device names, and each maps to the server product names that count as that
        /// device. Two keys list a second name, and the rest list only their own name.
        /// </summary>
        public static readonly Dictionary<string, List<string>> SBCDDeviceNameToServerProductName = new Dictionary<string, List<string>>
        {
            {"Sound BlasterX AE-5", new List<string>(){"Sound BlasterX AE-5","Sound BlasterX AE-5 Pure Edition"}},
            {"Sound BlasterX AE-5 Plus", new List<string>(){"Sound BlasterX AE-5 Plus","Sound BlasterX AE-5 Plus Pure Edition"}},
            {"Sound Blaster AE-7", new List<string>(){"Sound Blaster AE-7"}},
            {"Sound Blaster AE-9", new List<string>(){"Sound Blaster AE-9"}},
            {"Sound Blaster AE-9PE", new List<string>(){"Sound Blaster AE-9PE"}},
            {"Sound Blaster X3", new List<string>(){"Sound Blaster X3"}},
            {"Sound Blaster G3", new List<string>(){"Sound Blaster G3"}},
            {"Sound Blaster G4", new List<string>(){"Sound Blaster G4"}},
            {"Sound BlasterX G6", new List<string>(){"Sound BlasterX G6"}},
            {"Sound Blaster Z", new List<string>(){"Sound Blaster Z"}},
            {"Sound Blaster Zx", new List<string>(){"Sound Blaster Zx"}},
            {"Sound Blaster ZxR", new List<string>(){"Sound Blaster ZxR"}},
            {"Sound Blaster ZSE", new List<string>(){"Sound Blaster ZSE"}},
            {"Sound Blaster X4", new List<string>(){"Sound Blaster X4"}}
        };

        /// <summary>
        /// Lists exactly the keys that ProductToDriverType maps to AE.
        /// </summary>
        public static readonly List<string> AESeriesProducts = new List<string>
        {
            "AE5",
            "AE5Plus",
            "AE7",
            "AE9",
            "AE9PE"
        };

        /// <summary>
        /// Holds the same text as SBCommandName, which SxfiAppAccessToken compares against. The two
        /// consts are separate, so changing one leaves the other as it is.
        /// </summary>
        public const string SBCommandProductName = "Sound Blaster Command";

        /// <summary>
        /// The ?? in the AppProductInfo initializers falls back to these addresses only when the
        /// appSettings key is absent, because ?? tests for null alone.
        /// </summary>
        public const string PRODUCTCONFIGFILE_URL_SBCON = "https://s3-ap-southeast-1.amazonaws.com/sbconnect/windows/v2.0/product/Products.json";
        public const string PRODUCTCONFIGFILE_URL_SBCMD = "http://files.vendor.example/vendor/bin/apps/swureleases/win/sbcommand/release/SBCDProducts.json";
        public const string PRODUCTCONFIGFILE_URL_SXFI = "http://sxficonnect.vendor.example/windows/v1.0/product/Products.json";
        public const string PRODUCTRELEASENOTES_URL_SBCMD = "https://files.vendor.example/vendor/res/apps/swfwcompatibility/windows/sbcommand/en-US/sbcommand_winRELEASETYPE.json";
        public const string FIRMWARERELEASENOTES_URL_SBCMD = "https://files.vendor.example/vendor/res/firmware/releasenotes/PRODUCT/LANGUAGE/releasenotesRELEASETYPE.json";

        /// <summary>
        /// PRODUCTCONFIGFILE_SBCON and PRODUCTCONFIGFILE_SBCMD equal the last segment of their
        /// default addresses. PRODUCTCONFIGFILE_SXFI differs from the Products.json that ends its
        /// address.
        /// </summary>
        public const string PRODUCTCONFIGFILE_SBCON = "Products.json";
        public const string PRODUCTCONFIGFILE_SBCMD = "SBCDProducts.json";
        public const string PRODUCTCONFIGFILE_SXFI = "SXFiProducts.json";

        public const string HEADPHONE_COMPENSATION_FILE = "HeadphoneCompensation.json";
        public const string PROFILE_UPDATE_INTERVAL_KEY = "ProfileUpdateInterval";
        /// <summary>
        /// 604800 seconds is 7 × 24 × 3600, which is one week.
        /// </summary>
        public const double PROFIL_UPDATE_INTERVAL_DEFAULT_VALUE_SECONDS = 604800;

        public const string SwitchModeDialogId = "SwitchModeDialog";

        /// <summary>
        /// These file names keep the RELEASETYPE token that also appears in their address
        /// templates.
        /// </summary>
        public const string PRODUCTRELEASENOTES_SBCMD = "sbcommand_winRELEASETYPE.json";
        public const string FMWRELEASENOTES_SBCMD = "sbcommand_firmwareRELEASETYPE.json";

        public const string DRIVERRELEASENOTES_URL_SBCMD = "http://files.vendor.example/vendor/res/driver/releasenotes/DRIVERTYPE/LANGUAGE/releasenotesRELEASETYPE.json";
        public const string DRIVERRELEASENOTES_SBCMD = "sbcommand_driverRELEASETYPE.json";

        /// <summary>
        /// A single instance, created once when the class initializes and shared by every user,
        /// with each constructor argument set to zero or its default.
        /// </summary>
        public static readonly AudioFormat DefaultAudioFormat = new AudioFormat(0, 0, 0, 0, default(System.Guid));

    }
}
