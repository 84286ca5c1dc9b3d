/*
 * Declares the managed side of a COM device-control interface: version and bitmask constants,
 * uint-backed enums for commands, errors and notification messages, and a parameter struct for
 * each command and notification. A caller asks an ICTCDC object to run a CTCDCCMD through
 * ExecuteCommand, passing a pointer to unmanaged memory that holds the matching CTCDCCMDPARAM_
 * struct, and reads the struct back from that memory afterwards. Device events reach a registered
 * PFNCTCDCNOTIFYPROC delegate, whose data pointer carries a CTCDCNOTIFYPROCMSGPARAM_ struct. All
 * of these types nest inside CTCDCLibrary and share its DEFINITION_ constants.
 */
using System;
using System.Runtime.InteropServices;

public class CTCDCLibrary
{
    /// <summary>
    /// The only interface-version value defined here. Initialize takes it as its dwInterfaceVersion
    /// argument, typed uint like this constant.
    /// </summary>
    public const uint DEFINITION_CTCDC_Interface_Version = 1;
    /// <summary>
    /// Each channel-type mask is a separate bit, so several can be OR'd into one uint. For example,
    /// 2-channel plus 7.1.2 gives 0x1 | 0x8 = 0x9, and (mask &amp; 0x8) != 0 tests for 7.1.2 alone.
    /// </summary>
    public const uint DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_2Channel = 0x00000001;
    public const uint DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_5Dot1Dot2Channel = 0x00000002;
    public const uint DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_7Dot1Channel = 0x00000004;
    public const uint DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_7Dot1Dot2Channel = 0x00000008;
    // This is a channel type placeholder to indicate that the peripheral device supports querying multi mode room response.
    public const uint DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_MultiModeRoomResponse = 0x00000080;

    // By game plan, all of the underlying format types for different applications are treated as "raw data" from Windows system point of view.
    public const uint DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_FormatRaw = 0x00000001;
    /// <summary>
    /// Format0 to Format3 take bits 1 to 4, above FormatRaw at bit 0. A mask of 0x5 therefore means
    /// FormatRaw plus Format1.
    /// </summary>
    public const uint DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_Format0 = 0x00000002;
    public const uint DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_Format1 = 0x00000004;
    public const uint DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_Format2 = 0x00000008;
    public const uint DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_Format3 = 0x00000010;

    /// <summary>
    /// These two are independent bits, so a status of 0x3 means low and charging at once.
    /// </summary>
    public const uint DEFINITION_BatteryStatus_BitwiseMask_LowBattery = 0x00000001;
    public const uint DEFINITION_BatteryStatus_BitwiseMask_ChargingBattery = 0x00000002;
    /// <summary>
    /// Plain values rather than bits. They equal the NotConnected and Connected members of
    /// CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS.
    /// </summary>
    public const uint DEFINITION_TransmitterReceiverConnectionStatus_NotConnected = 0;
    public const uint DEFINITION_TransmitterReceiverConnectionStatus_Connected = 1;

