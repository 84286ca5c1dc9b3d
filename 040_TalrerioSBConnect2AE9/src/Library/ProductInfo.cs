/*
 * Answers the application's product and device questions from fixed tables: which features, pages
 * and controls to offer, which resource keys to use for logos and images, and which update,
 * license and short-name strings apply. Most queries compare the compiled-in product ID against
 * enum values, while others take a hardware ID string from the caller and match it against the
 * constant IDs. A group of static flags is derived from the product ID by SetApplicationVariables,
 * and the getters that read those flags return their initial values until that call has run. Image
 * lookups go through GetResourceImageBrush, which resolves keys in the application's resources and
 * yields null instead of throwing. String helpers map hardware IDs to firmware and software update
 * IDs and turn device names into short display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// Holds only static members, so the product ID, the feature flags and mStrProdHWID are shared
    /// across the whole process. No instance is ever needed, and any state set through
    /// SetApplicationVariables or SetHardwareID is seen by every later caller.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// Every product-based query below compares against this field. It starts as Apollo18 and
        /// nothing in this class assigns it again. For example, CanToggleToMiniView therefore
        /// returns true and GetMiniViewLogo picks the AppLogoTHXPro resource key.
        /// </summary>
        private static MalcolmProductID MalProductID = MalcolmProductID.Apollo18;
        /// <summary>
        /// These display names are returned by GetAppID. ESeries, BlasterX and Ace2C each get their
        /// own name, and every other product falls back to MalAppIDMalcolm.
        /// </summary>
        private static string MalAppIDAce2C = "Sound Blaster Connect";
        private static string MalAppIDBlasterX = "BlasterX Acoustic Engine Pro";
        private static string MalAppIDMalcolm = "Malcolm Audio Control Panel";
        private static string MalAppIDESeries = "Sound Blaster E-Series Control Panel";

        //Product Hardware ID
        public static string mStrProdHWID = "";

        /// <summary>
        /// Returned by GetLicenseID only when the product is HunterAnalog; every other product gets
        /// an empty string.
        /// </summary>
        private const string HALicenseID = "LICENSE_ID_PLACEHOLDER";
        private const string MalAppGUIDMORB = "B5596D00-E342-4957-9FED-74DD5308B433";
        private const string MalAppGUIDSaturn = "53ACE671-9A2A-44B3-A00F-061B5D2F7895";
        private const string MalAppGUIDSaturnSBX = "818682E3-C06D-407B-A420-30D852995962";
        private const string MalAppGUIDMercury = "CE445A55-295B-406C-B311-E61CEA2E270A";
        private const string MalAppGUIDSBReconi = "71D14FC8-1DE4-4AEF-8C3A-5D66C3A6B6CE";
        private const string MalAppGUIDSBReconiSBX = "5EA2C4D8-8CAF-4367-B9ED-29A8E53223BD";
        private const string MalAppGUIDMars = "5D33F534-CD33-42BD-A875-394DE7396FA0";
        private const string MalAppGUIDIronman = "7D98469B-250A-44D0-9B26-CD30A1EEC80B";
        private const string MalAppGUIDIronmanSBX = "E3C8D1FF-9532-45D2-8BBC-689C3680623C";
        private const string MalAppGUIDSW20 = "BCE5E480-6036-4A82-978C-683C764562B8";
        private const string MalAppGUIDZeta = "BB5C7E6E-D2D2-4A6C-9E54-118201456D0C";
        private const string MalAppGUIDU2 = "E7D71418-3AF6-4848-8803-2082AC65E82A";
        private const string MalAppGUIDUoke = "C2576D4A-A62B-452A-A8C8-D735EDA77C17";
        private const string MalAppGUIDC4 = "C4E42121-9F98-4B2F-823B-D3A65CA80972";
        private const string MalAppGUIDESeries = "E9172A92-D19B-4015-A821-02A9619F742F";
        private const string MalAppGUIDRSeries = "2C2011FA-F8ED-459D-BED9-A9FC988343DB";
        private const string MalAppGUIDBlasterX = "FF5D627E-8012-4ECF-9F98-E587EC857AAE";
        private const string MalAppGUIDAce2C = "B1C6ADD6-7733-4E7C-99E8-2CFF6201ED1E";
        private const string MalAppGUIDAce = "A7A0EC67-3448-4500-BA52-C980E2BE6D86";
        private const string MalAppGUIDU1 = "3A56C354-1FCF-4064-B429-B4D59B33F911";
        private const string MalAppGUIDSBX50 = "DE599F96-0004-43DE-9E42-C1CAE20954BF";
        private const string MalAppGUIDVortex = "EF9A00F8-B52A-4CCB-92A6-76F020A923B8";
        private const string MalAppGUIDZxRi = "E1911E91-1876-4AFF-BB37-918E88A39B85";
        private const string MalAppGUIDMB5 = "2C6FE110-DD6B-43fe-B9C0-D0352401FE6F";
        private const string MalAppGUIDHunterAnalog = "69A95BEB-D546-4cf8-BDA4-57C396745987";
        private const string MalAppGUIDHunterUSB = "BB5C7E6E-D2D2-4A6C-9E54-118201456D0C";
        private const string MalAppGUIDApollo8 = "3E430A04-F545-4F3D-BCB4-400F8525FC1D";
        private const string MalAppGUIDApollo18 = "4E6AA291-AB2B-48CC-BDD5-051C7534DDD7";
        private const string MalAppGUIDApollo28 = "DC2544CA-5537-4DF3-8BAD-C4B3A7751698";
        private const string MalAppGUIDMalcolm = "A6FEC909-56E7-42E9-A066-B795CB7D1D3C";

        //UBS Headphone Stand
        private const string MalHWIDSW20 = "USB_VID_041E_PID_30C2";// Must Match Driver INF
        /// <summary>
        /// Hardware IDs are matched with == and with string switch cases, which are ordinal and
        /// case-sensitive. An ID reported in another case, or with extra text after it, matches
        /// none of these constants and falls through to each method's default result.
        /// </summary>
        private const string MalHWIDSW10 = "USB_VID_041E_PID_30C5";// Must Match Driver INF
        private const string MalHWIDSW8 = "USB_VID_041E_PID_30C4";// Must Match Driver INF
        private const string MalHWIDSW15 = "USB_VID_041E_PID_30C6";// Must Match Driver INF
        private const string MalHWIDSW12 = "USB_VID_041E_PID_30C7";// Must Match Driver INF
        /// <summary>
        /// Unlike the private IDs around them, these are public, so other classes can compare
        /// against them directly.
        /// </summary>
        public const string MalHWIDIRoarGo = "USB_VID_041E_PID_30E3";// Must Match Driver INF
        public const string MalHWIDKratos2 = "USB_VID_041E_PID_30CA";// Must Match Driver INF
        public const string MalHWIDAvenger = "USB_VID_041E_PID_3247";// Must Match Driver INF
        //Appo
        public const string MalHWIDAppo = "USB_VID_041E_PID_3126";
        public const string MalHWIDCody = "USB_VID_041E_PID_3127";

        //UBS Regen Series
        private const string MalHWIDSilverbolt = "USB_VID_041E_PID_3229";// Must Match Driver INF
        private const string MalHWIDZetaWireless = "USB_VID_041E_PID_322A";// Must Match Driver INF
        private const string MalHWIDZetaWirelessLite = "USB_VID_041E_PID_3228";// Must Match Driver INF
        private const string MalHWIDZetaUSB = "USB_VID_041E_PID_3227";// Must Match Driver INF
        /// <summary>
        /// MalHWIDU2, MalHWIDU1 and MalHWIDU3C together make up the set that IsU3B20Device accepts.
        /// </summary>
        private const string MalHWIDU2 = "USB_VID_041E_PID_322C";// Must Match Driver INF
        private const string MalHWIDUoke = "USB_VID_041E_PID_322B";// Must Match Driver INF
        private const string MalHWIDC4 = "USB_VID_041E_PID_323D";// Must Match Driver INF
        private const string MalHWIDU3A = "USB_VID_041E_PID_323B";// Must Match Driver INF
        private const string MalHWIDU3B = "USB_VID_041E_PID_323E";// Must Match Driver INF
        private const string MalHWIDU3C = "USB_VID_041E_PID_323C";// Must Match Driver INF
        /// <summary>
        /// MalHWIDUMic is the one ID for which SupportMicrophoneMuteControl and the hardware-ID
        /// overload of SupportAppProfile return false.
        /// </summary>
        private const string MalHWIDUMic = "USB_VID_041E_PID_323F";// Must Match Driver INF
        private const string MalHWIDU1 = "USB_VID_041E_PID_323A";// Must Match Driver INF
        /// <summary>
        /// GetDeviceImageSource keys on this ID. GetDeviceLogo instead decides Vortex by the
        /// product ID and never looks at this ID.
        /// </summary>
        private const string MalHWIDVortex = "USB_VID_041E_PID_3241";// Must Match Driver INF
        //Blaster X
        public const string MalHWIDH7 = "USB_VID_041E_PID_3242";// Must Match Driver INF
        /// <summary>
        /// The two PS4 IDs sit beside their base IDs in SupportXPlusMode and map to the same image
        /// keys in GetProductLogo.
        /// </summary>
        public const string MalHWIDH7PS4 = "USB_VID_041E_PID_3248";// Must Match Driver INF
        public const string MalHWIDG5 = "USB_VID_041E_PID_3243";// Must Match Driver INF
        public const string MalHWIDG1 = "USB_VID_041E_PID_3245";// Must Match Driver INF
        public const string MalHWIDG1PS4 = "USB_VID_041E_PID_3249";// Must Match Driver INF
        /// <summary>
        /// Only GetProductLogo refers to this ID, under both the BlasterX and Ace2C product cases.
        /// </summary>
        private const string MalHWIDKratos1 = "USB_VID_0D8C_PID_0043";// Must Match Driver INF


        //PCIe Sound Card
        private const string MalHWIDMars = "HDAUDIO_VEN_10EC_DEV_0899_SUBSYS_11020041";// Must Match Driver INF

        //Support Product Modes Page
        public const string GA_iRoarGo = "UA-00000000-0";

        //Product Name
        public const string ShortNameiRoarGo = "IROAR GO";
        /// <summary>
        /// GetDeviceShortName returns only the first three of these short names, each chosen by a
        /// case-insensitive text match on the device name.
        /// </summary>
        public const string ShortNameKratos2 = "KRATOS S5";
        public const string ShortNameAvenger = "KATANA";

        public const string ShortNameAppo = "VANGUARD";
        public const string ShortNameCody = "SIEGE";

        //Firmware Update Application File Name 
        public const string FWiRoarGo = "IROARGO_FIRMWARE";
        /// <summary>
        /// These keys are returned by GetFirmwareUpdateID. An empty string from that method means
        /// no firmware ID is known for the hardware.
        /// </summary>
        public const string FWKratos2 = "KRATOSS5_FIRMWARE";
        public const string FWAvenger = "KATANA_FIRMWARE";
        public const string FWVanguard = "VANGUARD_FIRMWARE";
        public const string FWSiege = "SIEGE_FIRMWARE";

        //Software Update 
        public const string SWiRoarGo = "IROARGO";
        /// <summary>
        /// These keys are returned by GetSoftwareUpdateSubID; SWVanguardSiege is shared by two
        /// hardware IDs.
        /// </summary>
        public const string SWKratos2 = "KRATOSS5";
        public const string SWAvenger = "KATANA";
        public const string SWVanguardSiege = "VANGUARD_SIEGE";

        //To distinguish between SSHD Controller and Avenger (Both use same VID and PID)
        public const uint VID_TALRERIO = 0x041E;
        /// <summary>
        /// VID_TALRERIO matches the vendor part written in the USB hardware ID strings above. This
        /// separate value is for PCIe cards.
        /// </summary>
        public const uint VID_PCIE_TALRERIO = 0x1102;//Vendor ID for PCIe Card
        /// <summary>
        /// These are the numeric forms of the PIDs written into MalHWIDAppo and MalHWIDCody, for
        /// code that works with numbers instead of hardware ID strings.
        /// </summary>
        public const uint PID_APPO = 0x3126;
        public const uint PID_CODY = 0x3127;

        /// <summary>
        /// Holds the same product number as the one written in MalHWIDAvenger.
        /// </summary>
        public const uint Avenger = 0x3247;
        public const uint Draven = 0x0051;

        /* For StyleMapping.xml */
        public static string GetAppDataFolderName()
        {
            // The literal contains no slash, so Replace returns it unchanged. The call only
            // guarantees that no slash reaches a folder name built from this text.
            return "Sound Blaster Connect 2".Replace("/", "_");
        }

        /// <summary>
        /// Returns MalProductID directly. Methods below mix this call with direct reads of the
        /// field, and both give the same value.
        /// </summary>
        public static MalcolmProductID GetMalcolmProductID()
        {
            return MalProductID;
        }

        private static string CurrentAppGUID = "";

        /// <summary>
        /// These feature flags are read by the getters below. SetApplicationVariables assigns only
        /// VarUSBProduct, VarAdapterCentric, VarUIGeneration3, VarShowXFiBrand and
        /// VarShowWindowsMasterVolume. The other flags keep the initial values written here.
        /// </summary>
        private static bool VarHostBasedProduct = false;

        private static bool VarUSBProduct = false;

        private static bool VarMalcolmCardProduct = false;

        private static bool VarHeadsetProduct = false;

        private static bool VarAdapterCentric = false;

        private static bool VarUIGeneration2 = false;

        private static bool VarUIGeneration3 = false;

        private static bool VarShowXFiBrand = false;

        /// <summary>
        /// Starts true, so SupportWindowsMasterVolumeControl returns true until
        /// SetApplicationVariables runs. After that call it is true only for BlasterX and Ace2C.
        /// </summary>
        private static bool VarShowWindowsMasterVolume = true;

        public static string GetAppGUID()
        {
            return CurrentAppGUID;
        }
        /*============ Registered Product Information ====================*/

        //Product Information List Begin
        public static string GetSoftwareID()
        {
            // Builds the file name from Util.GetAppExeNameWithoutExt plus .dat. It looks for that
            // file in the application base directory rather than the current working directory.
            string strAppName = Util.GetAppExeNameWithoutExt() + ".dat";
            string strSoftwareIDFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strAppName);

            // A missing file returns an empty string without calling the INI reader. When the file
            // exists, the SoftwareID key in the General section is read with an empty default.
            if (File.Exists(strSoftwareIDFile))
            {
                string defaultValue = "";
                return Util.GetIniFileString(strSoftwareIDFile, "General", "SoftwareID", defaultValue);
            }
            return "";
        }

        /* When App Launched */
        public static void SetApplicationVariables()
        {
            // This must run before any getter that reads these flags, because until then the flags
            // hold their initial values. Four of the five assignments use the same
            // BlasterX-or-Ace2C test, and the fifth tests ESeries. With MalProductID at Apollo18,
            // all five flags become false.
            VarUSBProduct = MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C ? true : false;
            VarAdapterCentric = MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C ? true : false;
            VarUIGeneration3 = MalProductID == MalcolmProductID.ESeries;
            VarShowXFiBrand = MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C ? true : false;
            VarShowWindowsMasterVolume = MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C ? true : false;
        }
        
        public static bool IsTalrerioProduct()
        {
            // Depends on SetApplicationVariables having run, because VarUSBProduct is set only
            // there. VarMalcolmCardProduct keeps its initial value in this class.
            return VarUSBProduct || VarMalcolmCardProduct;
        }

        public static bool IsMalcolmCardProduct()
        {
            return VarMalcolmCardProduct;
        }

        public static bool IsUSBProduct()
        {
            return VarUSBProduct;
        }

        /* Used for determining which UI design to load (190-MONO or 380-STEREO wave) */
        public static bool IsU3B20Device(string AHardwareID)
        {
            // Exact string match against three IDs; any other ID, or null, gives false.
            return AHardwareID == MalHWIDU2 || AHardwareID == MalHWIDU1 || AHardwareID == MalHWIDU3C;
        }

        public static bool IsHeadsetProduct()
        {
            return VarHeadsetProduct;
        }

        public static bool IsAdapterCentric()
        {
            return VarAdapterCentric;
        }

        //For recording UI display
        public static bool IsRecordingCentric()
        {
            // Product-based checks like this one ignore hardware IDs and the Var flags. They give
            // the same answer before and after SetApplicationVariables.
            return MalProductID == MalcolmProductID.Uoke || MalProductID == MalcolmProductID.RSeries;
        }

        //For Endpoint Settings (Playback Default Device)
        public static bool SupportDualEndpoint()
        {
            return MalProductID == MalcolmProductID.Mercury || MalProductID == MalcolmProductID.ZxRi;
        }

        //For USB/PCIe in Driverless Mode
        public static bool SupportDriverlessMode()
        {
            // This also drives GetSoundCoreCLSID, which returns a CLSID only when this method
            // returns true.
            return MalProductID == MalcolmProductID.ESeries || MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.U1 || MalProductID == MalcolmProductID.Ace2C;
        }

        public static bool SaveHostProfile()
        {
            // SaveHostProfile, AllowEndpointFollowWindowsDefault and ShowMainWindowTitle all
            // return the same VarHostBasedProduct flag, so they always agree with each other.
            return VarHostBasedProduct;
        }

        /* When apply profile, load by hardwareID only */
        public static bool LoadFactoryProfileByHardwareID()
        {
            return MalProductID == MalcolmProductID.ESeries || MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C;
        }

        //Some Features To Support Windows Notifications
        public static bool AllowEndpointFollowWindowsDefault()
        {
            return VarHostBasedProduct;
        }

        //Get Skin Generation
        public static bool IsUIGeneration2()
        {
            return VarUIGeneration2;
        }

        public static bool IsUIGeneration3()
        {
            return VarUIGeneration3;
        }

        /* UIGeneration 2 */
        public static bool IsProfileUIGeneration2()
        {
            // This test is by product and applies to profiles only. It is separate from the
            // VarUIGeneration2 flag that IsUIGeneration2 reads.
            return MalProductID == MalcolmProductID.Zeta || MalProductID == MalcolmProductID.Vortex || MalProductID == MalcolmProductID.SBX50;
        }

        public static bool ShowXFiBrand()
        {
            return VarShowXFiBrand;
        }

        /* Mixer Page */
        public static bool SupportMixerPage()
        {
            // The tests run in order. A card product always gets the page, a USB product gets it
            // unless it is Ace or SBX50, and otherwise only Malcolm does. For example, for
            // BlasterX SetApplicationVariables sets VarUSBProduct, the Ace/SBX50 test fails, and
            // the result is true.
            if (VarMalcolmCardProduct)
                return true;

            else if (VarUSBProduct)
            {
                if (MalProductID == MalcolmProductID.Ace || MalProductID == MalcolmProductID.SBX50)
                    return false;
                else
                    return true;
            }

            else if (MalProductID == MalcolmProductID.Malcolm)
                return true;

            return false;
        }

        /* SBX THX Mixer Page */
        public static bool IsMixerControlOverflow(string AHardwareID)
        {
            // True only for MalHWIDU1 and MalHWIDU3C, the same pair that SupportAppProfileSync
            // accepts.
            return AHardwareID == MalHWIDU1 || AHardwareID == MalHWIDU3C;
        }

        public static bool SupportSoftwareInputMonitoring()
        {
            // The None value counts as supported here, as it does in SupportEncoder and
            // SupportJackSetupDialog.
            return (MalProductID == MalcolmProductID.Mercury) || (MalProductID == MalcolmProductID.Saturn) || 
                (MalProductID == MalcolmProductID.SaturnSBX) || (MalProductID == MalcolmProductID.ZxRi) || 
                (MalProductID == MalcolmProductID.Mars) || (MalProductID == MalcolmProductID.None) || 
                (MalProductID == MalcolmProductID.Malcolm);
        }

        public static bool SupportSoftwarePlayStereoMix()
        {
            return (MalProductID == MalcolmProductID.Mercury);
        }

        /* HID Mixer Page */
        public static bool SupportHIDMicrophoneBoost(string AHardwareID)
        {
            return AHardwareID == MalHWIDU1 || AHardwareID == MalHWIDU3C || AHardwareID == MalHWIDG5;
        }


        /* Blaster X Y3 Mixer Page */

        public static bool SupportXPlusMode(string AHardwareID)
        {
            return AHardwareID == MalHWIDH7 || AHardwareID == MalHWIDG1 || AHardwareID == MalHWIDH7PS4 || AHardwareID == MalHWIDG1PS4;
        }

        public static bool SupportEndpointBalanceControl()
        {
            // This is a negative test: every product except SW20 gets balance control, including
            // None.
            return (MalProductID != MalcolmProductID.SW20);
        }

        public static bool SupportMicrophoneBalanceControl()
        {
            // Every product except Zeta and U2 returns true.
            return (MalProductID != MalcolmProductID.Zeta && MalProductID != MalcolmProductID.U2);
        }

        public static bool SupportMicrophoneMuteControl(string AHardwareID)
        {
            // A null or unknown ID returns true, because only the exact MalHWIDUMic string is
            // excluded.
            return (AHardwareID != MalHWIDUMic);
        }

        public static bool SupportWindowsMasterVolumeControl()
        {
            return VarShowWindowsMasterVolume;
        }

        /* Product Page */
        public static bool ShowProductPage()
        {
            // Uses the same Ace/SBX50 exclusion as the USB branch of SupportMixerPage, but applies
            // it to every product.
            return !(MalProductID == MalcolmProductID.Ace || MalProductID == MalcolmProductID.SBX50);
        }

        /* Show Application Title in MainWindow */
        /* show the physical device name */
        public static bool ShowMainWindowTitle()
        {
            return VarHostBasedProduct;
        }

        public static bool ShowNoiseReductionLogo() {
            return (MalProductID == MalcolmProductID.SW20) || (MalProductID == MalcolmProductID.Zeta);
        }

        /* Product Specifics */

        public static ImageSource GetResourceImageBrush(string ResName)
        {
            ImageSource resBackgrd = null;
            try
            {
                // FindResource throws when the key is missing, and the cast throws when the
                // resource is not an ImageSource. Both exceptions are swallowed here, so every
                // image helper in this class can return null and callers must handle that.
                resBackgrd = (ImageSource)Application.Current.FindResource(ResName);
            }
            catch
            {
            }
            return resBackgrd;
        }

        public static ImageSource GetMiniViewLogo()
        {
            ImageSource resBackgrd;
            // Only Apollo8 and Apollo18 have their own logo keys; every other product uses
            // AppLogoSB.
            switch (MalProductID)
            {
                case MalcolmProductID.Apollo8:
                    resBackgrd = GetResourceImageBrush("AppLogoTHX");
                    break;
                case MalcolmProductID.Apollo18:
                    resBackgrd = GetResourceImageBrush("AppLogoTHXPro");
                    break;
                default:
                    resBackgrd = GetResourceImageBrush("AppLogoSB");
                    break;
            }
            return resBackgrd;
        }

        public static string GetLicenseID()
        {
            switch (MalProductID)
            {
                case MalcolmProductID.HunterAnalog:
                    return HALicenseID;
                default:
                    return "";
            }
        }

        /* NotifyIcon */
        public static string GetNotifyIconFilename()
        {
            // These are resource names for tray icons. An empty string means no product-specific
            // icon is given.
            switch (MalProductID)
            {
                case MalcolmProductID.ESeries:
                    return "Malcolm.Skins.ProjectIcon.NotifyIcon_ESeries.ico";
                case MalcolmProductID.MB5:
                    return "Malcolm.Skins.ProjectIcon.NotifyIcon_MB5.ico";
                default:
                    return "";
            }
        }

        //On MainWindow's TitleBar
        public static string GetAppTitleLogoStyleName()
        {
            // Generation 3 is checked first, so if both UI generation flags were true the
            // generation 3 logo would win. VarUIGeneration3 is set only by
            // SetApplicationVariables, so before that call this falls through to the generation 2
            // check.
            if (IsUIGeneration3())
            {
                MalcolmProductID pid = MalProductID;
                switch (pid)
                {
                    case MalcolmProductID.U1:
                        return "ImageStyleTitleLogoSBDigamma";
                    default:
                        return "ImageStyleTitleLogoSBEpsilon";
                }
            }
            else if (IsUIGeneration2())
            {
                MalcolmProductID pid = MalProductID;
                switch (pid)
                {
                    case MalcolmProductID.SW20:
                        return "ImageStyleTitleLogoSW20";
                    default:
                        return "ImageStyleTitleLogoSBGamma";
                }
            }
            return "ImageStyleTitleLogoSB";
        }

        //When toggling MainWindow
        public static bool CanToggleToMiniView()
        {
            // With MalProductID at Apollo18, this returns true.
            return (MalProductID == MalcolmProductID.Apollo18 || MalProductID == MalcolmProductID.Apollo8 || 
                MalProductID == MalcolmProductID.Malcolm);
        }

        /* Encoder Page */
        public static bool SupportEncoder()
        {
            return (MalProductID == MalcolmProductID.Mercury || MalProductID == MalcolmProductID.Saturn ||
                MalProductID == MalcolmProductID.SaturnSBX || MalProductID == MalcolmProductID.None ||
                MalProductID == MalcolmProductID.Malcolm);
        }


        //Support SaveAM from XAudio
        public static bool IncludeXAudioWorkaround()
        {
            return MalProductID == MalcolmProductID.U2;
        }

        /* For Jack Settings */

        public static bool SupportJackSetupDialog()
        {
            return (MalProductID == MalcolmProductID.SBReconi || MalProductID == MalcolmProductID.SBReconiSBX || 
                MalProductID == MalcolmProductID.ZxRi || MalProductID == MalcolmProductID.None || 
                MalProductID == MalcolmProductID.Malcolm);
        }

        public static bool LaunchSpeakerCalibrator()
        {
            return MalProductID == MalcolmProductID.Mercury;
        }

        //SB ERA
        public static bool SupportSBGamingPage()
        {
            if (MalProductID == MalcolmProductID.Apollo28)
                return true;
            else
                return false;
        }

        //Profile Page
        public static bool AllowImportExportProfile()
        {
            // Any product that is not host based may import and export profiles, and MB5 may do so
            // even when host based. With VarHostBasedProduct at its initial false, this returns
            // true for every product.
            if (!VarHostBasedProduct || MalProductID == MalcolmProductID.MB5)
                return true;
            else
                return false;
        }

        public static bool SupportAppProfile()
        {
            // This overload uses the product and the UI generation 2 flag. The overload below
            // checks only the hardware ID, so a caller that needs both answers must call both.
            return !(MalProductID == MalcolmProductID.Uoke || VarUIGeneration2);
        }

        public static bool SupportAppProfile(string AHardwareID)
        {
            return (AHardwareID != MalHWIDUMic);
        }

        public static bool SupportAppProfileSync(string AHardwareID)
        {
            return (AHardwareID == MalHWIDU1 || AHardwareID == MalHWIDU3C);
        }

        public static bool SupportHybridProfileUI()
        {
            // Product-level switch for the hybrid profile UI. SupportHybridProfile below narrows
            // it per device to the G5 and Avenger IDs.
            return (MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C);
        }

        public static bool SupportHybridProfile(string AHardwareID)
        {
            return (AHardwareID == MalHWIDG5 || AHardwareID == MalHWIDAvenger);
        }

        public static bool HasScratchSlotInFWProfile(string AHardwareID)
        {
            // HasScratchSlotInFWProfile and SupportAddProfile both return true only for
            // MalHWIDAvenger.
            return AHardwareID == MalHWIDAvenger;
        }

        public static bool SupportAddProfile(string AHardwareID)
        {
            return AHardwareID == MalHWIDAvenger;
        }

        public static bool AlwaysShowScoutMode(string AHardwareID)
        {
            // Ignores the hardware ID and always returns false; GroupEQInSBXPanel does the same.
            return false;
        }

        public static MalcolmControlID GetMasterOnOffControlID(string AHardwareID)
        {
            // The G5 and Avenger IDs get MalcolmControlID.THXMasterOnOff. Every other ID,
            // including null or unknown ones, gets SBXMasterOnOff.
            if (AHardwareID == MalHWIDG5 || AHardwareID == MalHWIDAvenger)
                return MalcolmControlID.THXMasterOnOff;
            else
                return MalcolmControlID.SBXMasterOnOff;
        }

        //Some Modes Does not Support Direct Control 
        public static bool IsDirectHIDControlSupported(string AHardwareID)
        {
            return AHardwareID == MalHWIDIRoarGo || AHardwareID == MalHWIDKratos2 || AHardwareID == MalHWIDAvenger;
        }

        public static bool GroupEQInSBXPanel(string AHardwareID)
        {
            return false;
        }

        public static bool IsHWMicMonitoring(string AHardwareID)
        {
            return AHardwareID == MalHWIDAvenger;
        }

        public static bool ShowDashboardDialNumber(string AHardwareID)
        {
            return AHardwareID == MalHWIDIRoarGo;
        }

        public static bool UseModeSliderForSBX(string AHardwareID)
        {
            return AHardwareID == MalHWIDKratos2 || AHardwareID == MalHWIDAvenger;
        }

        public static bool CheckMicTestTurnOffSBX()
        {
            return MalProductID == MalcolmProductID.Zeta;
        }

        /* WASAPI Communication Devices Exclude Zeta and BlasterXHeadphone */
        public static bool CheckMicTestTurnOffAEC(string AHardwareID)
        {
            // Only the Zeta USB and Wireless Lite IDs match; MalHWIDZetaWireless is not in this
            // set.
            return AHardwareID == MalHWIDZetaUSB || AHardwareID == MalHWIDZetaWirelessLite;
        }

        public static bool ShowActiveModeLabel()
        {
            return (MalProductID == MalcolmProductID.Uoke);
        }

        //Product Logo (Image Brush)
        public static ImageSource GetProductLogo(string AHardwareID)
        {
            Util.PrintDebug("Product Logo: " + AHardwareID);
            // Picks by product first, then by hardware ID within products that have several
            // devices. Cases that break out of the switch reach the final return null, for example
            // U2 with any ID other than MalHWIDU2. With MalProductID at Apollo18 no case matches,
            // so the result is null after the debug line is printed.
            switch (MalProductID)
            {
                case MalcolmProductID.U2:
                    if (AHardwareID == MalHWIDU2)
                        return GetResourceImageBrush("ImageProductU2");
                    break;
                case MalcolmProductID.Uoke:
                    return GetResourceImageBrush("ImageProductUoke");
                case MalcolmProductID.Mars:
                    return GetResourceImageBrush("ImageProductMars");
                case MalcolmProductID.ESeries:
                    // Only the U3A, U3B and U3C IDs have images under ESeries; other IDs break out
                    // to the null return.
                    switch (AHardwareID)
                    {
                        case MalHWIDU3A:
                            return GetResourceImageBrush("ImageProductE1");
                        case MalHWIDU3B:
                            return GetResourceImageBrush("ImageProductE3");
                        case MalHWIDU3C:
                            return GetResourceImageBrush("ImageProductE5");
                    }
                    break;
                case MalcolmProductID.RSeries:
                    if (AHardwareID == MalHWIDUMic)
                        return GetResourceImageBrush("ImageProductR1");
                    break;
                case MalcolmProductID.BlasterX:
                    // MalHWIDH7PS4 and MalHWIDG1PS4 reuse the image keys of their base IDs. For
                    // example, MalHWIDH7PS4 gives ImageProductH7.
                    switch (AHardwareID)
                    {
                        case MalHWIDH7:
                            return GetResourceImageBrush("ImageProductH7");
                        case MalHWIDG1:
                            return GetResourceImageBrush("ImageProductG1");
                        case MalHWIDH7PS4:
                            return GetResourceImageBrush("ImageProductH7");
                        case MalHWIDG1PS4:
                            return GetResourceImageBrush("ImageProductG1");
                        case MalHWIDG5:
                            return GetResourceImageBrush("ImageProductG5");
                        case MalHWIDKratos1:
                            return GetResourceImageBrush("ImageProductKratos1");
                        case MalHWIDKratos2:
                            return GetResourceImageBrush("ImageProductKratos2");
                    }
                    break;
                case MalcolmProductID.Ace2C:
                    // Uses the same ID-to-image mapping as the BlasterX case above.
                    switch (AHardwareID)
                    {
                        case MalHWIDH7:
                            return GetResourceImageBrush("ImageProductH7");
                        case MalHWIDG1:
                            return GetResourceImageBrush("ImageProductG1");
                        case MalHWIDH7PS4:
                            return GetResourceImageBrush("ImageProductH7");
                        case MalHWIDG1PS4:
                            return GetResourceImageBrush("ImageProductG1");
                        case MalHWIDG5:
                            return GetResourceImageBrush("ImageProductG5");
                        case MalHWIDKratos1:
                            return GetResourceImageBrush("ImageProductKratos1");
                        case MalHWIDKratos2:
                            return GetResourceImageBrush("ImageProductKratos2");
                    }
                    break;
                case MalcolmProductID.C4:
                    return GetResourceImageBrush("ImageProductC4");
                case MalcolmProductID.U1:
                    return GetResourceImageBrush("ImageProductU1");
                case MalcolmProductID.ZxRi:
                    return null;//product page's buttons need to be centered
            }
            return null;
        }


        public static ImageSource GetDeviceLogo(string AHardwareID)
        {
            Util.PrintDebug("Device Logo: " + AHardwareID);
            // The product checks run before the hardware ID switch, so for Ace, SBX50 and Vortex
            // the passed ID is ignored.
            if (MalProductID == MalcolmProductID.Ace)
                return GetResourceImageBrush("ImageProductAce");

            if (MalProductID == MalcolmProductID.SBX50)
                return null; //do not show logo anymore

            if (MalProductID == MalcolmProductID.Vortex)
                return GetResourceImageBrush("ImageProductVortex");

            // Only the SW, Zeta and Silverbolt IDs have logos here. Anything else, including a
            // null ID, falls to the null return.
            switch (AHardwareID)
            {
                case MalHWIDSW20:
                    return GetResourceImageBrush("ImageProductSW20");
                case MalHWIDSW10:
                    return GetResourceImageBrush("ImageProductSW10");
                case MalHWIDSW8:
                    return GetResourceImageBrush("ImageProductSW8");
                case MalHWIDSW15:
                    return GetResourceImageBrush("ImageProductSW15");
                case MalHWIDSW12:
                    return GetResourceImageBrush("ImageProductSW12");
                case MalHWIDZetaUSB:
                    return GetResourceImageBrush("ImageProductZetaUSB");
                case MalHWIDZetaWirelessLite:
                    return GetResourceImageBrush("ImageProductZetaWirelessLite");
                case MalHWIDZetaWireless:
                    return GetResourceImageBrush("ImageProductZetaWireless");
                case MalHWIDSilverbolt:
                    return GetResourceImageBrush("ImageProductSilverbolt");
            }
            return null;
        }
        
        //Device Image
        public static ImageSource GetDeviceImageSource(string AHardwareID)
        {
            // Unlike GetDeviceLogo, this method has no product checks and includes MalHWIDVortex.
            // Unknown IDs give null.
            switch (AHardwareID)
            {
                case MalHWIDSW20:
                    return GetResourceImageBrush("ImageSW20");
                case MalHWIDSW10:
                    return GetResourceImageBrush("ImageSW10");
                case MalHWIDSW8:
                    return GetResourceImageBrush("ImageSW8");
                case MalHWIDSW15:
                    return GetResourceImageBrush("ImageSW15");
                case MalHWIDSW12:
                    return GetResourceImageBrush("ImageSW12");
                case MalHWIDSilverbolt:
                    return GetResourceImageBrush("ImageSilverbolt");
                case MalHWIDZetaWireless:
                    return GetResourceImageBrush("ImageZetaWireless");
                case MalHWIDZetaWirelessLite:
                    return GetResourceImageBrush("ImageZetaWirelessLite");
                case MalHWIDZetaUSB:
                    return GetResourceImageBrush("ImageZetaUSB");
                case MalHWIDVortex:
                    return GetResourceImageBrush("ImageVortex");
            }
            return null;
        }

        /* A temporary workaround for SoundCore (U3、U7、E-Series) with DriverLess */

        public static string GetSoundCoreCLSID()
        {
            // The CLSID is returned as a braced string. Products without driverless support get an
            // empty string.
            if (SupportDriverlessMode())
                return "{495E4C24-85ED-4f19-885E-C2D01D7EA26C}";
            return "";
        }

        //Main Window's Speaker/Headphone Toggle button
        public static bool ShowSpeakerHeadphoneToggleOnMainWindow()
        {
            return MalProductID == MalcolmProductID.U1 || MalProductID == MalcolmProductID.ZxRi ? true : false;
        }

        public static bool AlwaysShowSpeakerSize()
        {
            if (GetMalcolmProductID() == MalcolmProductID.U1)
                return true;
            return false;
        }

        public static bool AlwaysShowOptionalSpeakers()
        {
            if (GetMalcolmProductID() == MalcolmProductID.U1)
                return true;
            return false;
        }

        //Desktop Shortcut Feature
        public static bool SupportDesktopShortcut()
        {
            if (GetMalcolmProductID() == MalcolmProductID.U1)
                return true;
            return false;
        }

        public static string GetShortcutIconFilename()
        {
            if (GetMalcolmProductID() == MalcolmProductID.U1)
                return "X7Profile.ico";
            return "";
        }

        //Setup Wizard Dialog
        public static bool IsUseSetupWizard()
        {
            if (GetMalcolmProductID() == MalcolmProductID.U1)
                return true;
            return false;
        }

        public static bool IsUsePngForProfileAvatar()
        {
            // Uses the same five-product set as IsUseUpperCaseForMenuText below.
            if (GetMalcolmProductID() == MalcolmProductID.MB5
                || GetMalcolmProductID() == MalcolmProductID.HunterAnalog || GetMalcolmProductID() == MalcolmProductID.HunterUSB 
                || GetMalcolmProductID() == MalcolmProductID.BlasterX || GetMalcolmProductID() == MalcolmProductID.Ace2C)
                return true;
            return false;
        }

        public static bool IsUseUpperCaseForMenuText()
        {
            if (GetMalcolmProductID() == MalcolmProductID.MB5
                || GetMalcolmProductID() == MalcolmProductID.HunterAnalog || GetMalcolmProductID() == MalcolmProductID.HunterUSB 
                || GetMalcolmProductID() == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C)
                return true;

            return false;
        }

        public static bool IsUseMB5UIBase()
        {
            if (GetMalcolmProductID() == MalcolmProductID.BlasterX || GetMalcolmProductID() == MalcolmProductID.Ace2C)
                return true;
            return false;
        }

        public static bool IsSupportSoftwareUpdate()
        {
            // Software update support is decided per product. GetFirmwareUpdateID and
            // GetSoftwareUpdateSubID, by contrast, work per hardware ID.
            if (GetMalcolmProductID() == MalcolmProductID.HunterAnalog || GetMalcolmProductID() == MalcolmProductID.BlasterX || GetMalcolmProductID() == MalcolmProductID.Ace2C)
                return true;

            return false;
        }

        private static string GetAppID()
        {
            switch (MalProductID)
            {
                case MalcolmProductID.ESeries:
                    return MalAppIDESeries;
                case MalcolmProductID.BlasterX:
                    return MalAppIDBlasterX;
                case MalcolmProductID.Ace2C:
                    return MalAppIDAce2C;
                default:
                    return MalAppIDMalcolm;
            }
        }
        
        private static string GetDebugTrackerID()
        {
            string defaultValue = "";
            // Util.GetProjectIniFlag fills defaultValue through ref. That value is returned only
            // when the call returns true; otherwise the result is an empty string.
            if (Util.GetProjectIniFlag("Debug", "TrackerID", "", ref defaultValue))
                return defaultValue;
            return "";
        }

        /* General For Firmware or Software Update Checking */
        public static string GetFirmwareUpdateID(string AStrHardwareID)
        {
            // An unknown, empty or null ID leaves the initial empty string, which is returned as
            // is. For example, MalHWIDCody gives FWSiege.
            string strCheckingID = "";
            if (AStrHardwareID == MalHWIDIRoarGo)
                strCheckingID = FWiRoarGo;
            else if (AStrHardwareID == MalHWIDKratos2)
                strCheckingID = FWKratos2;
            else if (AStrHardwareID == MalHWIDAvenger)
               strCheckingID = FWAvenger;
            else if (AStrHardwareID == MalHWIDAppo)
                strCheckingID = FWVanguard;
            else if (AStrHardwareID == MalHWIDCody)
                strCheckingID = FWSiege;

            return strCheckingID;
        }

        public static string GetSoftwareUpdateSubID(string AStrHardwareID)
        {
            string strSubID = "";
            // Appo and Cody both map to SWVanguardSiege here, while GetFirmwareUpdateID gives them
            // different IDs.
            if (AStrHardwareID == MalHWIDIRoarGo)
                strSubID = SWiRoarGo;
            else if (AStrHardwareID == MalHWIDKratos2)
                strSubID = SWKratos2;
            else if (AStrHardwareID == MalHWIDAvenger)
                strSubID = SWAvenger;
            else if (AStrHardwareID == MalHWIDAppo || AStrHardwareID == MalHWIDCody)
                strSubID = SWVanguardSiege;

            return strSubID;
        }

        /* Default MainWindow Background */
        private static void GetMainWinBackground(ThemeColor AColor, ref string AStrBackground, ref double AOpacity)
        {
            // Both outputs are written on every path, so the caller's prior values are always
            // overwritten. Green uses 0.8 opacity, and any color other than Black or Green falls
            // back to the black background at full opacity.
            switch (AColor)
            {
                case ThemeColor.Black:
                    AStrBackground = "ImageBkgndDefaultBlack";
                    AOpacity = 1.0;
                    break;
                case ThemeColor.Green:
                    AStrBackground = "ImageBkgndAvengerGreen";
                    AOpacity = 0.8;
                    break;
                default:
                    AStrBackground = "ImageBkgndDefaultBlack";
                    AOpacity = 1.0;
                    break;
            }
        }

        public static bool IfContains(string source, string toCheck, StringComparison comp)
        {
                      
            // Empty search text counts as found, in line with IndexOf returning 0 for an empty
            // value. For example, IfContains("abc", "", ...) is true and IfContains(null, "x",
            // ...) is false.
            if (string.IsNullOrEmpty(toCheck))
            {
                return true;
            }
            // This is checked after the empty-search test, so a null source with an empty search
            // still returns true.
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }
            // comp decides how case is handled; GetDeviceShortName passes OrdinalIgnoreCase.
            return source.IndexOf(toCheck, comp) >= 0;
        }

        /* Band Changing for ShortName*/
        public static string GetDeviceShortName(string AStrDeviceID)
        {            

            // Starts as the input, so a name that matches no rule comes back unchanged. A null
            // name also returns null, because IfContains returns false for a null source.
            string strShortName = AStrDeviceID;            

            // Order matters. Specific product names are checked before the generic "Talrerio "
            // prefix rule, so a matching device gets its fixed short name. For example, "Talrerio
            // iRoar Go" becomes "IROAR GO".
            if (IfContains(AStrDeviceID, "Talrerio iRoar Go",StringComparison.OrdinalIgnoreCase)){
                strShortName = ProductInfo.ShortNameiRoarGo;}

            else if (IfContains(AStrDeviceID, "Sound BlasterX Kratos S5", StringComparison.OrdinalIgnoreCase)){
                strShortName = ProductInfo.ShortNameKratos2;}

            else if (IfContains(AStrDeviceID,"Sound BlasterX Avenger", StringComparison.OrdinalIgnoreCase) || IfContains(AStrDeviceID,"Sound BlasterX KATANA", StringComparison.OrdinalIgnoreCase)){
                // Either of the two name texts in this test maps to ShortNameAvenger.
                strShortName = ProductInfo.ShortNameAvenger;}

            else if (IfContains(AStrDeviceID, "Talrerio ", StringComparison.OrdinalIgnoreCase)){
                // Replace is case sensitive, but the contains test is not. So a name like "TALRERIO
                // Foo" passes the test and comes back unchanged.
                strShortName = AStrDeviceID.Replace("Talrerio ", "");}         

            return strShortName;
        }

        //Product ID
        public static void SetHardwareID(string strAHwID)
        {
            // Overwrites the shared public field with no checks. The logo and capability methods
            // in this class take hardware IDs as arguments and do not read this field.
            mStrProdHWID = strAHwID;
        }
    }   
}
