/*
 * Wraps a COM-based sound-core device so the rest of the platform can read and write its
 * parameters as typed values. Each call starts from a SoundCoreDeviceRepositoryKey, which
 * CreateParam turns into an _stParam holding the stored context, the feature and a
 * feature-specific parameter id. Scalar values go through GetValue/SetValue. Speaker configs,
 * speaker EQ presets, multiplex inputs and generic lists are read by enumeration loops. These
 * loops reuse one unmanaged buffer and raise the index until the device call fails. The supported
 * speaker configs are cached after the first read, and Dispose unregisters the device's event
 * callback.
 */
using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using VellaZa;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.Features.SoundCore
{
    /// <summary>
    /// Implements several repository and speaker-config interfaces over one ISoundCore instance and
    /// one context chosen at construction.
    /// </summary>
    public class SoundCoreRepository : IDeviceRepository, IDisposable, IFeatureChecker,
        IDeviceRepositoryKeyFactory, ISpeakerConfigService
    {
        /// <summary>
        /// The struct is passed by ref so each setter writes into the caller's _stParam instead of
        /// into a copy that would then be thrown away.
        /// </summary>
        public delegate void RefAction(ref _stParam param, uint value);
        private ISoundCore soundCore;
        /// <summary>
        /// Context stamped into every _stParam this class builds; RestoreDefault instead uses the
        /// context the device reports.
        /// </summary>
        private _etContext currentContext;
        /// <summary>
        /// Maps each feature to the lambda that stores a raw uint into the matching member of the
        /// paramId union, so the same number lands under the right enum type. It is filled once by
        /// the static constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<_etFeature, RefAction> SndCoreSetDict = new Dictionary<_etFeature, RefAction>();

        private static readonly ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        //SB SpeakerConfig key
        private static readonly SoundCoreDeviceRepositoryKey SpeakerConfigKey = new SoundCoreDeviceRepositoryKey(_etFeature.eFeature_System_ProcessingControl,
            0u);
        /// <summary>
        /// Cache for GetSupportedConfigs; null means the device has not been queried yet.
        /// </summary>
        private List<SpeakerConfig> supportedSpeakerConfigs = null;
        /// <summary>
        /// Registers one setter per supported feature. A feature missing here makes CreateParam
        /// throw KeyNotFoundException from the dictionary indexer.
        /// </summary>
        static SoundCoreRepository()
        {
            // Each entry casts the raw value to the feature's own parameter enum; for example, the
            // value 3 under Crystalizer becomes (_etParamCrystalizer)3.
            SndCoreSetDict[_etFeature.eFeature_Effects_Crystalizer] = (ref _stParam param, uint val) => { param.paramId.paramIdCrystalizer = (_etParamCrystalizer)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_SmartVolume] = (ref _stParam param, uint val) => { param.paramId.paramIdSmartVolume = (_etParamSmartVolume)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_CMSS3D] = (ref _stParam param, uint val) => { param.paramId.paramIdCMSS3D = (_etParamCMSS3D)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_DialogPlus] = (ref _stParam param, uint val) => { param.paramId.paramIdDialogPlus = (_etParamDialogPlus)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_BassManagement] = (ref _stParam param, uint val) => { param.paramId.paramIdBassManagement = (_etParamBassManagement)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_XBass] = (ref _stParam param, uint val) => { param.paramId.paramIdXBass = (_etParamXBass)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_GraphicEQ] = (ref _stParam param, uint val) => { param.paramId.paramIdGraphicEQ = (_etParamGraphicEQ)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_SpeakerCalibrator] = (ref _stParam param, uint val) => { param.paramId.paramIdSpeakerCalibrator = (_etParamSpeakerCalibrator)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_VoiceFX] = (ref _stParam param, uint val) => { param.paramId.paramIdVIP_VoiceFX = (_etParamVIP_VoiceFX)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_NoiseReduction] = (ref _stParam param, uint val) => { param.paramId.paramIdVIP_NoiseReduction = (_etParamVIP_NoiseReduction)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_MicSmartVolume] = (ref _stParam param, uint val) => { param.paramId.paramIdVIP_MicSmartVolume = (_etParamVIP_MicSmartVolume)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_AEC] = (ref _stParam param, uint val) => { param.paramId.paramIdVIP_AEC = (_etParamVIP_AEC)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_EAXEnvironment] = (ref _stParam param, uint val) => { param.paramId.paramIdEAXEnvironment = (_etParamEAXEnvironment)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_EAX3] = (ref _stParam param, uint val) => { param.paramId.paramIdEAX3 = (_etParamEAX3)val; };
            SndCoreSetDict[_etFeature.eFeature_EfxMasterControl] = (ref _stParam param, uint val) => { param.paramId.paramIdEfxMasterControl = (_etParamEfxMasterControl)val; };
            SndCoreSetDict[_etFeature.eFeature_System_ProcessingControl] = (ref _stParam param, uint val) => { param.paramId.paramIdProcessingControl = (_etParamProcessingControl)val; };
            SndCoreSetDict[_etFeature.eFeature_System_MalcolmDeviceControl] = (ref _stParam param, uint val) => { param.paramId.paramIdMalcolmDeviceControl = (_etParamMalcolmDeviceControl)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_MicArray] = (ref _stParam param, uint val) => { param.paramId.paramIdVIP_MicArray = (_etParamVIP_MicArray)val; };
            SndCoreSetDict[_etFeature.eFeature_Decoder_FentetiaDigital] = (ref _stParam param, uint val) => { param.paramId.paramIdFentetiaDigital = (_etParamFentetiaDigital)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_CustomEQ] = (ref _stParam param, uint val) => { param.paramId.paramIdCustomEQ = (_etParamCustomEQ)val; };
            SndCoreSetDict[_etFeature.eFeature_Encoder_DDLive] = (ref _stParam param, uint val) => { param.paramId.paramIdDDLive = (_etParamDDLive)val; };
            SndCoreSetDict[_etFeature.eFeature_Encoder_DTSInteractive] = (ref _stParam param, uint val) => { param.paramId.paramIdDTSInteractive = (_etParamDTSInteractive)val; };
            SndCoreSetDict[_etFeature.eFeature_Device_MicrophoneControl] = (ref _stParam param, uint val) => { param.paramId.paramIdDeviceMicrophoneControl = (_etParamDeviceMicrophoneControl)val; };
            SndCoreSetDict[_etFeature.eFeature_LEDControl] = (ref _stParam param, uint val) => { param.paramId.paramIdLEDControl = (_etParamLEDControl)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_MicEQ] = (ref _stParam param, uint val) => { param.paramId.paramIdVIP_MicEQ = (_etParamVIP_MicEQ)val; };
            SndCoreSetDict[_etFeature.eFeature_Miscellaneous] = (ref _stParam param, uint val) => { param.paramId.paramIdMiscellaneous = (_etParamMiscellaneous)val; };
            // The comms kit's voice features have no parameter enum of their own in the union.
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_FarEndNoiseReduction] = (ref _stParam param, uint val) => { param.paramId.paramIdDummy = (_etParam)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_FarEndNoiseReductionV2] = (ref _stParam param, uint val) => { param.paramId.paramIdDummy = (_etParam)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_VoiceActivityDetection] = (ref _stParam param, uint val) => { param.paramId.paramIdDummy = (_etParam)val; };
            SndCoreSetDict[_etFeature.eFeature_Effects_VIP_VoiceActivityDetectionV2] = (ref _stParam param, uint val) => { param.paramId.paramIdDummy = (_etParam)val; };
        }

        /// <summary>
        /// Keeps references only; no device call is made until a value is read or written.
        /// </summary>
        public SoundCoreRepository(ISoundCore soundCore, _etContext currentContext, IFeatureChecker featureChecker)
        {
            this.soundCore = soundCore;
            this.currentContext = currentContext;
            FeatureChecker = featureChecker;
        }
        /// <summary>
        /// Reports every key as present, whatever the key or location.
        /// </summary>
        public bool HasKey(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            return true;
        }
        /// <summary>
        /// Builds the _stParam for a key by setting context and feature, then letting the feature's
        /// RefAction fill the union member from SndCoreParam.
        /// </summary>
        private _stParam CreateParam(SoundCoreDeviceRepositoryKey sndCoreKey)
        {
            _stParam param = new _stParam();
            param.contextId = currentContext;

            param.featureId = sndCoreKey.SndCoreFeatureId;
            // Indexing the dictionary directly means an unregistered feature throws instead of
            // yielding a half-filled parameter.
            SndCoreSetDict[param.featureId](ref param, sndCoreKey.SndCoreParam);
            return param;
        }

        /// <summary>
        /// Reads one parameter from the device and converts the raw union to T. A key of another
        /// repository type yields default(T), and access or COM errors are logged and also yield
        /// default(T). Other exceptions from the device call propagate.
        /// </summary>
        public T GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            var sndCoreKey = key as SoundCoreDeviceRepositoryKey;
            if (sndCoreKey == null)
                return default(T);

            _stParam param = CreateParam(sndCoreKey);
            var paramVal = new _stParamValue();
            try
            {
                // The device is queried before T is checked, so an unsupported T still costs a
                // device read before the exception below.
                soundCore.GetParamValue(param, out paramVal);
            }
            catch (System.UnauthorizedAccessException error)
            {
                Logger.Error(string.Format("UnauthorizedAccessException occurred when trying to get value of type {0} for key {1}, exception is {2}",
                            typeof(T), key, error));
                return default(T);
            }
            catch (System.Runtime.InteropServices.COMException error)
            {
                Logger.Error(string.Format("Exception occurred when trying to get value of type {0} for key {1}, exception is {2}",
                            typeof(T), key, error));
                return default(T);
            }
            // Picks the union member by T: long and ulong read longVal, int and uint read
            // dwordVal, and float reads floatVal. An int result is the dword cast without
            // checking, so 0xFFFFFFFF comes back as -1 in the default unchecked context.
            if (typeof(T) == typeof(long))
                return (T)(object)paramVal.paramVal.longVal;
            else if (typeof(T) == typeof(uint) || typeof(T) == typeof(int))
                return typeof(T) == typeof(int) ? (T)(object)(int)paramVal.paramVal.dwordVal : (T)(object)paramVal.paramVal.dwordVal;
            else if (typeof(T) == typeof(bool))
            {
                // Any nonzero boolVal counts as true, not only 1.
                if (paramVal.paramVal.boolVal == 0)
                    return (T)(object)false;
                else
                    return (T)(object)true;
            }
            else if (typeof(T) == typeof(float))
                return (T)(object)paramVal.paramVal.floatVal;
            else if (typeof(T) == typeof(ulong))
                return (T)(object)(ulong)paramVal.paramVal.longVal;
            // Reached only for a T outside long, int, uint, bool, float and ulong.
            throw new InvalidOperationException(string.Format("Type {0} is not supported.", typeof(T)));
        }

        /// <summary>
        /// Writes one parameter to the device. T is checked before any device call, so an
        /// unsupported type throws InvalidOperationException without touching the device. Device
        /// errors of any kind are logged and swallowed, so the caller gets no signal that the write
        /// failed.
        /// </summary>
        public void SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            var sndCoreKey = key as SoundCoreDeviceRepositoryKey;
            if (sndCoreKey == null)
                return;
            // Parameter id 0 is the one SpeakerConfigKey uses. The extra debug lines fire for
            // parameter 0 under any feature, not just ProcessingControl.
            if (sndCoreKey.SndCoreParam == 0u) //SB SpeakerConfig
            {
                Logger.Debug("Set speaker config....");
            }
            var paramVal = new _stParamValue();
            // Integer types are all sent as 32-bit dwords.
            if(typeof(T) == typeof(long))
            {
                paramVal.paramType = _etParamType.eParamType_Dword;
                // Only the low 32 bits of a long reach the device; for example, 4294967297 is sent
                // as 1.
                paramVal.paramVal.dwordVal = (uint)(long)(object)val;
            }
            else if(typeof(T) == typeof(uint) || typeof(T) == typeof(int))
            {
                paramVal.paramType = _etParamType.eParamType_Dword;
                // An int is unboxed as int and then converted, so both int and uint callers
                // reach the device.
                paramVal.paramVal.dwordVal = typeof(T) == typeof(int) ? (uint)(int)(object)val : (uint)(object)val;
            }
            else if(typeof(T) == typeof(bool))
            {
                paramVal.paramType = _etParamType.eParamType_Bool;
                if ((bool)(object)val)
                    paramVal.paramVal.boolVal = 1;
                else
                    paramVal.paramVal.boolVal = 0;
            }
            else if(typeof(T) == typeof(float))
            {
                paramVal.paramType = _etParamType.eParamType_Float;
                paramVal.paramVal.floatVal = (float)(object)val;
            }
            else if (typeof(T) == typeof(ulong))
            {
                paramVal.paramType = _etParamType.eParamType_Dword;
                // Same 32-bit cut as for long; 0x100000005 is sent as 5.
                paramVal.paramVal.dwordVal = (uint)((ulong)(object)val);
            }
            else
            {
                // Thrown before CreateParam, so nothing is sent for an unsupported type.
                throw new InvalidOperationException(string.Format("Type {0} is not supported.", typeof(T)));
            }
            // The param is built after the value so that a type error never reaches the dictionary
            // lookup or the device.
            _stParam param = CreateParam(sndCoreKey);
            try
            {
                soundCore.SetParamValue(param, paramVal);
                if (sndCoreKey.SndCoreParam == 0u) //SB SpeakerConfig
                {
                    Logger.Debug("Set speaker config successfuly....");
                }
            }
            catch (System.UnauthorizedAccessException error)
            {
                Logger.Error(string.Format("UnauthorizedAccessException occurred when trying to set value {0}, of type {1} for key {2}, exception is {3}",
                             val, typeof(T), key, error));
            }
            catch (System.Exception error)
            {
                Logger.Error(string.Format("Exception occurred when trying to set value {0}, of type {1} for key {2}, exception is {3}",
                             val, typeof(T), key, error));
            }

        }

        /// <summary>
        /// Asks the device for its active context and restores every setting in that context to
        /// defaults. The stored currentContext is not used here, and errors are logged rather than
        /// thrown.
        /// </summary>
        public void RestoreDefault()
        {
            try
            {
                /// Get current context 
                _etContext deviceContext = _etContext.eContext_Invalid;
                // Starts from eContext_Invalid; if GetContext throws, the catch blocks handle it
                // and SetContext is never called.
                soundCore.GetContext(out deviceContext);

                /// Set current context to eRestoreState_AllDefault
                soundCore.SetContext(deviceContext, _etRestoreState.eRestoreState_AllDefault);
            }
            catch (System.UnauthorizedAccessException error)
            {
                Logger.Error(string.Format("UnauthorizedAccessException occurred when trying to set SetContext, exception is {0}",
                             error));
            }
            catch (System.Exception error)
            {
                Logger.Error(string.Format("Exception occurred when trying to set SetContext, exception is {0}",                                            
                             error));
            }
        }

        //SB SpeakerConfig
        public uint GetSpeakerConfig()
        {
            // The speaker config is a plain dword under ProcessingControl with parameter 0; a
            // failed read returns 0.
            return GetValue<uint>(SpeakerConfigKey, DeviceRepositoryLocation.Talrerio);
        }

        public void SetSpeakerConfig(uint speakerConfig)
        {
            SetValue(SpeakerConfigKey, speakerConfig, DeviceRepositoryLocation.Talrerio);
        }

        public void SetFullRangeSpeakerMask(uint fullRangeSpeakerMask)
        {
        }
        /// <summary>
        /// Only a real COM object is cast to IEventNotify to unregister its callback; a managed
        /// ISoundCore is left alone.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            if (soundCore != null && Marshal.IsComObject(soundCore))
            {
                ((IEventNotify)soundCore).UnregisterEventCallback();
            }
        }
        public void Dispose()
        {
            ReleaseUnmanagedResources();
        }
        /// <summary>
        /// Lists every speaker config the device offers by asking for index 0, 1, 2 and so on
        /// through the ex-style call. The first failing index ends the list, so a device that fails
        /// at index 0 gives an empty list.
        /// </summary>
        public List<_stEnumSpeakerConfigData> GetSpeakerConfigList()
        {
            List<_stEnumSpeakerConfigData> result = new List<_stEnumSpeakerConfigData>();
            var param = new _stParam
            {
                contextId = currentContext,
                featureId = _etFeature.eFeature_System_ProcessingControl,
                paramId =
                {
                    paramIdProcessingControl = _etParamProcessingControl.eParamProcessingControl_EnumSpeakerConfig
                }
            };
            // The index inside this struct is the cursor the device reads; the whole struct is
            // copied into the buffer before each call.
            var item = new _stEnumSpeakerConfigData { index = 0 };
            var enumSpeakerConfigData = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(item)),
                paramSize = (uint)Marshal.SizeOf(item)
            };
            // The only exit is a failed GetParamValueEx, which stands for "no entry at this
            // index".
            while (true)
            {
                // fDeleteOld is false because the struct is rewritten into the same buffer each
                // pass, and the buffer is released once with FreeHGlobal below.
                Marshal.StructureToPtr(item, enumSpeakerConfigData.paramData, false);
                var res = GetParamValueEx(param, ref enumSpeakerConfigData);
                if (!res)
                    break;
                var speakerConfig = (_stEnumSpeakerConfigData)Marshal.PtrToStructure(enumSpeakerConfigData.paramData, typeof(_stEnumSpeakerConfigData));
                result.Add(speakerConfig);
                // Only the local copy's index is raised; the buffer picks it up at the top of the
                // next pass.
                item.index++;
            }
            // Freed once after the loop, because the same allocation served every index.
            Marshal.FreeHGlobal(enumSpeakerConfigData.paramData);
            return result;
        }

        /// <summary>
        /// Enumerates the speaker EQ presets for one speaker config in the same index-until-failure
        /// way as GetSpeakerConfigList. The _stParam is built here because SpeakerEnhancement is
        /// not registered in SndCoreSetDict.
        /// </summary>
        public List<_stEnumSpeakerEnhancementPresetV2> GetSpeakerEqList(uint speakerConfig)
        {
            List<_stEnumSpeakerEnhancementPresetV2> result = new List<_stEnumSpeakerEnhancementPresetV2>();
            var param = new _stParam
            {
                contextId = currentContext,
                featureId = _etFeature.eFeature_Effects_SpeakerEnhancement,
                paramId =
                {
                    paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eParamSpeakerEnhancement_EnumPresetV2
                }
            };
            // The speaker config stays fixed for the whole loop; only SEPreset.index moves.
            var item = new _stEnumSpeakerEnhancementPresetV2
            {
                SEPreset = new _stSpeakerEnhancementPreset
                {
                    index = 0,
                    speakerConfig = speakerConfig
                }
            };
            var enumSpeakerEqData = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(item)),
                paramSize = (uint)Marshal.SizeOf(item)
            };
            while (true)
            {
                Marshal.StructureToPtr(item, enumSpeakerEqData.paramData, false);
                var res = GetParamValueEx(param, ref enumSpeakerEqData);
                if (!res)
                    break;
                var speakerEqData = (_stEnumSpeakerEnhancementPresetV2)Marshal.PtrToStructure(enumSpeakerEqData.paramData, typeof(_stEnumSpeakerEnhancementPresetV2));
                result.Add(speakerEqData);
                // SEPreset is a struct field reached through the local item, so this raises the
                // index inside item itself.
                item.SEPreset.index++;
            }
            Marshal.FreeHGlobal(enumSpeakerEqData.paramData);
            return result;
        }

        /// <summary>
        /// Reads the active EQ preset index for a speaker config. The device fills the same buffer
        /// that carried the request. A failed read returns 0, the same value as preset 0.
        /// </summary>
        public int GetCurrentSpeakerEQ(uint speakerConfig)
        {
            int result = 0;
            var param = new _stParam
            {
                contextId = currentContext,
                featureId = _etFeature.eFeature_Effects_SpeakerEnhancement,
                paramId =
                {
                    paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eParamSpeakerEnhancement_Preset
                }
            };
            // index is left at its default; the device is expected to read speakerConfig and write
            // back the active index.
            var item = new _stSpeakerEnhancementPreset
            {
                speakerConfig = speakerConfig
            };
            var speakerEqData = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(item)),
                paramSize = (uint)Marshal.SizeOf(item)
            };

            Marshal.StructureToPtr(item, speakerEqData.paramData, false);
            var res = GetParamValueEx(param, ref speakerEqData);
            if (res == true)
            {
                var presetData = (_stSpeakerEnhancementPreset)Marshal.PtrToStructure(speakerEqData.paramData, typeof(_stSpeakerEnhancementPreset));
                // Convert.ToInt32 throws OverflowException if the returned uint is above
                // int.MaxValue.
                result = Convert.ToInt32(presetData.index);
            }

            Marshal.FreeHGlobal(speakerEqData.paramData);
            return result;
        }

        /// <summary>
        /// Selects an EQ preset for a speaker config. The SetParamValueEx result is ignored, so a
        /// failure is not reported to the caller.
        /// </summary>
        public void SetCurrentSpeakerEQ(uint speakerConfig, int index)
        {
            var param = new _stParam
            {
                contextId = currentContext,
                featureId = _etFeature.eFeature_Effects_SpeakerEnhancement,
                paramId =
                {
                    paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eParamSpeakerEnhancement_Preset
                }
            };
            // Convert.ToUInt32 throws OverflowException for a negative index, before any unmanaged
            // memory is allocated.
            var item = new _stSpeakerEnhancementPreset
            {
                speakerConfig = speakerConfig,
                index = Convert.ToUInt32(index)
            };
            var speakerEqData = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(item)),
                paramSize = (uint)Marshal.SizeOf(item)
            };

            Marshal.StructureToPtr(item, speakerEqData.paramData, false);
            // SetParamValueEx catches every exception, so the free on the next line always runs.
            SetParamValueEx(param, ref speakerEqData);
            Marshal.FreeHGlobal(speakerEqData.paramData);
        }
        /// <summary>
        /// Enumerates the device's multiplex inputs in the same index-until-failure way as the
        /// other list methods, under the MalcolmDeviceControl feature.
        /// </summary>
        public List<_stEnumMultiplexInputItemsData> GetMultiplexInputList()
        {
            List<_stEnumMultiplexInputItemsData> result = new List<_stEnumMultiplexInputItemsData>();
            var param = new _stParam
            {
                contextId = currentContext,
                featureId = _etFeature.eFeature_System_MalcolmDeviceControl,
                paramId =
                {
                    paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eParamMalcolmDeviceControl_EnumMultiplexInputs
                }
            };
            var item = new _stEnumMultiplexInputItemsData { index = 0 };
            var multiplexInputData = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(item)),
                paramSize = (uint)Marshal.SizeOf(item)
            };
            while (true)
            {
                Marshal.StructureToPtr(item, multiplexInputData.paramData, false);
                var res = GetParamValueEx(param, ref multiplexInputData);
                if (!res)
                    break;
                var multiplexInput = (_stEnumMultiplexInputItemsData)Marshal.PtrToStructure(multiplexInputData.paramData, typeof(_stEnumMultiplexInputItemsData));
                result.Add(multiplexInput);
                item.index++;
            }
            Marshal.FreeHGlobal(multiplexInputData.paramData);
            return result;
        }
        /// <summary>
        /// Turns any exception from the ex-style read into false. The enumeration loops use that
        /// false as their end marker, and the single reads use it as their failure signal.
        /// </summary>
        private bool GetParamValueEx(_stParam paramId, ref _PARAM_DATA paramData)
        {
            try
            {
                soundCore.GetParamValueEx_unsafe(paramId, ref paramData);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same mapping as GetParamValueEx for writes: any exception becomes false.
        /// </summary>
        private bool SetParamValueEx(_stParam paramId, ref _PARAM_DATA paramData)
        {
            try
            {
                soundCore.SetParamValueEx_unsafe(paramId, ref paramData);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the speaker config list once and turns each speakerMask into a SpeakerConfig.
        /// Later calls return the same list instance, so later device changes and caller edits to
        /// that list both show in every later result.
        /// </summary>
        public List<SpeakerConfig> GetSupportedConfigs()
        {
            // An empty list is cached too, so a device that returned nothing is not asked again.
            if (supportedSpeakerConfigs != null)
                return supportedSpeakerConfigs;

            var configs = GetSpeakerConfigList();
            supportedSpeakerConfigs = new List<SpeakerConfig>();
            foreach (var config in configs)
            {
                // The conversion works only from speakerMask; the other fields of each enumerated
                // entry are dropped.
                supportedSpeakerConfigs.Add(SpeakerConfig.GetSpeakerConfig(config.speakerMask));
            }
            return supportedSpeakerConfigs;
        }

        public List<uint> GetSupportedMsChannelMasks()
        {
            // Keeps the order of GetSupportedConfigs, so the index in this list matches the index
            // in GetSupportedSpeakerModes.
            return GetSupportedConfigs().Select(c => c.SpeakerChannelMask).ToList();
        }

        public List<SpeakerMode> GetSupportedSpeakerModes()
        {
            return GetSupportedConfigs().Select(c => c.SpeakerMode).ToList();
        }

        // Feature support starts..
        public IFeatureChecker FeatureChecker { get; set; }
        /// <summary>
        /// Forwards to the checker given at construction; it throws NullReferenceException if
        /// FeatureChecker was set to null.
        /// </summary>
        public bool IsSupported(string featureId, DeviceEndpoint ep = null) => FeatureChecker.IsSupported(featureId, ep);
        // Feature support ends..

        public virtual IDeviceRepositoryKey GetKey(string name, DeviceEndpointType deviceEndpointType = DeviceEndpointType.Apo,
            DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            // Key creation goes to the shared SoundCoreDeviceRepoKeyFactory singleton and involves
            // no device state.
            return SoundCoreDeviceRepoKeyFactory.Instance.GetKey(name, deviceEndpointType, deviceRepoKeyType);
        }

        /// <summary>
        /// Generic enumeration for any registered feature. Each entry is laid out as a 32-bit index
        /// followed by a T payload, and indices are asked for until the device call fails. A key of
        /// another repository type gives an empty list.
        /// </summary>
        public List<EnumerableData<T>> EnumerateList<T>(IDeviceRepositoryKey key)
        {
            var sndCoreKey = key as SoundCoreDeviceRepositoryKey;
            List<EnumerableData<T>> result = new List<EnumerableData<T>>();

            if (sndCoreKey == null)
                return result;

            var param = CreateParam(sndCoreKey);
            var item = new EnumerableData<T> { Index = 0 };
            // One buffer sized for index plus payload is reused for every index and freed after
            // the loop.
            int size = Marshal.SizeOf(item);
            var enumData = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(size),
                paramSize = (uint)size
            };
            while (true)
            {
                // The offset equals the size of the boxed uint Index, 4 bytes, so the payload
                // starts right after the index.
                var offset = Marshal.SizeOf(item.Index);
                Marshal.WriteInt32(enumData.paramData, (int)item.Index);
                Marshal.StructureToPtr(item.Data, enumData.paramData + offset, false);
                var res = GetParamValueEx(param, ref enumData);
                if (!res)
                    break;
                // The index is read back from the buffer instead of taken from the loop counter,
                // so each result carries whatever index the device wrote.
                var readIndex = (uint)Marshal.ReadInt32(enumData.paramData);
                var data = (T)Marshal.PtrToStructure(enumData.paramData + offset, typeof(T));
                result.Add(new EnumerableData<T> { Index = readIndex, Data = data });
                item.Index++;
            }

            Marshal.FreeHGlobal(enumData.paramData);
            return result;
        }

        /// <summary>
        /// Reads the active preset id for a key through a _stPresetData buffer. It returns 0 for a
        /// key of another repository type, for a failed read and for preset 0 alike.
        /// </summary>
        public uint GetActivePreset(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            var sndCoreKey = key as SoundCoreDeviceRepositoryKey;
            uint presetId = 0;
            if (sndCoreKey == null)
                return 0;

            var param = CreateParam(sndCoreKey);
            var data = new _stPresetData();
            var state = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(data)),
                paramSize = (uint)Marshal.SizeOf(data)
            };

            try
            {
                // GetParamValueEx already turns exceptions from the device call into false; the
                // catch blocks below only see exceptions from PtrToStructure.
                if (GetParamValueEx(param, ref state))
                {
                    data = (_stPresetData)Marshal.PtrToStructure(state.paramData, typeof(_stPresetData));
                    presetId = data.presetId;
                }

            }
            catch (System.UnauthorizedAccessException)
            {
                return 0;
            }
            catch (System.Runtime.InteropServices.COMException error)
            {
                Logger.Error(string.Format("UnauthorizedAccessException occurred when trying to set value of type {0} for key {1}, exception is {2}",
                            typeof(uint), key, error));
                return 0;
            }
            finally
            {
                Marshal.FreeHGlobal(state.paramData);
            }
            // The finally block has freed the buffer on every path before this return.
            return presetId;

        }

        /// <summary>
        /// Writes a preset id for a key through a _stPresetData buffer. Failures are not reported
        /// to the caller.
        /// </summary>
        public void SetActivePreset(IDeviceRepositoryKey key, uint index, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {

            var sndCoreKey = key as SoundCoreDeviceRepositoryKey;
            if (sndCoreKey == null)
                return;

            var data = new _stPresetData
            {
                presetId = index
            };
            var state = new _PARAM_DATA
            {
                paramData = Marshal.AllocHGlobal(Marshal.SizeOf(data)),
                paramSize = (uint)Marshal.SizeOf(data)
            };


            var param = CreateParam(sndCoreKey);

            // The buffer must hold the preset data before the call, since SetParamValueEx hands it
            // to the device by reference.
            Marshal.StructureToPtr(data, state.paramData, false);

            try
            {
                // The boolean result is dropped, so a failed write looks the same to the caller as
                // a successful one.
                SetParamValueEx(param, ref state);
            }
            catch (System.UnauthorizedAccessException error)
            {
                Logger.Error(string.Format("UnauthorizedAccessException occurred when trying to set ActivePreset, exception is {0}",
                             error));
            }
            catch (System.Exception error)
            {
                Logger.Error(string.Format("Exception occurred when trying to set value ActivePreset, exception is {0}",
                             error));
            }
            // Runs on every path, because SetParamValueEx never throws.
            Marshal.FreeHGlobal(state.paramData);
        }
    }
}
