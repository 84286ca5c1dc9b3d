/*
 * Central table of product-specific behaviour. Most methods answer a yes/no or lookup question
 * from one of two sources: the static MalProductID, which selects which product build the binary
 * acts as, or a hardware ID string passed in by the caller. Hardware IDs are matched by exact,
 * case-sensitive string equality against the USB and HD-audio ID constants, and IDs that match
 * nothing take each method's fall-through result. A group of private static flags caches traits
 * derived from MalProductID, and SetApplicationVariables must run before the getters that read
 * those flags, or they report their initial values. Image lookups all go through
 * GetResourceImageBrush, which resolves WPF application resources and turns any failure into null,
 * while the name helpers convert between full device names and dashboard short names by
 * case-insensitive substring matching.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;

using Talrerio.Platform.Storage;

using ZalnoBex.MB;
using ZalnoBex.UI.Framework;

namespace ZalnoBex.SBConV1.Library
{
	/// <summary>
	/// Every member is static, so the class works as one process-wide table with no instance state;
	/// callers use ProductInfo.X directly.
	/// </summary>
	public class ProductInfo
	{
		/// <summary>
		/// Returned by GetLicenseID only when the product is HunterAnalog; every other product gets
		/// an empty string there.
		/// </summary>
		private const string HALicenseID = "LICENSE_ID_PLACEHOLDER";

		/// <summary>
		/// The field that most checks below test. It starts as Apollo18, and both the per-product
		/// answers and the flags set by SetApplicationVariables read it, so changing it changes the
		/// whole set of reported features.
		/// </summary>
		private static MalcolmProductID MalProductID = MalcolmProductID.Apollo18;

		//Application GUIDs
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
		//SBX50:
		private const string MalAppGUIDSBX50 = "DE599F96-0004-43DE-9E42-C1CAE20954BF";
		//Vortex:
		private const string MalAppGUIDVortex = "EF9A00F8-B52A-4CCB-92A6-76F020A923B8";
		//ZxRi:
		private const string MalAppGUIDZxRi = "E1911E91-1876-4AFF-BB37-918E88A39B85";
		//MalcolmBase.
		private const string MalAppGUIDMB5 = "2C6FE110-DD6B-43fe-B9C0-D0352401FE6F";
		//HA
		private const string MalAppGUIDHunterAnalog = "69A95BEB-D546-4cf8-BDA4-57C396745987";
		//HU
		private const string MalAppGUIDHunterUSB = "BB5C7E6E-D2D2-4A6C-9E54-118201456D0C";
		//Apollo8
		private const string MalAppGUIDApollo8 = "3E430A04-F545-4F3D-BCB4-400F8525FC1D";
		//Apollo18
		private const string MalAppGUIDApollo18 = "4E6AA291-AB2B-48CC-BDD5-051C7534DDD7";
		//Apollo28
		private const string MalAppGUIDApollo28 = "DC2544CA-5537-4DF3-8BAD-C4B3A7751698";
		//Malcolm
		private const string MalAppGUIDMalcolm = "A6FEC909-56E7-42E9-A066-B795CB7D1D3C";

		//USB Hardware GUID
		private const string MalHWIDSW20 = "USB_VID_041E_PID_30C2";
		/// <summary>
		/// Hardware IDs use the USB_VID_xxxx_PID_yyyy form and are compared with ==, which is
		/// ordinal and case-sensitive, so a caller must pass the same upper-case hex digits to get
		/// a match.
		/// </summary>
		private const string MalHWIDSW10 = "USB_VID_041E_PID_30C5";
		private const string MalHWIDSW8 = "USB_VID_041E_PID_30C4";
		private const string MalHWIDSW15 = "USB_VID_041E_PID_30C6";
		private const string MalHWIDSW12 = "USB_VID_041E_PID_30C7";

		//HW ID for BlasterX
		public const string MalHWIDIRoarGo = "USB_VID_041E_PID_30E3";
		/// <summary>
		/// Because these are compile-time constants, they can serve as case labels in
		/// GetProductLogo as well as keys in the firmware and software update lookups.
		/// </summary>
		public const string MalHWIDKratos2 = "USB_VID_041E_PID_30CA";
		public const string MalHWIDAvenger = "USB_VID_041E_PID_3247";

		//HW ID for Vanguard
		public const string MalHWIDAppo = "USB_VID_041E_PID_3126";
		public const string MalHWIDAppoGer = "USB_VID_041E_PID_3128";
		public const string MalHWIDAppoNor = "USB_VID_041E_PID_3129";


		//HW ID for Siege
		public const string MalHWIDCody = "USB_VID_041E_PID_3127";

		private const string MalHWIDSilverbolt = "USB_VID_041E_PID_3229";
		private const string MalHWIDZetaWireless = "USB_VID_041E_PID_322A";
		private const string MalHWIDZetaWirelessLite = "USB_VID_041E_PID_3228";
		private const string MalHWIDZetaUSB = "USB_VID_041E_PID_3227";

		/// <summary>
		/// The U-series IDs drive per-device checks such as IsU3B20Device, IsMixerControlOverflow,
		/// SupportHIDMicrophoneBoost and SupportAppProfileSync, and they pick the E-Series logo in
		/// GetProductLogo.
		/// </summary>
		private const string MalHWIDU2 = "USB_VID_041E_PID_322C";
		private const string MalHWIDUoke = "USB_VID_041E_PID_322B";
		private const string MalHWIDC4 = "USB_VID_041E_PID_323D";
		private const string MalHWIDU3A = "USB_VID_041E_PID_323B";
		private const string MalHWIDU3B = "USB_VID_041E_PID_323E";
		private const string MalHWIDU3C = "USB_VID_041E_PID_323C";
		private const string MalHWIDUMic = "USB_VID_041E_PID_323F";
		private const string MalHWIDU1 = "USB_VID_041E_PID_323A";
		
		private const string MalHWIDVortex = "USB_VID_041E_PID_3241";

		//SBX Hardware GUID
		public const string MalHWIDH7 = "USB_VID_041E_PID_3242";
		/// <summary>
		/// The PS4 variants share their base models' behaviour: SupportXPlusMode accepts them
		/// alongside H7 and G1, and GetProductLogo maps H7PS4 to the H7 image and G1PS4 to the G1
		/// image.
		/// </summary>
		public const string MalHWIDH7PS4 = "USB_VID_041E_PID_3248";
		public const string MalHWIDG5 = "USB_VID_041E_PID_3243";
		public const string MalHWIDG1 = "USB_VID_041E_PID_3245";
		public const string MalHWIDG1PS4 = "USB_VID_041E_PID_3249";
		private const string MalHWIDKratos1 = "USB_VID_0D8C_PID_0043";

		//ZxRi HWID
		private const string MalHWIDMars = "HDAUDIO_VEN_10EC_DEV_0899_SUBSYS_11020041";

		//Enable GA tracking for iRoarGo
		public const string GA_iRoarGo = "UA-00000000-0";
		/// <summary>
		/// GetDeviceShortName returns these short names and GetDeviceLongName matches them back as
		/// substrings, so none of them may contain another or the reverse lookup would pick the
		/// wrong product.
		/// </summary>
		public const string ShortNameiRoarGo = "IROAR GO";
		public const string ShortNameKratos2 = "KRATOS S5";
		public const string ShortNameAvenger = "KATANA";
		public const string ShortNameAppo = "VANGUARD";
		public const string ShortNameCody = "SIEGE";

		//KATANA-10: Installer update
		public const string FWiRoarGo = "IROARGO_FIRMWARE";
		/// <summary>
		/// Firmware update keys returned by GetFirmwareUpdateID; each Vanguard regional variant has
		/// a key of its own.
		/// </summary>
		public const string FWKratos2 = "KRATOSS5_FIRMWARE";
		public const string FWAvenger = "KATANA_FIRMWARE";
		public const string FWVanguard = "VANGUARD_FIRMWARE";
		public const string FWVanguardGer = "VANGUARD_GER_FIRMWARE";
		public const string FWVanguardNor = "VANGUARD_NOR_FIRMWARE";
		public const string FWSiege = "SIEGE_FIRMWARE";

		//SOFTWARE Update
		public const string SWiRoarGo = "IROARGO";
		/// <summary>
		/// Software update keys returned by GetSoftwareUpdateSubID; unlike the firmware keys, the
		/// three Vanguard IDs and Siege all share the one VANGUARD_SIEGE key.
		/// </summary>
		public const string SWKratos2 = "KRATOSS5";
		public const string SWAvenger = "KATANA";
		public const string SWVanguardSiege = "VANGUARD_SIEGE";

		/// <summary>
		/// Written by SetHardwareID. Being public and static, it holds a single ID for the whole
		/// process, and the last call wins.
		/// </summary>
		public static string mStrProdHWID = "";

		/// <summary>
		/// Returned unchanged by GetAppGUID; it starts as an empty string.
		/// </summary>
		private static string CurrentAppGUID = "";
		/// <summary>
		/// Cached product traits. Only SetApplicationVariables writes any of these flags, and it
		/// writes only the USB, adapter-centric, UI generation 3, X-Fi brand and master-volume
		/// ones.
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
		/// Starts true, so SupportWindowsMasterVolumeControl reports true until
		/// SetApplicationVariables runs; for Apollo18 that call turns it to false.
		/// </summary>
		private static bool VarShowWindowsMasterVolume = true;

		/// <summary>
		/// Numeric forms of IDs that also appear in the hardware ID strings; for example,
		/// PID_Avenger 0x3247 matches the PID_3247 segment of MalHWIDAvenger.
		/// </summary>
		public const uint VID_TALRERIO = 0x041e;
		public const uint PID_Kratos2 = 0x30ca;
		public const uint PID_Avenger = 0x3247;
		public const uint PID_APPO = 0x3126;
		public const uint PID_CODY = 0x3127;
		public const uint PID_APPO_GER = 0x3128;
		public const uint PID_APPO_NOR = 0x3129;
		public const uint PID_iRoarGo = 0x30e3;

		/// <summary>
		/// Replacing '/' with '_' keeps the result usable as a single folder name; for this
		/// literal, nothing is replaced.
		/// </summary>
		public static string GetAppDataFolderName()
		{
			return "Sound Blaster Connect 2".Replace("/", "_");
		}
		public static MalcolmProductID GetMalcolmProductID()
		{
			return MalProductID;
		}

		/// <summary>
		/// Maps the product to a display name. Any product not listed, including the Apollo18 start
		/// value, gets the MalAppIDMalcolm name.
		/// </summary>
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

		/// <summary>
		/// These are declared after GetAppID, which still works because static field initialisers
		/// run before any of the fields is read.
		/// </summary>
		private static string MalAppIDAce2C = "Sound Blaster Connect";
		private static string MalAppIDBlasterX = "BlasterX Acoustic Engine Pro";
		private static string MalAppIDMalcolm = "Malcolm Audio Control Panel";
		private static string MalAppIDESeries = "Sound Blaster E-Series Control Panel";

		/// <summary>
		/// Returns the Debug/TrackerID INI value only when Util.GetProjectIniFlag reports success.
		/// When it returns false, whatever it left in the ref variable is discarded and an empty
		/// string is returned.
		/// </summary>
		private static string GetDebugTrackerID()
		{
			string DebugTrackerID = "";
			if (Util.GetProjectIniFlag("Debug", "TrackerID", "", ref DebugTrackerID))
				return DebugTrackerID;

			return "";
		}

		public static string GetAppGUID()
		{
			return CurrentAppGUID;
		}

		/// <summary>
		/// A linear chain of exact comparisons in which the first equal constant wins. An unknown
		/// or null ID yields an empty string; for example, MalHWIDAppoGer gives
		/// VANGUARD_GER_FIRMWARE.
		/// </summary>
		public static string GetFirmwareUpdateID(string AStrHardwareID)
		{
			string StrXMLName = "";

			if (AStrHardwareID == MalHWIDIRoarGo)
				StrXMLName = FWiRoarGo;
			else if (AStrHardwareID == MalHWIDKratos2)
				StrXMLName = FWKratos2;
			else if (AStrHardwareID == MalHWIDAvenger)
				StrXMLName = FWAvenger;
			else if (AStrHardwareID == MalHWIDAppo)
				StrXMLName = FWVanguard;
			else if (AStrHardwareID == MalHWIDAppoGer)
				StrXMLName = FWVanguardGer;
			else if (AStrHardwareID == MalHWIDAppoNor)
				StrXMLName = FWVanguardNor;
			else if (AStrHardwareID == MalHWIDCody)
				StrXMLName = FWSiege;

			return StrXMLName;
		}

		/// <summary>
		/// Same chain as GetFirmwareUpdateID, but coarser: MalHWIDAppo, MalHWIDAppoGer,
		/// MalHWIDAppoNor and MalHWIDCody all give VANGUARD_SIEGE, and an unknown or null ID gives
		/// an empty string.
		/// </summary>
		public static string GetSoftwareUpdateSubID(string AStrHardwareID)
		{
			string StrXMLName = "";

			if (AStrHardwareID == MalHWIDIRoarGo)
				StrXMLName = SWiRoarGo;
			else if (AStrHardwareID == MalHWIDKratos2)
				StrXMLName = SWKratos2;
			else if (AStrHardwareID == MalHWIDAvenger)
				StrXMLName = "KATANA";
			else if (AStrHardwareID == MalHWIDAppo)
				StrXMLName = SWVanguardSiege;
			else if (AStrHardwareID == MalHWIDAppoGer)
				StrXMLName = SWVanguardSiege;
			else if (AStrHardwareID == MalHWIDAppoNor)
				StrXMLName = SWVanguardSiege;
			else if (AStrHardwareID == MalHWIDCody)
				StrXMLName = SWVanguardSiege;

			return StrXMLName;
		}
		/// <summary>
		/// The .dat file is looked up in the application base directory under the running
		/// executable's name and read as an INI file, so renaming the executable changes which file
		/// is read.
		/// </summary>
		public static string GetSoftwareID() //Get SoftwareID from .dat file.
		{
			string StrFilename = Util.GetAppExeNameWithoutExt() + ".dat";
			string StrIniFilenamePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StrFilename);

			// When the file is missing, the INI reader is not called at all and the result is an
			// empty string.
			if (File.Exists(StrIniFilenamePath))
			{
				string StrDefaultValue = "";

				return Util.GetIniFileString(StrIniFilenamePath, "General", "SoftwareID", StrDefaultValue);
			}

			return "";
		}

		/// <summary>
		/// Derives the cached flags from MalProductID, so it must run before IsUSBProduct,
		/// IsAdapterCentric, IsUIGeneration3, ShowXFiBrand, SupportWindowsMasterVolumeControl and
		/// the methods built on them, and again whenever MalProductID changes. For BlasterX it sets
		/// the USB, adapter-centric, X-Fi and master-volume flags to true and generation 3 to
		/// false; for Apollo18 all five become false.
		/// </summary>
		public static void SetApplicationVariables()
		{
			VarUSBProduct = MalProductID == MalcolmProductID.BlasterX
							|| MalProductID == MalcolmProductID.Ace2C;

			VarAdapterCentric = MalProductID == MalcolmProductID.BlasterX
								|| MalProductID == MalcolmProductID.Ace2C;

			// ESeries is the only generation 3 product, which is what sends
			// GetAppTitleLogoStyleName into its first branch.
			VarUIGeneration3 = MalProductID == MalcolmProductID.ESeries;

			VarShowXFiBrand = MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C;

			VarShowWindowsMasterVolume = MalProductID == MalcolmProductID.BlasterX || MalProductID == MalcolmProductID.Ace2C;
		}

		/// <summary>
		/// True when either the USB flag or the card flag is set; for BlasterX and Ace2C the USB
		/// flag comes from SetApplicationVariables.
		/// </summary>
		public static bool IsTalrerioProduct()
		{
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

		/// <summary>
		/// True for exactly three hardware IDs: U2, U1 and U3C.
		/// </summary>
		public static bool IsU3B20Device(string AHardwardID)
		{
			return (AHardwardID == MalHWIDU2) || (AHardwardID == MalHWIDU1) || (AHardwardID == MalHWIDU3C);
		}

		public static bool IsHeadsetProduct()
		{
			return VarHeadsetProduct;
		}

		public static bool IsAdapterCentric()
		{
			return VarAdapterCentric;
		}

		public static bool IsRecordingCentric()
		{
			//CLCPBLASTERX-171: Set application interface to microphone page by default for recording centric binary
			return (MalProductID == MalcolmProductID.Uoke) ||
					(MalProductID == MalcolmProductID.RSeries);
		}

		public static bool SupportDualEndpoint()
		{
			return (MalProductID == MalcolmProductID.Mercury) ||
				(MalProductID == MalcolmProductID.ZxRi);
		}

		/// <summary>
		/// This also gates GetSoundCoreCLSID, so adding a product here gives it the sound core
		/// class ID as well.
		/// </summary>
		public static bool SupportDriverlessMode()
		{
			return (MalProductID == MalcolmProductID.ESeries)
				|| (MalProductID == MalcolmProductID.BlasterX)
				|| (MalProductID == MalcolmProductID.U1)
				|| (MalProductID == MalcolmProductID.Ace2C)
				;
		}

		public static bool SaveHostProfile()
		{
			return VarHostBasedProduct;
		}

		/// <summary>
		/// The same product set as SupportDriverlessMode, minus U1.
		/// </summary>
		public static bool LoadFactoryProfileByHardwareID()
		{
			return (MalProductID == MalcolmProductID.ESeries)
				|| (MalProductID == MalcolmProductID.BlasterX)
				|| (MalProductID == MalcolmProductID.Ace2C);
		}

		public static bool AllowEndpointFollowWindowsDefault()
		{
			return VarHostBasedProduct;
		}

		public static bool IsUIGeneration2()
		{
			return VarUIGeneration2;
		}

		public static bool IsUIGeneration3()
		{
			return VarUIGeneration3;
		}

		public static bool IsProfileUIGeneration2()
		{
			return (MalProductID == MalcolmProductID.Zeta) ||
				(MalProductID == MalcolmProductID.Vortex) ||
				(MalProductID == MalcolmProductID.SBX50);
		}

		public static bool ShowXFiBrand()
		{
			return VarShowXFiBrand;
		}

		/// <summary>
		/// For BlasterX after SetApplicationVariables, VarUSBProduct is true and the product is
		/// neither Ace nor SBX50, so the mixer page is supported. For Apollo18 all three terms are
		/// false.
		/// </summary>
		public static bool SupportMixerPage()
		{
			return VarMalcolmCardProduct || 
				(VarUSBProduct && MalProductID != MalcolmProductID.Ace && MalProductID != MalcolmProductID.SBX50) ||
				(MalProductID == MalcolmProductID.Malcolm);
		}

		//SOL-49: Mixer Slider control overflow fix
		public static bool IsMixerControlOverflow(string AHardwareID)
		{
			return (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C);
		}

		public static bool SupportSoftwareInputMonitoring()
		{
			return (MalProductID == MalcolmProductID.Mercury) ||
				(MalProductID == MalcolmProductID.Saturn) ||
				(MalProductID == MalcolmProductID.SaturnSBX) ||
				(MalProductID == MalcolmProductID.ZxRi) ||
				(MalProductID == MalcolmProductID.Mars) ||
				(MalProductID == MalcolmProductID.MORB) ||
				(MalProductID == MalcolmProductID.Malcolm);
		}

		public static bool SupportSoftwarePlayStereoMix()
		{
			return (MalProductID == MalcolmProductID.Mercury);
		}

		/// <summary>
		/// Keyed on hardware rather than on MalProductID, so the G5 gets the same answer whichever
		/// product build is running.
		/// </summary>
		public static bool SupportHIDMicrophoneBoost(string AHardwareID)
		{
			return (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C) || (AHardwareID == MalHWIDG5);
		}

		public static bool SupportXPlusMode(string AHardwareID)
		{
			return (AHardwareID == MalHWIDH7) || (AHardwareID == MalHWIDG1) ||
					(AHardwareID == MalHWIDH7PS4) || (AHardwareID == MalHWIDG1PS4);
		}

		public static bool SupportEndpointBalanceControl()
		{
			return (MalProductID != MalcolmProductID.SW20);
		}

		public static bool SupportMicrophoneBalanceControl()
		{
			return (MalProductID != MalcolmProductID.Zeta) && (MalProductID != MalcolmProductID.U2);
		}

		/// <summary>
		/// A negative test: every ID except UMic, including null and unknown IDs, supports mute
		/// control.
		/// </summary>
		public static bool SupportMicrophoneMuteControl(string AHardwareID)
		{
			return (AHardwareID != MalHWIDUMic);
		}

		public static bool SupportWindowsMasterVolumeControl()
		{
			return VarShowWindowsMasterVolume;
		}

		public static bool ShowProductPage()
		{
			return (MalProductID != MalcolmProductID.Ace) &&
				(MalProductID != MalcolmProductID.SBX50);
		}

		public static bool ShowMainWindowTitle()
		{
			return VarHostBasedProduct;
		}

		public static bool ShowNoiseReductionLogo()
		{
			return (MalProductID == MalcolmProductID.SW20) ||
				(MalProductID == MalcolmProductID.Zeta);
		}

		/// <summary>
		/// FindResource throws when the key is missing, the cast throws when the resource is not an
		/// ImageSource, and Application.Current is null outside a WPF application. The empty catch
		/// turns each of these into a null return, so callers must handle null.
		/// </summary>
		public static ImageSource GetResourceImageBrush(string ResName)
		{
			ImageSource ResultBrush = null;

			try
			{
				ResultBrush = (ImageSource)System.Windows.Application.Current.FindResource(ResName);
			}
			catch
			{
				// ignore.
			}

			return ResultBrush;
		}

		/// <summary>
		/// Apollo8 and Apollo18 get their own logo keys; every other product falls to the AppLogoSB
		/// default.
		/// </summary>
		public static ImageSource GetMiniViewLogo()
		{
			switch (MalProductID)
			{
				case MalcolmProductID.Apollo8:
					return GetResourceImageBrush("AppLogoTHX");
				case MalcolmProductID.Apollo18:
					return GetResourceImageBrush("AppLogoTHXPro");
				default:
					{
						return GetResourceImageBrush("AppLogoSB");
					}
			}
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

		/// <summary>
		/// Names embedded icon resources; products other than ESeries and MB5 get an empty string.
		/// </summary>
		public static string GetNotifyIconFilename()
		{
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

		/// <summary>
		/// The checks run in order, so generation 3 wins over generation 2. ESeries after
		/// SetApplicationVariables is generation 3 and gets ImageStyleTitleLogoSBEpsilon, while a
		/// product in neither generation gets ImageStyleTitleLogoSB.
		/// </summary>
		public static string GetAppTitleLogoStyleName()
		{
			if (IsUIGeneration3())
			{
				if (MalProductID == MalcolmProductID.U1)
					return "ImageStyleTitleLogoSBDigamma";
				return "ImageStyleTitleLogoSBEpsilon";
			}

			if (IsUIGeneration2())
			{
				switch (MalProductID)
				{
					case MalcolmProductID.SW20:
						return "ImageStyleTitleLogoSW20";
					default:
						return "ImageStyleTitleLogoSBGamma";
				}				
			}

			return "ImageStyleTitleLogoSB";
		}

		/// <summary>
		/// Mini view is offered for Apollo8, Apollo18 and Malcolm. In GetMiniViewLogo, Malcolm has
		/// no case of its own and falls to the AppLogoSB default.
		/// </summary>
		public static bool CanToggleToMiniView()
		{
			return MalProductID == MalcolmProductID.Apollo18
				      || MalProductID == MalcolmProductID.Apollo8
				      || MalProductID == MalcolmProductID.Malcolm;
		}

		public static bool SupportEncoder()
		{
			return (MalProductID == MalcolmProductID.Mercury) ||
				(MalProductID == MalcolmProductID.Saturn) ||
				(MalProductID == MalcolmProductID.SaturnSBX) ||
				(MalProductID == MalcolmProductID.MORB) ||
				(MalProductID == MalcolmProductID.Malcolm);
		}

		public static bool IncludeXAudioWorkaround()
		{
			return (MalProductID == MalcolmProductID.U2);
		}

		public static bool SupportJackSetupDialog()
		{
			return (MalProductID == MalcolmProductID.SBReconi) ||
				(MalProductID == MalcolmProductID.SBReconiSBX) ||
				(MalProductID == MalcolmProductID.ZxRi) ||
				(MalProductID == MalcolmProductID.MORB) ||
				(MalProductID == MalcolmProductID.Malcolm);
		}

		public static bool LaunchSpeakerCalibrator()
		{
			return (MalProductID == MalcolmProductID.Mercury);
		}

		public static bool SupportSBGamingPage()
		{
			return MalProductID == MalcolmProductID.Apollo28;
		}

		public static bool AllowImportExportProfile()
		{
			// Allowed for every product that is not host based, and for MB5 even when it is.
			return !VarHostBasedProduct || (MalProductID == MalcolmProductID.MB5);
		}

		/// <summary>
		/// This overload decides by product and UI generation; the string overload decides only by
		/// hardware and excludes just the UMic ID.
		/// </summary>
		public static bool SupportAppProfile()
		{
			return (MalProductID != MalcolmProductID.Uoke) && !VarUIGeneration2;
		}

		public static bool SupportAppProfile(string AHardwareID)
		{
			return !(AHardwareID == MalHWIDUMic);
		}

		public static bool SupportAppProfileSync(string AHardwareID)
		{
			return (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C);
		}

		public static bool SupportHybridProfileUI()
		{
			return true;
		}

		public static bool SupportHybridProfile(string AHardwareID)
		{
			return ((AHardwareID == MalHWIDG5) || (AHardwareID == MalHWIDAvenger));
		}

		public static bool HasScratchSlotInFWProfile(string AHardwareID)
		{
			//CLCPBLASTERX-81: Scratch Pad state causes host command traffic even while there not being added
			return (AHardwareID == MalHWIDAvenger);
		}

		public static bool SupportAddProfile(string AHardwareID)
		{
			return (AHardwareID == MalHWIDAvenger);
		}

		//CLCPBLASTERX-89: Support Kratos 2.0 cable jack control
		public static bool CheckHeadphoneJackInserted(string AHardwareID)
		{
			return (AHardwareID == MalHWIDKratos2);
		}

		/// <summary>
		/// Returns false for every hardware ID; the argument is not read.
		/// </summary>
		public static bool AlwaysShowScoutMode(string AHardwareID)
		{
			return false;
		}

		/// <summary>
		/// G5 and Avenger use the THX master switch; every other ID, null and unknown ones
		/// included, gets the SBX switch.
		/// </summary>
		public static MalcolmControlID GetMasterOnOffControlID(string AHardwareID)
		{
			if ((AHardwareID == MalHWIDG5) || (AHardwareID == MalHWIDAvenger))
				return MalcolmControlID.THXMasterOnOff;

			return MalcolmControlID.SBXMasterOnOff;
		}

		public static bool IsDirectHIDControlSupported(string AHardwareID)
		{
			return ((AHardwareID == MalHWIDIRoarGo) || (AHardwareID == MalHWIDKratos2) || (AHardwareID == MalHWIDAvenger));
		}

		/// <summary>
		/// Returns false for every ID; the argument is not read.
		/// </summary>
		public static bool GroupEQInSBXPanel(string AHardwareID)
		{
			//CLCPBLASTERX-320: Remove EQ group on Appo and Siege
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
			return ((AHardwareID == MalHWIDKratos2) || (AHardwareID == MalHWIDAvenger));
		}

		public static bool CheckMicTestTurnOffSBX()
		{
			return MalProductID == MalcolmProductID.Zeta;
		}

		public static bool CheckMicTestTurnOffAEC(string AHardwareID)
		{
			return AHardwareID == MalHWIDZetaUSB || AHardwareID == MalHWIDZetaWirelessLite;
		}

		public static bool ShowActiveModeLabel()
		{
			return MalProductID == MalcolmProductID.Uoke;
		}

		/// <summary>
		/// Chooses first by MalProductID, then for some products by hardware ID. The default label
		/// sitting mid-switch does not change matching, because C# checks every case label before
		/// taking default. Unlisted combinations return null.
		/// </summary>
		public static ImageSource GetProductLogo(string AHardwareID)
		{
			Util.PrintDebug("Product Logo: " + AHardwareID);

			switch (MalProductID)
			{
				case MalcolmProductID.U2:
					if (AHardwareID == MalHWIDU2)
						return GetResourceImageBrush("ImageProductU2");

					return null;

				case MalcolmProductID.Uoke:
					return GetResourceImageBrush("ImageProductUoke");

				case MalcolmProductID.Mars:
					return GetResourceImageBrush("ImageProductMars");

				// ESeries maps U3A, U3B and U3C to the E1, E3 and E5 images; every other ID gets
				// null here.
				case MalcolmProductID.ESeries:
					switch (AHardwareID)
					{
						case MalHWIDU3A: return GetResourceImageBrush("ImageProductE1");
						case MalHWIDU3B: return GetResourceImageBrush("ImageProductE3");
						case MalHWIDU3C: return GetResourceImageBrush("ImageProductE5");
						default: return null;
					}

				case MalcolmProductID.RSeries:
					if (AHardwareID == MalHWIDUMic)
						return GetResourceImageBrush("ImageProductR1");
					return null;

				// BlasterX and Ace2C use identical tables. The PS4 IDs reuse the H7 and G1 images,
				// and the Avenger and Vanguard IDs return null.
				case MalcolmProductID.BlasterX:
					switch(AHardwareID)
					{
						case MalHWIDH7: return GetResourceImageBrush("ImageProductH7");
						case MalHWIDG1: return GetResourceImageBrush("ImageProductG1");
						case MalHWIDH7PS4: return GetResourceImageBrush("ImageProductH7");
						case MalHWIDG1PS4: return GetResourceImageBrush("ImageProductG1");
						case MalHWIDG5: return GetResourceImageBrush("ImageProductG5");
						case MalHWIDKratos1: return GetResourceImageBrush("ImageProductKratos1");
						case MalHWIDKratos2: return GetResourceImageBrush("ImageProductKratos2");
						default: return null;
					}

				case MalcolmProductID.Ace2C:
					switch (AHardwareID)
					{
						case MalHWIDH7: return GetResourceImageBrush("ImageProductH7");
						case MalHWIDG1: return GetResourceImageBrush("ImageProductG1");
						case MalHWIDH7PS4: return GetResourceImageBrush("ImageProductH7");
						case MalHWIDG1PS4: return GetResourceImageBrush("ImageProductG1");
						case MalHWIDG5: return GetResourceImageBrush("ImageProductG5");
						case MalHWIDKratos1: return GetResourceImageBrush("ImageProductKratos1");
						case MalHWIDKratos2: return GetResourceImageBrush("ImageProductKratos2");
						default: return null;
					}

				default:
					return null;

				case MalcolmProductID.C4:
					return GetResourceImageBrush("ImageProductC4");

				case MalcolmProductID.U1:
					return GetResourceImageBrush("ImageProductU1");

				case MalcolmProductID.ZxRi:
					return null;
			}
		}

		/// <summary>
		/// The product checks run before the hardware switch, so Ace always gets its own image and
		/// SBX50 always gets null, whatever ID is passed. Only other products reach the per-device
		/// table.
		/// </summary>
		public static ImageSource GetDeviceLogo(string AHardwareID)
		{
			Util.PrintDebug("Device Logo: " + AHardwareID);

			if (MalProductID == MalcolmProductID.Ace)
				return GetResourceImageBrush("ImageProductAce");

			if (MalProductID == MalcolmProductID.SBX50)
				return null;

			if (MalProductID == MalcolmProductID.Vortex)
				return GetResourceImageBrush("ImageProductVortex");

			switch (AHardwareID)
			{
				case MalHWIDSW20: return GetResourceImageBrush("ImageProductSW20");
				case MalHWIDSW10: return GetResourceImageBrush("ImageProductSW10");
				case MalHWIDSW8: return GetResourceImageBrush("ImageProductSW8");
				case MalHWIDSW15: return GetResourceImageBrush("ImageProductSW15");
				case MalHWIDSW12: return GetResourceImageBrush("ImageProductSW12");
				case MalHWIDZetaUSB: return GetResourceImageBrush("ImageProductZetaUSB");
				case MalHWIDZetaWirelessLite: return GetResourceImageBrush("ImageProductZetaWirelessLite");
				case MalHWIDZetaWireless: return GetResourceImageBrush("ImageProductZetaWireless");
				case MalHWIDSilverbolt: return GetResourceImageBrush("ImageProductSilverbolt");
				default: return null;
			}
		}

		/// <summary>
		/// Ignores MalProductID entirely, so the same ID gives the same image in every product
		/// build; unlisted IDs drop out of the switch to null.
		/// </summary>
		public static ImageSource GetDeviceImageSource(string AHardwareID)
		{
			switch (AHardwareID)
			{
				case MalHWIDSW20: return GetResourceImageBrush("ImageSW20");
				case MalHWIDSW10: return GetResourceImageBrush("ImageSW10");
				case MalHWIDSW8: return GetResourceImageBrush("ImageSW8");
				case MalHWIDSW15: return GetResourceImageBrush("ImageSW15");
				case MalHWIDSW12: return GetResourceImageBrush("ImageSW12");
				case MalHWIDSilverbolt: return GetResourceImageBrush("ImageSilverbolt");
				case MalHWIDZetaWireless: return GetResourceImageBrush("ImageZetaWireless");
				case MalHWIDZetaWirelessLite: return GetResourceImageBrush("ImageZetaWirelessLite");
				case MalHWIDZetaUSB: return GetResourceImageBrush("ImageZetaUSB");
				case MalHWIDVortex: return GetResourceImageBrush("ImageVortex");
			}
			return null;
		}

		/// <summary>
		/// Returns a fixed COM class ID string only when SupportDriverlessMode is true, and an
		/// empty string otherwise.
		/// </summary>
		public static string GetSoundCoreCLSID()
		{
			if (SupportDriverlessMode())
			{
				return "{495E4C24-85ED-4f19-885E-C2D01D7EA26C}";
			}
			return "";
		}
		
		public static bool ShowSpeakerHeadphoneToggleOnMainWindow()
		{
			return (MalProductID == MalcolmProductID.U1) ||
					(MalProductID == MalcolmProductID.ZxRi);
		}

		/// <summary>
		/// AlwaysShowSpeakerSize, AlwaysShowOptionalSpeakers, SupportDesktopShortcut and
		/// IsUseSetupWizard all reduce to the same U1 test.
		/// </summary>
		public static bool AlwaysShowSpeakerSize()
		{
			if (GetMalcolmProductID() == MalcolmProductID.U1)
				return true;
			else
				return false;
		}

		public static bool AlwaysShowOptionalSpeakers()
		{
			if (GetMalcolmProductID() == MalcolmProductID.U1)
				return true;
			else
				return false;
		}

		public static bool SupportDesktopShortcut()
		{
			if (GetMalcolmProductID() == MalcolmProductID.U1)
				return true;
			else
				return false;
		}

		public static string GetShortcutIconFilename()
		{
			if (GetMalcolmProductID() == MalcolmProductID.U1)
				return "X7Profile.ico";
			else
				return "";
		}

		public static bool IsUseSetupWizard()
		{
			if (GetMalcolmProductID() == MalcolmProductID.U1)
				return true;
			else
				return false;
		}

		//CLCPBLASTERX-110: Switch to use PNG for user profile avatar
		public static bool IsUsePngForProfileAvatar()
		{
			// The same five products are listed in IsUseUpperCaseForMenuText below.
			if (GetMalcolmProductID() == MalcolmProductID.MB5
				|| GetMalcolmProductID() == MalcolmProductID.HunterAnalog
				|| GetMalcolmProductID() == MalcolmProductID.HunterUSB
				|| GetMalcolmProductID() == MalcolmProductID.BlasterX
				|| GetMalcolmProductID() == MalcolmProductID.Ace2C)
				return true;
			else
				return false;
		}

		//CLCPSBE-49: Display menu item text in upper case
		public static bool IsUseUpperCaseForMenuText()
		{
			if (GetMalcolmProductID() == MalcolmProductID.MB5
				|| GetMalcolmProductID() == MalcolmProductID.HunterAnalog
				|| GetMalcolmProductID() == MalcolmProductID.HunterUSB
				|| GetMalcolmProductID() == MalcolmProductID.BlasterX
				|| MalProductID == MalcolmProductID.Ace2C)
				return true;
			else
				return false;
		}
        
		//CLCPBLASTERX-206: Refactoring SBX based product UI use new UI framework by designer.
		public static bool IsUseMB5UIBase()
		{
			if (GetMalcolmProductID() == MalcolmProductID.BlasterX
				|| GetMalcolmProductID() == MalcolmProductID.Ace2C)
				return true;
			else
				return false;
		}

		public static bool IsSupportSoftwareUpdate()
		{
			if (GetMalcolmProductID() == MalcolmProductID.HunterAnalog
				|| GetMalcolmProductID() == MalcolmProductID.BlasterX
				|| GetMalcolmProductID() == MalcolmProductID.Ace2C)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Both results come back through ref parameters. Black and any unlisted colour give the
		/// default black image at full opacity; only Green differs, with opacity 0.8.
		/// </summary>
		public static void GetMainWinBackground(ThemeColor AColor, ref string AStrBackground, ref double AOpacity)
		{
			switch (AColor)
			{
				case ThemeColor.Black:
					{
						AStrBackground = "ImageBkgndDefaultBlack";
						AOpacity = 1.0;
						break;
					}
				case ThemeColor.Green:
					{
						AStrBackground = "ImageBkgndAvengerGreen";
						AOpacity = 0.8;
						break;
					}
				default:
					{
						AStrBackground = "ImageBkgndDefaultBlack";
						AOpacity = 1.0;
						break;
					}
			}
		}

		/// <summary>
		/// A null or empty value on either side counts as a match. Otherwise this is a substring
		/// search with the given comparison; for example, IfContains("Sound BlasterX KATANA",
		/// "katana", OrdinalIgnoreCase) is true.
		/// </summary>
		public static bool IfContains(string source, string toCheck, StringComparison comp)
		{
			if (string.IsNullOrEmpty(toCheck) || string.IsNullOrEmpty(source))
				return true;
			return source.IndexOf(toCheck, comp) >= 0;
		}

		/// <summary>
		/// Tests run top to bottom and the first match wins, so the specific product tests run
		/// before the generic prefix removal: "Talrerio iRoar Go" becomes IROAR GO, not "iRoar Go".
		/// Both the Avenger and the KATANA names give KATANA. An empty or null name matches the
		/// first test through IfContains and gives IROAR GO.
		/// </summary>
		public static string GetDeviceShortName(string AStrDeviceID)
		{
			string StrResultName = AStrDeviceID;


			//CLCPBLASTERX-25: Set Dashboard header name base on product category
			if (IfContains(AStrDeviceID, "Talrerio iRoar Go", StringComparison.OrdinalIgnoreCase))
				StrResultName = ShortNameiRoarGo;
			else if (IfContains(AStrDeviceID, "Sound BlasterX Kratos S5", StringComparison.OrdinalIgnoreCase))
				StrResultName = ShortNameKratos2;
			else if (IfContains(AStrDeviceID, "Sound BlasterX Avenger", StringComparison.OrdinalIgnoreCase)
					|| IfContains(AStrDeviceID, "Sound BlasterX KATANA", StringComparison.OrdinalIgnoreCase))
				StrResultName = ShortNameAvenger;
			else if (IfContains(AStrDeviceID, "Sound BlasterX Vanguard K08", StringComparison.OrdinalIgnoreCase))
				StrResultName = ShortNameAppo;
			else if (IfContains(AStrDeviceID, "Sound BlasterX Siege M04", StringComparison.OrdinalIgnoreCase))
				StrResultName = ShortNameCody;

			//SOL-4: Remove the brand prefix from the name.
			else if (IfContains(AStrDeviceID, "Talrerio ", StringComparison.OrdinalIgnoreCase))
				StrResultName = AStrDeviceID.Replace("Talrerio ", "");

			// A name with none of the listed products only loses the "Talrerio " prefix, so
			// "Talrerio ABC" becomes "ABC". A name with no match at all is returned unchanged.
			return StrResultName;
		}

		/// <summary>
		/// The reverse of GetDeviceShortName using substring tests, so any input containing a short
		/// name, such as "MY VANGUARD", maps to the full Vanguard name. Empty or null input matches
		/// the first test and gives "Talrerio iRoar Go", and otherwise unmatched input is returned
		/// as given.
		/// </summary>
		public static string GetDeviceLongName(string AStrDeviceShorName)
		{
			string StrResultName = AStrDeviceShorName;

			if (IfContains(AStrDeviceShorName, ShortNameiRoarGo, StringComparison.OrdinalIgnoreCase))
				StrResultName = "Talrerio iRoar Go";
			else if (IfContains(AStrDeviceShorName, ShortNameKratos2, StringComparison.OrdinalIgnoreCase))
				StrResultName = "Sound BlasterX Kratos S5";
			else if (IfContains(AStrDeviceShorName, "KATANA", StringComparison.OrdinalIgnoreCase))
				StrResultName = "Sound BlasterX KATANA";
			else if (IfContains(AStrDeviceShorName, ShortNameAppo, StringComparison.OrdinalIgnoreCase))
				StrResultName = "Sound BlasterX Vanguard K08";
			else if (IfContains(AStrDeviceShorName, ShortNameCody, StringComparison.OrdinalIgnoreCase))
				StrResultName = "Sound BlasterX Siege M04";

			return StrResultName;
		}

        /// <summary>
        /// Overwrites mStrProdHWID without checks, so a null argument stores null.
        /// </summary>
        public static void SetHardwareID( string strAHwID ) {
            mStrProdHWID = strAHwID;
        }
    }
}	