    /// <summary>
    /// Each mode entry is 4 bytes, with at most 255 entries. 255 is also the largest value the byte
    /// bCount fields of the multi-mode structs can hold.
    /// </summary>
    public const uint DEFINITION_DataSize_MultiModeRoomResponseMode = 4;
    public const uint DEFINITION_MaxNum_MultiModeRoomResponseMode = 255;
    /// <summary>
    /// Each mode-channel entry is 10 bytes, also with at most 255 entries.
    /// </summary>
    public const uint DEFINITION_DataSize_MultiModeRoomResponseModeChannel = 10;
    public const uint DEFINITION_MaxNum_MultiModeRoomResponseModeChannel = 255;
    /// <summary>Sizes and masks under the names the command builders use.</summary>
    public static class CTCDCMACRO
    {
        /// <summary>
        /// Cast to int because array lengths and MarshalAs SizeConst take int. The values are 255
        /// and 10.
        /// </summary>
        public const int MAX_SUPPORTED_MODES = (int)DEFINITION_MaxNum_MultiModeRoomResponseMode;
        public const int MAX_CHARS_MULTIMODE_NAME_CHANNEL = (int)DEFINITION_DataSize_MultiModeRoomResponseModeChannel;
        /// <summary>
        /// Equals the literal SizeConst = 256 on szFirmwareVersionString, but the two are not
        /// linked, so changing one leaves the other as it is.
        /// </summary>
        public const int MAX_CHARS_FIRMWARE_VERSION_STRING = 256;
        /// <summary>
        /// Aliases of the DEFINITION_BatteryStatus bits. Test a battery status mask with (mask
        /// &amp; BITWISE_LOW_BATTERY_MASK) != 0.
        /// </summary>
        public const uint BITWISE_BATTERY_CHARGING_STATUS_MASK = DEFINITION_BatteryStatus_BitwiseMask_ChargingBattery;
        public const uint BITWISE_LOW_BATTERY_MASK = DEFINITION_BatteryStatus_BitwiseMask_LowBattery;
    }

    public enum CTCDCRAWDATA_ChannelType : uint
    {
        /// <summary>
        /// Has the value 0x80, so it can be tested directly against
        /// dwBitwiseMaskOfSupportedChannelTypeForRoomResponse.
        /// </summary>
        CTCDCRAWDATA_ChannelType_MultiMode = DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_MultiModeRoomResponse
    }

    public enum CTCDCERROR : uint
    {
        /// <summary>
        /// Values 4 to 15 are unnamed. Casting such a uint to this enum yields an unnamed value
        /// rather than an exception, so switches on it need a default case.
        /// </summary>
        CTCDCERROR_Success                          = 0,
        CTCDCERROR_Failed_Generic                   = 1,
        CTCDCERROR_Failed_Unexpected                = 2,
        CTCDCERROR_Failed_CannotFindDevice          = 3,
        CTCDCERROR_Failed_Unlock                    = 16,
        CTCDCERROR_Failed_SetSoftwareMode           = 17,
        /// <summary>
        /// Every enum in this class ends with a Reserved member at the largest uint value,
        /// 0xFFFFFFFF.
        /// </summary>
        CTCDCERROR_Reserved                         = 0xFFFFFFFF
    }

    public enum CTCDCCMD : uint
    {
        /// <summary>
        /// Values cross to the native side as raw uints, so they must stay exactly as numbered. The
        /// numbering has gaps: 9 and 10 are absent, the LED commands start at 100 and the
        /// passthrough commands at 1000.
        /// </summary>
        CTCDCCMD_Test                                                           = 0,
        CTCDCCMD_FactoryReset                                                   = 1,
        CTCDCCMD_GetProductAuthenticationID                                     = 2,
        CTCDCCMD_UploadRawData                                                  = 3,
        CTCDCCMD_GetMalcolmEffectValue                                          = 4,
        CTCDCCMD_SetMalcolmEffectValue                                          = 5,
        CTCDCCMD_QueryButtonsAvailable                                          = 6,
        CTCDCCMD_GetButtonState                                                 = 7,
        CTCDCCMD_SetButtonState                                                 = 8,
        CTCDCCMD_DownloadRawData                                                = 11,
        CTCDCCMD_GetFirmwareVersionString                                       = 12,
        CTCDCCMD_QuerySuperXFiCapabilities                                      = 13,
        CTCDCCMD_QueryBatteryLevelSupport                                       = 14,
        CTCDCCMD_GetBatteryLevel                                                = 15,
        CTCDCCMD_QueryBatteryStatusSupport                                      = 16,
        CTCDCCMD_GetBatteryStatus                                               = 17,
        CTCDCCMD_GetTransmitterReceiverConnectionStatus                         = 18,
        CTCDCCMD_QuerySuperXFiCapabilitiesEx                                    = 19,
        CTCDCCMD_GetEnabledMultiModeRoomResponseMode                            = 20,
        CTCDCCMD_SetEnabledMultiModeRoomResponseMode                            = 21,
        CTCDCCMD_GetSupportedMultiModeRoomResponseModeChannel                   = 22,
        CTCDCCMD_GetActiveMultiModeRoomResponseModeChannel                      = 23,
        CTCDCCMD_SetActiveMultiModeRoomResponseMode                             = 24,
        CTCDCCMD_GetLedColourStatic                                             = 100,
        CTCDCCMD_SetLedColourStatic                                             = 101,
        CTCDCCMD_GetLedState                                                    = 102,
        CTCDCCMD_SetLedState                                                    = 103,
        /// <summary>
        /// Both passthrough commands carry an IntPtr buffer inside their parameter struct, so the
        /// data bytes live outside the struct itself.
        /// </summary>
        CTCDCCMD_ReadPassthroughData                                            = 1000,
        CTCDCCMD_WritePassthroughData                                           = 1001,
        CTCDCCMD_Reserved                                                       = 0xFFFFFFFF
    }

