/*
 * Defines the layouts of data exchanged with native code: sequential or explicit structs whose
 * marshalling attributes fix character sets, field sizes and inline fixed-length buffers. Several
 * structs pair an IntPtr with a count field; the struct only carries the address, so the memory
 * behind it is allocated and freed elsewhere.
 */
using System;
using System.Runtime.InteropServices;

namespace Talrerio.SBConnect2.AE9.Library
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct stPresetData
	{
		public UInt32 presetId;
	}

	#region VIP

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct stVIPInputSourceInfo
	{
		public Int32 index;
		public etVIPInputSource source;

		/// <summary>
		/// With the Unicode char set each char marshals as 2 bytes, so this buffer takes 64 bytes
		/// inline; the array must hold exactly 32 elements when marshalled to native code.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] DeviceName;

		/// <summary>
		/// 260 Unicode chars take 520 bytes inline; the array length must match SizeConst exactly.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public char[] deviceId;
	}

	#endregion VIP

	#region Profile

	public struct stProfileInfo
	{
		public UInt32 ProfileIndex;
		public UInt32 ProfileMainID;
		public UInt32 ProfileSubID;
		/// <summary>
		/// Without MarshalAs, a bool field marshals as a 4-byte Win32 BOOL, not as 1 byte.
		/// </summary>
		public bool IsDefault;

		public bool IsCustomizable;
		public bool IsAutoSave;
	}

	public struct stProfileEffectsDetail
	{
		public UInt32 ProfileIndex;
		public UInt32 NumEffectsParam;
		/// <summary>
		/// Address of an unmanaged block whose element count is NumEffectsParam.
		/// </summary>
		public IntPtr EffectsParamDetail;
	}

	public struct stProfileEffectsDetailEx
	{
		public UInt32 ProfileIndex;
		public UInt32 NumEffectsParam;
		/// <summary>
		/// The mask sits before the pointer, so from this offset on the layout differs from
		/// stProfileEffectsDetail.
		/// </summary>
		public UInt32 dwGenreBitwiseMask;
		public IntPtr EffectsParamDetail;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct stProfileEfxParamData
	{
		[FieldOffset(0)]
		public int index;

		/// <summary>
		/// bIsValid and ProfileEfx share the bytes at offset 4, so writing either one changes what
		/// the other reads.
		/// </summary>
		[FieldOffset(4)]
		public bool bIsValid;

		[FieldOffset(4)]
		public UInt32 ProfileEfx;
	}

	public struct stMiscellaneousSingleCommand
	{
		public UInt32 paramType;
		public UInt32 paramSrcID;
		public float flValue;
	}

	public struct stMiscellaneousMultipleCommands
	{
		public UInt32 dwReserved;
		public UInt32 dwCount;
		/// <summary>
		/// Raw address only; dwCount gives how many elements it points to.
		/// </summary>
		public IntPtr ptMiscellaneousSingleCommandArray;
	}

	public struct stVT1728I2CPassthroughProfileDetails
	{
		public UInt32 dwIndex;
		public UInt32 dwCount;
		public IntPtr ptMiscellaneousSingleCommandArray;
	}

	public struct stVT1728I2CPassthroughProfileDetailsEx
	{
		public UInt32 dwIndex;
		public UInt32 dwCount;
		public UInt32 dwGenreBitwiseMask;
		public IntPtr ptMiscellaneousSingleCommandArray;
	}

	public struct stProfileAvatarID
	{
		public UInt32 index;
		public Byte AvatarID;
	}

	#endregion Profile

	#region Swap Profile API

	public struct stSwapProfile
	{
		public UInt32 dwIndexA;
		public UInt32 dwIndexB;
	}

	#endregion Swap Profile API

	#region Speaker

	public struct stSpeakerWhiteNoiseTestControls
	{
		/// <summary>
		/// With default packing, 3 padding bytes follow this byte, so dwChannelMask lands at offset
		/// 4, usDurationInSeconds at offset 8, and the struct is 12 bytes.
		/// </summary>
		public Byte bControl;
		public UInt32 dwChannelMask;
		public UInt16 usDurationInSeconds;
	}

	#endregion Speaker

	#region Preset

	public struct stPresetInfo
	{
		public etPresetType presetType;
		public int presetId;

		/// <summary>
		/// 64 inline bytes; the array must hold exactly 64 elements when marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] presetName;
	};

	public static class MalcolmControl
	{
		/// <summary>UTF-16 characters that fit the 64-byte presetName buffers.</summary>
		public const int MaxPresetChars = 32;
	}

	public struct stSavePresetData
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] presetName;
	};

	#endregion Preset

	#region Enumerations and device info

	/// <summary>Sound core event mask bits a panel registers for.</summary>
	[Flags]
	public enum EventType : uint
	{
		/// <summary>
		/// The values are distinct bits, so they combine with OR; for example, eWeb_Profile |
		/// eWeb_Language is 0x9.
		/// </summary>
		eWeb_Profile = 0x1,
		eWeb_FXState = 0x2,
		eWeb_FwUpdate = 0x4,
		eWeb_Language = 0x8
	}

	/// <summary>
	/// These enums have no named members, so any numeric value passes through unchanged.
	/// </summary>
	public enum etVIPInputSource { }

	public enum etPresetType { }

	public enum etMultiplexOutputs : uint { }

	public struct stEnumPresetData
	{
		public int index;
		public stPresetInfo presetInfo;
	}

	public struct stEnumDeviceConfigurationData
	{
		public int index;
		public UInt32 jackUsageConfig;
	}

	public struct stBatteryInfo
	{
		public UInt32 MaxLevel;
		public UInt32 MinLevel;
		public UInt32 StepSize;
	}

	public struct stActiveProfile
	{
		public UInt32 ProfileIndex;
		public bool IsDirty;
	}

	public struct stCopyProfile
	{
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct stProfileName
	{
		public UInt32 dwIndex;
		/// <summary>
		/// ByValTStr holds 64 chars including the terminating null, so at most 63 are kept and
		/// longer strings are truncated.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string szName;
	}

	public struct stEffectsParamDetail
	{
		public UInt32 ProfileEffectID;
		public UInt32 ProfileEffectParamID;
		public UInt32 ParamType;
		/// <summary>
		/// The array must hold exactly 4 bytes when marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] ParamValue;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct stBluetoothDeviceInfo
	{
		public UInt32 VendorID;
		public UInt32 ProductID;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string BluetoothBroadcastName;
	}

	public struct stFirmwareVersionStringEx
	{
	}

	#endregion
}
