/*
 * Declares the COM interop surface of a sound engine: ISoundCore to choose a context and to
 * enumerate, read and write its features' parameters, IEventNotify with ICallback for change
 * events, and the structs and 4-byte unions those calls pass. A parameter is addressed by a
 * _stParam carrying a feature id and a _utParamId whose valid member depends on that feature. Its
 * value travels either as a 4-byte _stParamValue or, through the Ex calls, as a caller-supplied
 * _PARAM_DATA buffer. The methods return void under the default interop signature rules, so a
 * failed HRESULT surfaces as a thrown COMException rather than as a return value.
 */
namespace VellaZa
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The sound engine's control interface. Enumerations (EnumContexts, EnumFeatures, EnumParams)
    /// end with a COMException at the first index past the last item.
    /// </summary>
    [ComImport, Guid("6712A0A7-C487-4A22-BB44-8A57D0326501"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISoundCore
    {
        void BindHardware(ref _stHardwareInfo hardwareInfo);
        /// <summary>
        /// contextInfo is passed by ref, so the caller supplies the struct for the engine to fill
        /// at each index, counting up from 0.
        /// </summary>
        void EnumContexts(uint index, ref _stContextInfo contextInfo);
        void GetContextInfo(_etContext contextId, ref _stContextInfo contextInfo);
        void GetContext(out _etContext contextId);
        void SetContext(_etContext contextId, _etRestoreState restoreState);
        /// <summary>
        /// Unlike the other enumerations, featureInfo is an out parameter, so the caller need not
        /// initialise it; the index counts the features of the given context.
        /// </summary>
        void EnumFeatures(_etContext contextId, uint index, out _stFeatureInfo featureInfo);
        /// <summary>
        /// The index counts the parameters of one feature within one context, so each feature
        /// returned by EnumFeatures is walked separately from 0.
        /// </summary>
        void EnumParams(_etContext contextId, uint index, _etFeature featureId, ref _stParamInfo paramInfo);
        void GetParamInfo(_stParam paramId, ref _stParamInfo paramInfo);
        /// <summary>
        /// The returned _stParamValue holds its value in a 4-byte _utParamValue, and which member
        /// to read depends on its paramType.
        /// </summary>
        void GetParamValue(_stParam paramId, out _stParamValue paramValue);
        void SetParamValue(_stParam paramId, _stParamValue paramValue);
        /// <summary>
        /// paramData is passed by ref, so the engine can write paramSize back. paramData must point
        /// at no fewer than paramSize bytes of unmanaged memory, such as from Marshal.AllocHGlobal,
        /// which must stay allocated until the call returns.
        /// </summary>
        void GetParamValueEx_unsafe(_stParam paramId, ref _PARAM_DATA paramData);
        void SetParamValueEx_unsafe(_stParam paramId, ref _PARAM_DATA paramData);
    }

    /// <summary>
    /// Event sink the engine calls back; registered through IEventNotify.
    /// </summary>
    [ComImport, Guid("6712A0A7-C487-4A22-BB44-8A57D0326502"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICallback
    {
        /// <summary>
        /// The engine calls this with the event data by value; a managed class implementing this
        /// interface is what gets passed to RegisterEventCallback.
        /// </summary>
        void EventCallback(_stEventInfo eventInfo);
    }

    /// <summary>
    /// Implemented by the same engine object as ISoundCore; eventMask selects the events passed on.
    /// </summary>
    [ComImport, Guid("6712A0A7-C487-4A22-BB44-8A57D0326503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEventNotify
    {
        /// <summary>
        /// Obtain this interface by casting the ISoundCore object, which makes the runtime query
        /// for it. UnregisterEventCallback takes no argument.
        /// </summary>
        void RegisterEventCallback(uint eventMask, ICallback callback);
        void UnregisterEventCallback();
    }

    /// <summary>
    /// Caller-owned buffer for variable-size parameter values: paramData points at paramSize bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _PARAM_DATA
    {
        /// <summary>
        /// With Pack=4 the struct is 8 bytes in a 32-bit process (4 + 4) and 12 in a 64-bit one (8
        /// + 4), with no trailing padding to 16.
        /// </summary>
        public IntPtr paramData;
        public uint paramSize;
    }

    /// <summary>
    /// 4-byte union: the member whose enum matches _stParam.featureId is the valid one.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=4, Size=4)]
    public struct _utParamId
    {
        /// <summary>
        /// Every member starts at offset 0, so writing one sets the shared 4 bytes and reading
        /// another reinterprets them. Size=4 fixes the struct at 4 bytes.
        /// </summary>
        [FieldOffset(0)] public _etParam paramIdInvalid;
        [FieldOffset(0)] public _etParamMalcolmDeviceControl paramIdMalcolmDeviceControl;
        [FieldOffset(0)] public _etParamProcessingControl paramIdProcessingControl;
        [FieldOffset(0)] public _etParamHWProfileControl paramIdHWProfileControl;
        [FieldOffset(0)] public _etParamProductInfo paramIdProductInfo;
        [FieldOffset(0)] public _etParamCMSS3D paramIdCMSS3D;
        [FieldOffset(0)] public _etParamDialogPlus paramIdDialogPlus;
        [FieldOffset(0)] public _etParamSmartVolume paramIdSmartVolume;
        [FieldOffset(0)] public _etParamCrystalizer paramIdCrystalizer;
        [FieldOffset(0)] public _etParamGraphicEQ paramIdGraphicEQ;
        [FieldOffset(0)] public _etParamXBass paramIdXBass;
        [FieldOffset(0)] public _etParamBassManagement paramIdBassManagement;
        [FieldOffset(0)] public _etParamSpeakerEnhancement paramIdSpeakerEnhancement;
        [FieldOffset(0)] public _etParamSpeakerCalibrator paramIdSpeakerCalibrator;
        [FieldOffset(0)] public _etParamSimpleSurround paramIdSimpleSurround;
        [FieldOffset(0)] public _etParamEAXEnvironment paramIdEAXEnvironment;
        [FieldOffset(0)] public _etParamEAX3 paramIdEAX3;
        [FieldOffset(0)] public _etParamReverb paramIdReverb;
        [FieldOffset(0)] public _etParamPitchShift paramIdPitchShift;
        [FieldOffset(0)] public _etParamVIP_VoiceFX paramIdVIP_VoiceFX;
        [FieldOffset(0)] public _etParamVIP_Silencer paramIdVIP_Silencer;
        [FieldOffset(0)] public _etParamVIP_NoiseReduction paramIdVIP_NoiseReduction;
        [FieldOffset(0)] public _etParamVIP_AEC paramIdVIP_AEC;
        [FieldOffset(0)] public _etParamVIP_MicArray paramIdVIP_MicArray;
        [FieldOffset(0)] public _etParamVIP_MicSmartVolume paramIdVIP_MicSmartVolume;
        [FieldOffset(0)] public _etParamVIP_MicEQ paramIdVIP_MicEQ;
        [FieldOffset(0)] public _etParamFentetiaDigital paramIdFentetiaDigital;
        [FieldOffset(0)] public _etParamDTS paramIdDTS;
        [FieldOffset(0)] public _etParamFentetiaTrueHD paramIdFentetiaTrueHD;
        [FieldOffset(0)] public _etParamDDLive paramIdDDLive;
        [FieldOffset(0)] public _etParamDTSInteractive paramIdDTSInteractive;
        [FieldOffset(0)] public _etParamEfxMasterControl paramIdEfxMasterControl;
        [FieldOffset(0)] public _etParamUSBPowerOverdrive paramIdUSBPowerOverdrive;
        [FieldOffset(0)] public _etParamEffectsProfile paramIdEffectsProfile;
        [FieldOffset(0)] public _etParamDeviceControlPermission paramIdDeviceControlPermission;
        [FieldOffset(0)] public _etParamBluetoothAutoConnect paramIdBluetoothAutoConnect;
        [FieldOffset(0)] public _etParamXena2Control paramIdXena2Control;
        [FieldOffset(0)] public _etParamDirectMonitorControl paramIdDirectMonitorControl;
        [FieldOffset(0)] public _etParamBattery paramIdBattery;
        [FieldOffset(0)] public _etParamLineNoiseReduction paramIdLineNoiseReduction;
        [FieldOffset(0)] public _etParamVIP_DualMicEndFiring paramIdVIP_DualMicEndFiring;
        [FieldOffset(0)] public _etParamANC paramIdANC;
        [FieldOffset(0)] public _etParamLEDControl paramIdLEDControl;
        [FieldOffset(0)] public _etParamSurroundType paramIdSurroundType;
        [FieldOffset(0)] public _etParamSirenControl paramIdSirenControl;
        [FieldOffset(0)] public _etParamMiscellaneous paramIdMiscellaneous;
        [FieldOffset(0)] public _etParamWaveTest paramIdWaveTest;
        [FieldOffset(0)] public _etParamSystemMicrophoneConfig paramIdSystemMicrophoneConfig;
        [FieldOffset(0)] public _etParamDeviceMicrophoneControl paramIdDeviceMicrophoneControl;
        [FieldOffset(0)] public _etParamCustomEQ paramIdCustomEQ;
        /// <summary>
        /// paramIdDummy has the same type and offset as paramIdInvalid, so the two always read the
        /// same value.
        /// </summary>
        [FieldOffset(0)] public _etParam paramIdDummy;
    }

    /// <summary>
    /// 4-byte value union selected by _stParamValue.paramType; boolVal is a 32-bit int.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=4, Size=4)]
    public struct _utParamValue
    {
        /// <summary>
        /// Writing floatVal = 1.0f leaves dwordVal at 0x3F800000, the IEEE 754 bits, so the member
        /// read must match the type the value was stored as.
        /// </summary>
        [FieldOffset(0)] public float floatVal;
        /// <summary>
        /// boolVal is a 32-bit int, so true is any nonzero number rather than a C# bool.
        /// </summary>
        [FieldOffset(0)] public int boolVal;
        [FieldOffset(0)] public uint dwordVal;
        /// <summary>
        /// longVal and dwordVal share their bits: a longVal of -1 reads as a dwordVal of
        /// 4294967295.
        /// </summary>
        [FieldOffset(0)] public int longVal;
    }
}