    public enum CTCDCNOTIFYPROCMSG : uint
    {
        /// <summary>
        /// Message ids given to PFNCTCDCNOTIFYPROC as msgCTCDCNotifyProc. Like the commands, they
        /// are matched by raw uint value.
        /// </summary>
        CTCDCNOTIFYPROCMSG_Test                                                 = 0,
        CTCDCNOTIFYPROCMSG_ButtonState                                          = 1,
        CTCDCNOTIFYPROCMSG_BatteryLevel                                         = 2,
        CTCDCNOTIFYPROCMSG_BatteryStatus                                        = 3,
        CTCDCNOTIFYPROCMSG_TransmitterReceiverConnectionStatus                  = 4,
        CTCDCNOTIFYPROCMSG_LedState                                             = 5,
        CTCDCNOTIFYPROCMSG_UploadRawData                                        = 6,
        CTCDCNOTIFYPROCMSG_ActiveMultiModeRoomResponseModeChannel               = 7,
        /// <summary>
        /// No CTCDCNOTIFYPROCMSGPARAM_ struct in this class matches this id or the two
        /// power-broadcast ids.
        /// </summary>
        CTCDCNOTIFYPROCMSG_DeviceRemoveComplete                                 = 3000,
        CTCDCNOTIFYPROCMSG_SystemPowerBroadcast_Suspend                         = 5000,
        CTCDCNOTIFYPROCMSG_SystemPowerBroadcast_Resume                          = 5001,
        CTCDCNOTIFYPROCMSG_PassthroughData                                      = 0xFFFFFFFE,
        CTCDCNOTIFYPROCMSG_Reserved                                             = 0xFFFFFFFF
    }

    public enum CTCDCFACTORYRESET_Type : uint
    {
        /// <summary>
        /// No member has the value 0, yet a default-initialized CTCDCCMDPARAM_FactoryReset has type
        /// 0. Set the field explicitly before sending.
        /// </summary>
        CTCDCFACTORYRESET_Type_General                                          = 1,
        CTCDCFACTORYRESET_Type_Full                                             = 3,
        CTCDCFACTORYRESET_Type_Reserved                                         = 0xFFFFFFFF
    }

    public enum CTCDCMALCOLMEFFECT_ParamType : uint
    {
        /// <summary>
        /// Band gains run in order, so band N has the value N + 3. For example, Band5Gain is 8.
        /// </summary>
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQEnable                            = 1,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQPreampGain                        = 2,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand0Gain                         = 3,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand1Gain                         = 4,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand2Gain                         = 5,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand3Gain                         = 6,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand4Gain                         = 7,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand5Gain                         = 8,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand6Gain                         = 9,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand7Gain                         = 10,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand8Gain                         = 11,
        CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand9Gain                         = 12,
        CTCDCMALCOLMEFFECT_ParamType_Reserved                                   = 0xFFFFFFFF
    }

