using System.Runtime.InteropServices;

namespace VellaZa
{
    /// <summary>
    /// Mirrors a native event record: the mask says which member of eventData is meaningful. Field
    /// order and Pack = 4 must match the native layout, so do not reorder or insert fields.
    /// </summary>
    [StructLayout(
    LayoutKind.Sequential,
    Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stEventInfo")]
    public struct _stEventInfo
    {
        public _etEventMask @event;

        public _utEventData eventData;
    }

    /// <summary>
    /// Describes one driver feature. Both text fields are fixed-size inline arrays, so the struct
    /// has a fixed marshalled size that the native side expects.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stFeatureInfo")]
    public struct _stFeatureInfo
    {
        public _etFeature featureId;

        /// <summary>
        /// Exactly 32 signed bytes are copied inline. A shorter managed array fails to marshal, and
        /// text is not guaranteed to be terminated inside the buffer, so stop at the first zero or
        /// at the array end.
        /// </summary>
        [MarshalAs(
            UnmanagedType.ByValArray,
            SizeConst = 32)]
        public sbyte[] szDescription;

        /// <summary>
        /// Same rules as szDescription, with a fixed 16-byte inline buffer.
        /// </summary>
        [MarshalAs(
            UnmanagedType.ByValArray,
            SizeConst = 16)]
        public sbyte[] szVersion;
    }

    /// <summary>
    /// infoType tells the reader how to interpret info. Keep the field order, because the layout is
    /// shared with native code.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stHardwareInfo")]
    public struct _stHardwareInfo
    {
        public _etHardwareInfoType infoType;

        public _utInfo info;
    }

    /// <summary>
    /// Identifies one parameter as the triple (parameter, feature, context). paramId is a 4-byte
    /// union, so its meaning depends on featureId.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stParam")]
    public struct _stParam
    {
        /// <summary>
        /// Read the union member whose enum matches featureId. All members alias the same 4 bytes,
        /// so reading another member only reinterprets the number.
        /// </summary>
        public _utParamId paramId;

        public _etFeature featureId;

        public _etContext contextId;
    }

    /// <summary>
    /// Tagged value: paramType selects which member of paramVal is valid.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stParamValue")]
    public struct _stParamValue
    {
        public _etParamType paramType;

        /// <summary>
        /// Every member shares one 4-byte slot. Writing floatVal and then reading dwordVal yields
        /// the raw IEEE-754 bits, not a converted number.
        /// </summary>
        public _utParamValue paramVal;
    }

    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stPresetData")]
    public struct _stPresetData
    {
        public uint presetId;
    }

    /// <summary>
    /// Two 32-bit fields with no padding between them, so the marshalled size is 8 bytes.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stSpeakerEnhancementPreset")]
    public struct _stSpeakerEnhancementPreset
    {
        public uint speakerConfig;

        public uint index;
    }

    /// <summary>
    /// Explicit union fixed at 8 bytes, so the native size is preserved whichever member is in use.
    /// Any member placed here must fit within 8 bytes.
    /// </summary>
    [StructLayout(
        LayoutKind.Explicit,
        Pack = 4,
        Size = 8)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._utEventData")]
    public struct _utEventData
    {
        [FieldOffset(0)]
        public uint data;

        /// <summary>
        /// Overlaps data at offset 0. Which view is valid depends on the owning event mask.
        /// </summary>
        [FieldOffset(0)]
        public _stCallbackParam callbackParam;
    }

    /// <summary>
    /// Pack = 2 matches the 2-byte ushort elements, so no padding is inserted.
    /// </summary>
    [StructLayout(
        LayoutKind.Sequential,
        Pack = 2)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._utInfo")]
    public struct _utInfo
    {
        /// <summary>
        /// Fixed inline buffer of 260 UTF-16 code units, so the struct is 520 bytes. The array must
        /// hold exactly 260 elements to marshal; the string ends at the first zero.
        /// </summary>
        [MarshalAs(
            UnmanagedType.ByValArray,
            SizeConst = 260)]
        public ushort[] endpointId;
    }

    /// <summary>
    /// Every enum view shares offset 0 within a 4-byte size. A new parameter family must be added
    /// as another FieldOffset(0) member, and its enum must not exceed 4 bytes.
    /// </summary>
    [StructLayout(
        LayoutKind.Explicit,
        Pack = 4,
        Size = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._utParamId")]
    public struct _utParamId
    {
        [FieldOffset(0)]
        public _etParam paramIdInvalid;

        [FieldOffset(0)]
        public _etParamMalcolmDeviceControl paramIdMalcolmDeviceControl;

        [FieldOffset(0)]
        public _etParamProcessingControl paramIdProcessingControl;

        [FieldOffset(0)]
        public _etParamHWProfileControl paramIdHWProfileControl;

        [FieldOffset(0)]
        public _etParamProductInfo paramIdProductInfo;

        [FieldOffset(0)]
        public _etParamCMSS3D paramIdCMSS3D;

        [FieldOffset(0)]
        public _etParamDialogPlus paramIdDialogPlus;

        [FieldOffset(0)]
        public _etParamSmartVolume paramIdSmartVolume;

        [FieldOffset(0)]
        public _etParamCrystalizer paramIdCrystalizer;

        [FieldOffset(0)]
        public _etParamGraphicEQ paramIdGraphicEQ;

        [FieldOffset(0)]
        public _etParamXBass paramIdXBass;

        [FieldOffset(0)]
        public _etParamBassManagement paramIdBassManagement;

        [FieldOffset(0)]
        public _etParamSpeakerEnhancement paramIdSpeakerEnhancement;

        [FieldOffset(0)]
        public _etParamSpeakerCalibrator paramIdSpeakerCalibrator;

        [FieldOffset(0)]
        public _etParamSimpleSurround paramIdSimpleSurround;

        [FieldOffset(0)]
        public _etParamEAXEnvironment paramIdEAXEnvironment;

        [FieldOffset(0)]
        public _etParamEAX3 paramIdEAX3;

        [FieldOffset(0)]
        public _etParamReverb paramIdReverb;

        [FieldOffset(0)]
        public _etParamPitchShift paramIdPitchShift;

        [FieldOffset(0)]
        public _etParamVIP_VoiceFX paramIdVIP_VoiceFX;

        [FieldOffset(0)]
        public _etParamVIP_Silencer paramIdVIP_Silencer;

        [FieldOffset(0)]
        public _etParamVIP_NoiseReduction paramIdVIP_NoiseReduction;

        [FieldOffset(0)]
        public _etParamVIP_AEC paramIdVIP_AEC;

        [FieldOffset(0)]
        public _etParamVIP_MicArray paramIdVIP_MicArray;

        [FieldOffset(0)]
        public _etParamVIP_MicSmartVolume paramIdVIP_MicSmartVolume;

        [FieldOffset(0)]
        public _etParamVIP_MicEQ paramIdVIP_MicEQ;

        [FieldOffset(0)]
        public _etParamFentetiaDigital paramIdFentetiaDigital;

        [FieldOffset(0)]
        public _etParamDTS paramIdDTS;

        [FieldOffset(0)]
        public _etParamFentetiaTrueHD paramIdFentetiaTrueHD;

        [FieldOffset(0)]
        public _etParamDDLive paramIdDDLive;

        [FieldOffset(0)]
        public _etParamDTSInteractive paramIdDTSInteractive;

        [FieldOffset(0)]
        public _etParamEfxMasterControl paramIdEfxMasterControl;

        [FieldOffset(0)]
        public _etParamUSBPowerOverdrive paramIdUSBPowerOverdrive;

        [FieldOffset(0)]
        public _etParamEffectsProfile paramIdEffectsProfile;

        [FieldOffset(0)]
        public _etParamDeviceControlPermission paramIdDeviceControlPermission;

        [FieldOffset(0)]
        public _etParamBluetoothAutoConnect paramIdBluetoothAutoConnect;

        [FieldOffset(0)]
        public _etParamXena2Control paramIdXena2Control;

        [FieldOffset(0)]
        public _etParamDirectMonitorControl paramIdDirectMonitorControl;

        [FieldOffset(0)]
        public _etParamBattery paramIdBattery;

        [FieldOffset(0)]
        public _etParamLineNoiseReduction paramIdLineNoiseReduction;

        [FieldOffset(0)]
        public _etParamVIP_DualMicEndFiring paramIdVIP_DualMicEndFiring;

        [FieldOffset(0)]
        public _etParamANC paramIdANC;

        [FieldOffset(0)]
        public _etParamLEDControl paramIdLEDControl;

        [FieldOffset(0)]
        public _etParamSurroundType paramIdSurroundType;

        [FieldOffset(0)]
        public _etParamSirenControl paramIdSirenControl;

        [FieldOffset(0)]
        public _etParamMiscellaneous paramIdMiscellaneous;

        [FieldOffset(0)]
        public _etParamWaveTest paramIdWaveTest;

        [FieldOffset(0)]
        public _etParamSystemMicrophoneConfig paramIdSystemMicrophoneConfig;

        [FieldOffset(0)]
        public _etParamDeviceMicrophoneControl paramIdDeviceMicrophoneControl;

        [FieldOffset(0)]
        public _etParamCustomEQ paramIdCustomEQ;

        /// <summary>
        /// A second view of the same _etParam type, so it reads the same value as paramIdInvalid.
        /// </summary>
        [FieldOffset(0)]
        public _etParam paramIdDummy;
    }

    /// <summary>
    /// 4-byte value union. boolVal is a 32-bit int rather than a C# bool, so nonzero means true and
    /// the native size is kept.
    /// </summary>
    [StructLayout(
        LayoutKind.Explicit,
        Pack = 4,
        Size = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._utParamValue")]
    public struct _utParamValue
    {
        [FieldOffset(0)]
        public float floatVal;

        [FieldOffset(0)]
        public int boolVal;

        [FieldOffset(0)]
        public uint dwordVal;

        [FieldOffset(0)]
        public int longVal;
    }
}
