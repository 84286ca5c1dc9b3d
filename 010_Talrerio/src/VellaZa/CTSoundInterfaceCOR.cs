/*
 * Declares value types that copy native structures field by field, so the interop marshaler can
 * pass them to and from unmanaged code. Most structs use sequential layout with 4-byte packing.
 * The exceptions are _utEventData, which overlays fields at fixed offsets, and _utInfo, which
 * packs to 2 bytes. Text and identifier buffers are fixed-length arrays stored inside the struct,
 * with lengths set by SizeConst. Several structs nest others: _stParamInfo embeds one _stParam and
 * four _stParamValue records, so changing any of them shifts the offsets of its containers.
 */
namespace VellaZa
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stAssociatedDeviceInfo
    {
        public int index;
        /// <summary>
        /// Marshaled as 32 two-byte elements (64 bytes) stored inside the struct, not as a pointer,
        /// so the following field's offset depends on this count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
        public ushort[] DeviceName;
        /// <summary>
        /// 260 two-byte elements, which adds 520 bytes inline after DeviceName.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
        public ushort[] deviceId;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stCallbackParam
    {
        public _etFeature featureId;
        public uint paramId;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stContextInfo
    {
        public VellaZa._etContext contextId;
        /// <summary>
        /// Unlike the ushort buffers elsewhere, sbyte arrays marshal one byte per element, so this
        /// buffer takes 32 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
        public sbyte[] szDescription;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stDirectMonitorInputSourceInfo
    {
        public int index;
        public _etDirectMonitorInputSource source;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
        public ushort[] DeviceName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
        public ushort[] deviceId;
        public int state;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stEnumMultiplexInputItemsData
    {
        public int index;
        public uint dwItem;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stEnumMultiplexOutputsItemsData
    {
        public int index;
        public uint dwItem;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stEnumSpeakerConfigData
    {
        public int index;
        public uint speakerMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stEnumSpeakerEnhancementPreset
    {
        /// <summary>
        /// The nested preset pair (speakerConfig, index) comes first, so the two name buffers start
        /// 8 bytes into the struct.
        /// </summary>
        public VellaZa._stSpeakerEnhancementPreset SEPreset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
        public ushort[] displayName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
        public ushort[] imageFile;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stEnumSpeakerEnhancementPresetV2
    {
        public VellaZa._stSpeakerEnhancementPreset SEPreset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
        public ushort[] displayName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
        public ushort[] imageFile;
        /// <summary>
        /// The V2 form keeps the V1 fields in the same order and appends presetId after imageFile,
        /// so every earlier field keeps its offset.
        /// </summary>
        public uint presetId;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stEventInfo
    {
        /// <summary>
        /// The @ prefix only lets the keyword serve as a field name; sequential layout matches
        /// native fields by position, not by name.
        /// </summary>
        public _etEventMask @event;
        public VellaZa._utEventData eventData;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stFeatureInfo
    {
        public _etFeature featureId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
        public sbyte[] szDescription;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x10)]
        public sbyte[] szVersion;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stHardwareInfo
    {
        public _etHardwareInfoType infoType;
        public VellaZa._utInfo info;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stMicrophoneConfigSourceInfo
    {
        public int index;
        public _etMicrophoneConfigSource source;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stMicrophoneConfigTypeInfo
    {
        public _etMicrophoneConfigSource source;
        public uint type;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stParam
    {
        public _utParamId paramId;
        public _etFeature featureId;
        public VellaZa._etContext contextId;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stParamInfo
    {
        /// <summary>
        /// Nested by value, so the parameter's id, feature and context come first in the record
        /// before the type and limits.
        /// </summary>
        public VellaZa._stParam paramId;
        public VellaZa._etParamType paramType;
        public uint paramDataSize;
        /// <summary>
        /// minVal, maxVal, stepSize and defaultVal each carry their own type tag in addition to the
        /// paramType above.
        /// </summary>
        public VellaZa._stParamValue minVal;
        public VellaZa._stParamValue maxVal;
        public VellaZa._stParamValue stepSize;
        public VellaZa._stParamValue defaultVal;
        public uint paramAttrib;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
        public sbyte[] szDescription;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stParamValue
    {
        /// <summary>
        /// This tag says which member of paramVal holds the value; zero-initialized memory reads as
        /// eParamType_Float, the member with value 0.
        /// </summary>
        public _etParamType paramType;
        public VellaZa._utParamValue paramVal;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _stSpeakerEnhancementPreset
    {
        public uint speakerConfig;
        public uint index;
    }

    /// <summary>
    /// Explicit layout makes this a union whose total size is forced to 8 bytes, whichever member
    /// is written.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=4, Size=8)]
    public struct _utEventData
    {
        [FieldOffset(0)]
        public uint data;
        /// <summary>
        /// Starts at the same offset as data, so data reads the leading bytes of callbackParam (its
        /// featureId) and writing either member overwrites the other.
        /// </summary>
        [FieldOffset(0)]
        public VellaZa._stCallbackParam callbackParam;
    }

    /// <summary>
    /// Only one member is declared, so the struct is just the 260-element buffer of 520 bytes;
    /// 2-byte packing matches the ushort element size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=2)]
    public struct _utInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
        public ushort[] endpointId;
    }
}