    public enum CTCDCMALCOLMEFFECT_SourceID : uint
    {
        /// <summary>
        /// NotApplicable, Playback and Mic1 all share the value 0, so comparisons cannot tell them
        /// apart, and .NET does not define which of these names ToString returns for 0.
        /// </summary>
        CTCDCMALCOLMEFFECT_SourceID_NotApplicable                               = 0,
        CTCDCMALCOLMEFFECT_SourceID_Playback                                    = 0,
        CTCDCMALCOLMEFFECT_SourceID_Mic1                                        = 0,
        /// <summary>
        /// Mic2 is the only non-sentinel source with a value other than 0.
        /// </summary>
        CTCDCMALCOLMEFFECT_SourceID_Mic2                                        = 1,
        CTCDCMALCOLMEFFECT_SourceID_Unknown                                     = 0xFFFFFFFF
    }
    
    // It works for both SuperXFi Mic and SuperXFi Headphone.
    public enum CTCDCBUTTON_ID : uint
    {
        /// <summary>
        /// UNDEFINED is 0, which is also the default value of every id field of this type.
        /// </summary>
        CTCDCBUTTON_ID_UNDEFINED                                                = 0,
        CTCDCBUTTON_ID_MicMute                                                  = 5,
        CTCDCBUTTON_ID_PlayPause                                                = 10,
        CTCDCBUTTON_ID_PreviousTrack                                            = 11,
        CTCDCBUTTON_ID_NextTrack                                                = 12,
        // It could be physical button on SuperXFi Headphone or simulated button (e.g triggered by swiping on touch screen SuperXFi Speaker).
        CTCDCBUTTON_ID_SuperXFi                                                 = 30,
        // It could be physical button on SuperXFi Headphone or simulated button (e.g triggered by power on SuperXFi Speaker or opening laptop lid).
        CTCDCBUTTON_ID_Led                                                      = 32,
        CTCDCBUTTON_ID_Reserved                                                 = 0xFFFFFFFF
    }

    public enum CTCDCBUTTON_STATE : uint
    {
        /// <summary>
        /// Off is 0, so a zeroed button-state struct reads as Off.
        /// </summary>
        CTCDCBUTTON_STATE_Off                                                   = 0,
        CTCDCBUTTON_STATE_On                                                    = 1,
        CTCDCBUTTON_STATE_Reserved                                              = 0xFFFFFFFF
    }

    public enum CTCDCRAWDATA_Type : uint
    {
        /// <summary>
        /// Firmware is 0, so it is the value a zero-initialized type field in the raw-data structs
        /// carries.
        /// </summary>
        CTCDCRAWDATA_Type_Firmware                                              = 0,
        CTCDCRAWDATA_Type_RoomResponse                                          = 1,
        CTCDCRAWDATA_Type_HeadphoneCompensation                                 = 2,
        CTCDCRAWDATA_Type_UserProfile                                           = 3,
        CTCDCRAWDATA_Type_Reserved                                              = 0xFFFFFFFF
    }

    public enum CTCDCRAWDATA_Status : uint
    {
        /// <summary>
        /// Both the download-direction and notification structs use these values. Only Pending
        /// makes dwProgressPercentage meaningful.
        /// </summary>
        CTCDCRAWDATA_Status_Success                                             = 0,
        CTCDCRAWDATA_Status_Pending                                             = 1,
        CTCDCRAWDATA_Status_Reserved                                            = 0xFFFFFFFF
    }

    public enum CTCDCLED_STATE : uint
    {
        CTCDCLED_STATE_Off                                                      = 0,
        CTCDCLED_STATE_On                                                       = 1,
        CTCDCLED_STATE_Reserved                                                 = 0xFFFFFFFF
    }

    public enum CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS : uint
    {
        CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS_NotConnected                  = 0,
        CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS_Connected                     = 1,
        CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS_Reserved                      = 0xFFFFFFFF
    }

    // The following structures correspond to
    // each call of function ICTCDC::ExecuteCommand.

