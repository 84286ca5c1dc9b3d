/*
 * Declares the COM-interop surface of the native LED manager: library file names, the ICTLEDMgr
 * interface, the command enums and the parameter structs that go with each command.
 * PrepareLedInfo, PrepareLedGrouping and ExecuteCommand take only a command code and an nint.
 * Callers therefore marshal the matching struct into unmanaged memory, pass its address, and read
 * the same memory back for outputs. Every interface method returns a raw HRESULT instead of
 * throwing, to be checked with HResult.SUCCEEDED. Notifications arrive through the
 * PFNCTLEDMGRNOTIFYPROC delegate.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;

namespace Talrerio.Platform.Lighting.Library
{
    /// <summary>
    /// Led manager for Led actions
    /// </summary>
    public static class CTLEDMgr
    {
        #region Constants
        /// <summary>
        /// File names only, with no path.
        /// </summary>
        public const string DEFINITION_FILENAME_TalrerioInterfaceLibrary = "CTIntrfu.dll";
        public const string DEFINITION_FILENAME_TalrerioLedManagerLibrary = "CTLEDMgr.dll";
        public const uint DEFINITION_CTLEDMgr_Interface_Version = 2;
        /// <summary>
        /// Used as SizeConst for the inline device-instance string below.
        /// </summary>
        public const int DEVICE_PATH_LEN = 1024;
        #endregion

        /// <summary>
        /// Logger named after the declaring type, resolved once by reflection when the class is
        /// first used.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Structures
        /// <summary>
        /// Marshalled size is a 16-byte header plus 1024 inline UTF-16 characters (2048 bytes),
        /// since CharSet is Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTDEVICEINFO
        {
            public ushort usVendorID;                                   // 2
            public ushort usProductID;                                  // 2
            public ushort usReserved1;                                  // 2
            public ushort usReserved2;                                  // 2
            public uint dwReserved1;                                    // 4
            public uint dwReserved2;                                    // 4

            /// <summary>
            /// The string is copied into a fixed in-struct buffer. Longer text is cut to fit,
            /// leaving room for a terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DEVICE_PATH_LEN)]
            public string szDeviceInstance;                             // need 1024
        }
        #endregion

        #region Definitions_ForPrepareLedInfoAndPrepareLedGrouping
        /// <summary>
        /// Each command is paired with the CTLEDINFOCMDPARAM_ struct whose name matches. The
        /// address of that struct is passed as the lparam of PrepareLedInfo.
        /// </summary>
        public enum CTLEDINFOCMD : uint
        {
            CTLEDINFOCMD_Initialize = 1,
            CTLEDINFOCMD_FillupAll = 2,
            CTLEDINFOCMD_FillupNumLedGroups = 3,
            CTLEDINFOCMD_FillupGroupLedPattern = 4,
            CTLEDINFOCMD_FillupNumLedsInGroup = 5,
            CTLEDINFOCMD_FillupLedID = 6,
            CTLEDINFOCMD_FillupNumLedColourLayers = 7,
            CTLEDINFOCMD_FillupLedColour = 8,
            CTLEDINFOCMD_Cleanup = 9,
            CTLEDINFOCMD_Reserved = 0xFFFFFFFF
        }

        public enum CTLEDGROUPINGCMD : uint
        {
            CTLEDGROUPINGCMD_ByDesiredNumLedGroups = 1,
            CTLEDGROUPINGCMD_Reserved = 0xFFFFFFFF
        }

        /// <summary>
        /// Every info struct ends in pLedInfo, the address of the LED-info block the command works
        /// on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupGroupLedPattern
        {
            public uint dwLedGroupIndex;
            public CTLEDCommon.CTLED_Pattern patternLed;
            public nint pLedInfo; // (LED_INFO*)
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupNumLedsInGroup
        {
            public uint dwLedGroupIndex;
            public uint dwNumLedsInGroup;
            public nint pLedInfo; // (LED_INFO*)
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupLedID
        {
            public uint dwLedGroupIndex;
            public uint dwLedIndex; // IN ledGroupLedArray2D[led_group_index-th object][led_index-th object]
            public uint dwLedID;
            public nint pLedInfo; // (LED_INFO*)
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupNumLedColourLayers
        {
            public uint dwLedGroupIndex;
            public uint dwNumColourLayers;
            public nint pLedInfo; // (LED_INFO*)
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupLedColour
        {
            public uint dwLedGroupIndex;
            public uint dwColourLayerIndex; // IN ledGroupColourLayerColourArray2D[led_group_index-th object][colour_layer_index-th object]
            public CTLEDCommon.CTColour colourLayer;
            public nint pLedInfo; // (LED_INFO*)
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupNumLedGroups
        {
            public uint dwNumLedGroups;
            public nint pLedInfo; // (LED_INFO*)
        }

        /// <summary>
        /// The two-dimensional arrays travel as one flat pointer plus a column count. The count
        /// gives native code the row stride, so it must match how the buffer was filled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_FillupAll
        {
            public uint dwNumLedGroups;

            public nint pPatternIndividualLedGroupArray1D; // (CT_LED_PATTERN*)
            public uint dwNumColumnsOfLedGroupArray2D;
            public nint pdwLedGroupingArray2D; // (uint*)

            public uint dwNumColourLayers;
            public uint dwNumColumnsOfColourIndividualLedGroupArray2D;
            public nint pColourIndividualLedGroupArray2D; // (CTColour*)

            public nint pLedInfo; // (LED_INFO*)
        }

        /// <summary>
        /// Sets upper bounds on groups, LEDs per group and colour layers per group. The Fillup
        /// structs then index within these bounds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_Initialize
        {
            public uint dwMaxNumLedGroups;
            public uint dwMaxNumLedsInEachGroup;
            public uint dwMaxNumColourLayersInEachGroup;
            public nint pLedInfo; // (LED_INFO*)
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDINFOCMDPARAM_Cleanup
        {
            public uint dwMaxNumLedGroups;
            public nint pLedInfo; // (LED_INFO*)
        }

        /// <summary>
        /// The input counts and flags are read by native code. The caller allocates the grouping
        /// buffer, and native code writes the result into it and into dwNumLedGroupsCreated.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDGROUPINGCMDPARAM_ByDesiredNumLedGroups
        {
            public uint dwTotalNumLeds;
            public uint dwDesiredNumLedGroups;
            /// <summary>
            /// These bools marshal as 4-byte BOOL values, like the other bools inside structs.
            /// </summary>
            public bool fMakeDesiredNumLedGroupsNotMoreThanTotalNumLeds;
            public bool fRemainingLedsToFormANewGroup;
            public uint dwNumColumnsOfLedGroupingArray2D;
            public nint pdwLedGroupingArray2D; // out(uint*)
            public uint dwNumLedGroupsCreated;
        }
        #endregion

        #region Definitions_ForExecuteCommand
        /// <summary>
        /// Commands for ExecuteCommand. Each value selects how native code reads the struct at
        /// lparam.
        /// </summary>
        public enum CTLEDMGRCMD : uint
        {
            CTLEDMGRCMD_Test = 0,

            CTLEDMGRCMD_GetLedSettings = 1,
            CTLEDMGRCMD_SetLedSettings = 2,
            CTLEDMGRCMD_RestartLedSettings = 3,

            CTLEDMGRCMD_RestoreDefaultLedSettings = 4,

            CTLEDMGRCMD_GetDeviceAttributes = 1000, // useful for matching device among multiple CTLEDMgrS and CTDevSvcS
            CTLEDMGRCMD_Reserved = 0xFFFFFFFF
        }
        #endregion

        #region Definitions_ForRegisterCallback
        // all the lparams of the event are dynamic (as their hungarian prefix indicates)
        // messages which are not processed are to be eaten (as C++ Win32 API design)
        public enum CTLEDMGRNOTIFYPROCMSG : uint
        {
            CTLEDMGRNOTIFYPROCMSG_Test = 0,

            CTLEDMGRNOTIFYPROCMSG_LedSettingsChanged = 1,

            CTLEDMGRNOTIFYPROCMSG_DeviceArrival = 2000,
            CTLEDMGRNOTIFYPROCMSG_DeviceRemoveComplete = 2001,
            CTLEDMGRNOTIFYPROCMSG_Unknown = 0xFFFFFFFF
        }
        #endregion

        #region Interfaces
        /// <summary>
        /// The methods are bound by their position in the vtable after IUnknown, not by name.
        /// Adding or reordering a method breaks every call after it.
        /// </summary>
        [Guid("1185BF2F-BEF2-4477-8B6F-A40D529D22EB")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICTLEDMgr
        {
            /// <summary>
            /// PreserveSig keeps the HRESULT as the return value, so failures appear only as
            /// negative ints, never as exceptions.
            /// </summary>
            [PreserveSig]
            int Initialize([In] uint dwInterfaceVersion, [In] uint dwFlag);
            [PreserveSig]
            int RegisterNotificationCallback([In][MarshalAs(UnmanagedType.FunctionPtr)] PFNCTLEDMGRNOTIFYPROC pfnCTLEDMgrNotifyProc, [In] nint lparamUserData, [In] uint dwFlag);

            // if the given ushort usVendorID and usProductID are both valid (!= 0), and all others are not applicable (== 0 or == "")
            //      the first device that match the given vendor and product id will be opened
            // if the given ushort usVendorID and usProductID are both valid (!= 0), and some others are also valid
            //      the device that match all the conditions will be opened
            // if all given are not able to identify a device
            //      return CTERROR_DEVICENOTFOUND

            [PreserveSig]
            int Open(
                [In] ushort usVendorID,
                [In] ushort usProductID,
                [In][MarshalAs(UnmanagedType.BStr)] string lpcwszSerialNumber,
                [In][MarshalAs(UnmanagedType.AnsiBStr)] string lpcszDeviceInstance,
                [In] ushort usLedInfoFlag,
                [In] ushort usTotalNumLeds,
                [In] bool fPhysicalLedOrderingIsReversed,
                [Out] nint pdwDetailErrorCode, // embedded error value that provides more info than common device err values
                [In] uint dwFlag);

            /// <summary>
            /// lparam is the address of the matching parameter struct. Outputs come back only by
            /// reading that memory after the call.
            /// </summary>
            [PreserveSig]
            int PrepareLedGrouping([In] CTLEDGROUPINGCMD cmd, [In][Out] nint lparam, [In] uint dwFlag);
            [PreserveSig]
            int PrepareLedInfo([In] CTLEDINFOCMD cmd, [In][Out] nint lparam, [In] uint dwFlag);

            /// <summary>
            /// Works the same way as PrepareLedInfo: the command selects the struct type, and
            /// lparam points at a marshalled copy of it.
            /// </summary>
            [PreserveSig]
            int ExecuteCommand([In] CTLEDMGRCMD cmd, [In][Out] nint lparam, [In] uint dwFlag);
            /// <summary>
            /// Each method takes a dwFlag word, passed straight to native code.
            /// </summary>
            [PreserveSig]
            int Close([In] uint dwFlag);

            [PreserveSig]
            int UnregisterNotificationCallback([In] uint dwFlag);

            /// <summary>
            /// Declared last, so it occupies the final vtable slot.
            /// </summary>
            [PreserveSig]
            int Shutdown([In] uint dwFlag);
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Passed to native code as a function pointer. The delegate instance has to stay
        /// referenced from managed code for as long as native code may call it, or the garbage
        /// collector can free it.
        /// </summary>
        public delegate int PFNCTLEDMGRNOTIFYPROC(CTLEDMGRNOTIFYPROCMSG msgCTLEDMgrNotifyProc, nint lparamCTLEDMgrNotifyProcData, nint lparamUserData);
        #endregion
    }
}