    public struct CTCDCCMDPARAM_FactoryReset
    {
        /// <summary>
        /// The enum is uint-backed, so this struct marshals as 4 bytes.
        /// </summary>
        public CTCDCFACTORYRESET_Type type;
    };

    /// <summary>
    /// CharSet.Unicode marshals each char as 2 bytes, so the inline array takes 256 * 2 = 512
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_GetFirmwareVersionString                        // For both download & upload.
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFirmwareVersionString;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_Test
    {
        /// <summary>
        /// Two uints, 8 bytes in all. The notification struct CTCDCNOTIFYPROCMSGPARAM_Test has the
        /// same shape.
        /// </summary>
        public uint dwData1;
        public uint dwdata2;
    };

    /// <summary>
    /// Sequential layout puts paramType at 0, srcID at 4 and flValue at 8. The trailing byte at 12
    /// is padded to a 16-byte struct.
    /// </summary>
    public struct CTCDCCMDPARAM_GetMalcolmEffectValue
    {
        public CTCDCMALCOLMEFFECT_ParamType paramType;
        public CTCDCMALCOLMEFFECT_SourceID srcID;
        public float flValue;
        /// <summary>
        /// Only the Get variant carries this byte, so the Get and Set structs differ in size: 16
        /// versus 12 bytes.
        /// </summary>
        public byte bControlBitwiseMask;
    };

    public struct CTCDCCMDPARAM_SetMalcolmEffectValue
    {
        public CTCDCMALCOLMEFFECT_ParamType paramType;
        public CTCDCMALCOLMEFFECT_SourceID srcID;
        public float flValue;
    };

    public struct CTCDCCMDPARAM_GetProductAuthenticationID                      // For both download & upload.
    {
        /// <summary>
        /// ByValArray places all 64 bytes inline, so the struct is exactly 64 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] bIdBufArray;
    };

    /// <summary>
    /// The IntPtr field makes the layout depend on process bitness. On 64-bit it is type 0,
    /// padding, lpvBuf 8, dwSize 16 and fDoNotSetActive 20, 24 bytes in total; on 32-bit it is 16
    /// bytes.
    /// </summary>
    public struct CTCDCCMDPARAM_UploadRawData
    {
        public CTCDCRAWDATA_Type type;
        /// <summary>
        /// Holds only an address. Marshaling the struct copies the pointer value, not the bytes it
        /// points to.
        /// </summary>
        public IntPtr lpvBuf;
        public uint dwSize;
        /// <summary>
        /// A bool field in a marshaled struct becomes a 4-byte Win32 BOOL by default, not one byte.
        /// </summary>
        public bool fDoNotSetActive;                                            // Do not auto set own raw data as active.
    };

    public struct CTCDCCMDPARAM_DownloadRawData
    {
        public CTCDCRAWDATA_Type type;
        public IntPtr lpvBuf;
        /// <summary>
        /// The size of the memory at lpvBuf. It is kept as a separate field from
        /// dwActualRawDataSize.
        /// </summary>
        public uint dwBufSize;
        public uint dwActualRawDataSize;
    };

    /// <summary>
    /// The byte fields force padding. Offsets are 0, 4, 8 and 12, giving 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_QuerySuperXFiCapabilities
    {
        // For Room Response File.
        public byte bVersionOfRoomResponseMetadata;                                                                                 // Default to 1.
        public uint dwBitwiseMaskOfSupportedChannelTypeForRoomResponse;                                                             // Default to DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_7Dot1dot2Channel.
        
        // For Headphone Compensation File.
        public byte bVersionOfHeadphoneCompensationMetadata;                                                                        // Default to 1.
        public uint dwBitwiseMaskOfSupportedFormatTypeForHeadphoneCompensation;                                                     // Default to DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_FormatRaw.
    };

    /// <summary>
    /// Same first four fields as CTCDCCMDPARAM_QuerySuperXFiCapabilities. The extra byte at offset
    /// 16 raises the size to 20, so the two structs cannot share one buffer size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_QuerySuperXFiCapabilitiesEx
    {
        // For Room Response File.
        public byte bVersionOfRoomResponseMetadata;                                                                                 // Default to 1.
        public uint dwBitwiseMaskOfSupportedChannelTypeForRoomResponse;                                                             // Default to DEFINITION_SuperXFiCapabilities_SupportedChannelTypeForRoomResponse_BitwiseMask_7Dot1dot2Channel.
        
        // For Headphone Compensation File.
        public byte bVersionOfHeadphoneCompensationMetadata;                                                                        // Default to 1.
        public uint dwBitwiseMaskOfSupportedFormatTypeForHeadphoneCompensation;                                                     // Default to DEFINITION_SuperXFiCapabilities_SupportedFormatTypeForHeadphoneCompensation_BitwiseMask_FormatRaw.

        // The following field (bVersionOfSupportedRoomResponseFileFormat) is added for Phoenix project.
        // The peripheral product might support different format/version of room response file format.
        // Driver needs know the supported format/version to generate the corresponding room response file.
        public byte bVersionOfSupportedRoomResponseFileFormat;                                                                      // Default to 1.
    };

    /// <summary>
    /// 4 bytes of count plus 1024 inline 4-byte ids gives 4100 bytes.
    /// </summary>
    public struct CTCDCCMDPARAM_QueryButtonsAvailable
    {
        public uint dwTotalNumButtons;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public CTCDCBUTTON_ID[] idArray;
    };

    public struct CTCDCCMDPARAM_GetButtonState                                  // For both download & upload.
    {
        public CTCDCBUTTON_ID id;
        // State will be invaild if the button is not supported.
        public CTCDCBUTTON_STATE state;
    };

    public struct CTCDCCMDPARAM_SetButtonState
    {
        public CTCDCBUTTON_ID id;
        public CTCDCBUTTON_STATE state;
    };

    public struct CTCDCCMDPARAM_QueryBatteryLevelSupport
    {
        // If BatteryLevel info is not supported, following values are not valid.
        public uint dwBatteryLevelMax;
        public uint dwBatteryLevelMin;
        public uint dwBatteryLevelStep;
    };

    public struct CTCDCCMDPARAM_GetBatteryLevel
    {
        public uint dwBatteryLevel;
    };

    public struct CTCDCCMDPARAM_QueryBatteryStatusSupport
    {
        public uint dwBitwiseMaskOfBatteryStatusSupport;
    };

    public struct CTCDCCMDPARAM_GetBatteryStatus
    {
        public uint dwBitwiseMaskOfBatteryStatus;
    };

    public struct CTCDCCMDPARAM_GetTransmitterReceiverConnectionStatus
    {
        public CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS dwStatus;
    };
    
    /// <summary>
    /// Every field is byte-sized, so there is no padding: 1 + 1020 = 1021 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_GetEnabledMultiModeRoomResponseMode             // For both download & upload.
    {
        public byte bCount;     // Calls return value.

        /// <summary>
        /// Entries are fixed at 4 bytes, so slot k occupies bytes 4k to 4k+3. A bCount of 3
        /// therefore covers the first 12 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)DEFINITION_DataSize_MultiModeRoomResponseMode * (int)DEFINITION_MaxNum_MultiModeRoomResponseMode)]      // 4 * 255 = 1020
        public Byte[] arrayModes;
    };

    /// <summary>
    /// Identical layout to the Get variant, so a buffer read with one can be written with the
    /// other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_SetEnabledMultiModeRoomResponseMode
    {
        public byte bCount;     // Input to function call.

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)DEFINITION_DataSize_MultiModeRoomResponseMode * (int)DEFINITION_MaxNum_MultiModeRoomResponseMode)]      // 4 * 255 = 1020
        public Byte[] arrayModes;
    };

    /// <summary>
    /// 1 + 2550 = 2551 bytes. Mode-channel entry k starts at byte 10k.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCCMDPARAM_GetSupportedMultiModeRoomResponseModeChannel    // For both download & upload.
    {
        public byte bCount;     // Calls return value.

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)DEFINITION_DataSize_MultiModeRoomResponseModeChannel * (int)DEFINITION_MaxNum_MultiModeRoomResponseModeChannel)]		// 10 * 255 = 2550
        public Byte[] arrayModeChannels;
    };

    public struct CTCDCCMDPARAM_GetActiveMultiModeRoomResponseModeChannel      // For both download & upload.
    {
        /// <summary>
        /// One entry of the same 10-byte width as each slot of arrayModeChannels.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)DEFINITION_DataSize_MultiModeRoomResponseModeChannel)]		// 10
        public Byte[] modeChannel;
    };

    public struct CTCDCCMDPARAM_SetActiveMultiModeRoomResponseMode              // For both download & upload.
    {
        /// <summary>
        /// Sized for one 4-byte mode entry, not a 10-byte mode-channel entry, unlike the Get active
        /// struct above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)DEFINITION_DataSize_MultiModeRoomResponseMode)]            // 4
        public Byte[] mode;
    };

    /// <summary>
    /// A 4-byte BOOL, a uint and the inline 4-byte CTColour give 12 bytes. The Set variant has the
    /// same layout.
    /// </summary>
    public struct CTCDCCMDPARAM_GetLedColourStatic
    {
        public bool fPersistent;
        public uint dwLedIndex;
        public CTColour colour;
    };

    public struct CTCDCCMDPARAM_SetLedColourStatic
    {
        public bool fPersistent;
        public uint dwLedIndex;
        public CTColour colour;
    };

    /// <summary>
    /// The parameter type for CTCDCCMD_GetLedState, one uint-backed enum, 4 bytes.
    /// </summary>
    public struct CTCDCCMDPARAM_GetLetState
    {
        public CTCDCLED_STATE state;
    };

    public struct CTCDCCMDPARAM_SetLedState
    {
        public CTCDCLED_STATE state;
    };

    /// <summary>
    /// Like CTCDCCMDPARAM_DownloadRawData, a caller-owned buffer plus its size, with a separate
    /// field for the data size.
    /// </summary>
    public struct CTCDCCMDPARAM_ReadPassthroughData
    {
        public IntPtr lpvBuf;
        public uint dwBufSize;
        public uint dwActualPassthroughDataSize;
    };

    /// <summary>
    /// 16 bytes on 64-bit and 8 on 32-bit, because of the pointer.
    /// </summary>
    public struct CTCDCCMDPARAM_WritePassthroughData
    {
        public IntPtr lpvBuf;
        public uint dwSize;
    };

    // The following structures correspond to
    // attributes of the ones in callback function CTCDCNotifyProc.

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTCDCNOTIFYPROCMSGPARAM_Test
    {
        public uint dwData1;
        public uint dwdata2;
    };

    public struct CTCDCNOTIFYPROCMSGPARAM_ButtonState
    {
        public CTCDCBUTTON_ID id;
        public CTCDCBUTTON_STATE state;
    };

    public struct CTCDCNOTIFYPROCMSGPARAM_BatteryLevel
    {
        public uint dwBatteryLevel;
    };

    public struct CTCDCNOTIFYPROCMSGPARAM_BatteryStatus
    {
        public uint dwBitwiseMaskOfBatteryStatus;
    };

    public struct CTCDCNOTIFYPROCMSGPARAM_TransmitterReceiverConnectionStatus
    {
        public CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS dwStatus;
    };

    public struct CTCDCNOTIFYPROCMSGPARAM_LedState
    {
        public CTCDCLED_STATE state;
    };

    /// <summary>
    /// Three uints, 12 bytes, read from lparamCTCDCNotifyProcData when the message is
    /// CTCDCNOTIFYPROCMSG_UploadRawData.
    /// </summary>
    public struct CTCDCNOTIFYPROCMSGPARAM_UploadRawData
    {
        public CTCDCRAWDATA_Type type;
        public CTCDCRAWDATA_Status status;
        // If status is not pending, following value is not valid.
        public uint dwProgressPercentage;
    };

    /// <summary>
    /// Same 10-byte entry as the command structs, so the bytes can be compared with the result of
    /// GetActiveMultiModeRoomResponseModeChannel.
    /// </summary>
    public struct CTCDCNOTIFYPROCMSGPARAM_ActiveMultiModeRoomResponseModeChannel
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)DEFINITION_DataSize_MultiModeRoomResponseModeChannel)]       // 10
        public Byte[] modeChannel;
    };

    public struct CTCDCNOTIFYPROCMSGPARAM_PassthroughData
    {
        /// <summary>
        /// The payload is not inside this struct. Only the pointer and byte count are, so the bytes
        /// must be copied out of lpvBuf separately.
        /// </summary>
        public IntPtr lpvBuf;
        public uint dwSize;
    };
    
    /// <summary>
    /// Four bytes in red, green, blue, alpha order, embedded inline in the LED colour structs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTColour
    {
        public byte bRed;
        public byte bGreen;
        public byte bBlue;
        public byte bAlpha;
    };

    /// <summary>
    /// Marshaled to native code as a StdCall function pointer. The managed delegate must stay
    /// referenced while registered, or the garbage collector may reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int PFNCTCDCNOTIFYPROC(CTCDCNOTIFYPROCMSG msgCTCDCNotifyProc, IntPtr lparamCTCDCNotifyProcData, IntPtr lparamUserData);

    /// <summary>
    /// For a ComImport IUnknown interface, declaration order defines the vtable slots, so
    /// reordering or inserting methods calls the wrong native entry.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("669E9C0E-AD66-48C3-8228-29A55C2E9977")]
    public interface ICTCDC
    {
        /// <summary>
        /// PreserveSig returns the native UInt32 status as is instead of raising exceptions, so
        /// callers must check each return value.
        /// </summary>
        [PreserveSig]
        UInt32 Initialize([In] uint dwInterfaceVersion, [In] uint dwFlag);

        /// <summary>
        /// Reports failure twice: once in the returned status and once in perrErrorCode, which is
        /// passed by ref and may be written by the callee.
        /// </summary>
        [PreserveSig]
        UInt32 Open([In] ushort usVendorID, [In] ushort usProductID, [In, MarshalAs(UnmanagedType.BStr)] String lpcwszDeviceInstance, [In, MarshalAs(UnmanagedType.BStr)] String lpcwszSerialNumber, [In, Out] ref CTCDCERROR perrErrorCode, [In] uint dwFlag);

        [PreserveSig]
        UInt32 RegisterNotificationCallback([In, MarshalAs(UnmanagedType.FunctionPtr)] PFNCTCDCNOTIFYPROC pfnCTCDCNotifyProc, [In] IntPtr lparamUserData, [In] uint dwFlag);

        /// <summary>
        /// The IntPtr is passed by value, so only writes through the pointer come back. Read
        /// results with Marshal.PtrToStructure on the same memory.
        /// </summary>
        [PreserveSig]
        UInt32 ExecuteCommand([In] CTCDCCMD cmd, [In, Out] IntPtr lparam, [In] uint dwFlag);

        [PreserveSig]
        UInt32 UnregisterNotificationCallback([In] uint dwFlag);

        [PreserveSig]
        UInt32 Close([In] uint dwFlag);

        [PreserveSig]
        UInt32 Shutdown([In] uint dwFlag);
    };

    /// <summary>
    /// DoSomething lacks PreserveSig, so a failing native HRESULT surfaces as a COMException
    /// instead of a return value.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("BB6020DB-C6CD-47C1-8646-294F6C404692")]
    public interface ICTXXXMgr
    {
        void DoSomething();
    };
}
