/*
 * Manages speaker configuration for an endpoint whose audio processing stage and codec output path
 * must agree on headphone versus speaker. Supported configs, modes and channel masks are read once
 * from SpeakerConfigService in the constructor and cached, while current values live in the device
 * repository. SetSpeakerConfig is the write path for the mode, channel mask, full-range mask and
 * headphone override, and it can also push the matching output selection to the codec feature. In
 * the other direction, codec output-change events and SyncAPODeviceOutput both feed
 * SetAPOFromDevice. That method flips the config into or out of headphone mode and uses
 * LastSpeakerChannelMask for the way back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Documents;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    /// <summary>
    /// Depends on the codec output-mode feature passed to the constructor, whose repository key for
    /// the multiplex output parameter both features share.
    /// </summary>
    public class ApoCDCSpeakerConfigFeature : BasicFeature, ISpeakerConfigFeature, IDevicePropertySupported, IRestoreable, IDevicePropertyNotifiable,IApoCDCSpeakerConfigFeature
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These lists are filled once in the constructor and never refreshed, and the public
        /// getters hand out these same list instances.
        /// </summary>
        private List<SpeakerConfig> supportedConfigs;
        private List<SpeakerMode> supportedSpeakerModes;
        private List<uint> supportedMsChannelMasks;
        private readonly ChannelMaskSelectionAlgo channelMaskSelectionAlgo;
        private BasicFeature cdcFeature;

        public ISpeakerConfigService SpeakerConfigService { get; set; }

        /// <summary>
        /// The channel mask restored when leaving headphone mode. It starts at 2-channel and is
        /// overwritten by SyncAPODeviceOutput. SetSpeakerConfig updates it only for
        /// speaker-category modes, and only when the stored mask actually changes.
        /// </summary>
        public uint LastSpeakerChannelMask = SpeakerConfigConstants.SpeakerConfig2ChannelMask;
        public ApoCDCSpeakerConfigFeature(DeviceEndpoint deviceEndpoint,
            IDeviceRepository apoDeviceRepository,
            BasicFeature cdcOutputModeFeature,
            string featureId)
            : base(deviceEndpoint, apoDeviceRepository, featureId)
        {
            //Interest for apo
            InterestedKeys.Add(GetKey("ChannelMaskAttributeId"));
            InterestedKeys.Add(GetKey("SpeakerConfigHeadphoneOverrideAttributeId"));
            InterestedKeys.Add(GetKey("SpeakerModeAttributeId"));
            InterestedKeys.Add(GetKey("FullRangeSpeakerAttributeId"));
            InterestedKeys.Add(GetKey("DeviceFormatAttributeId"));

            // Realtek Integrated audio device
            InterestedKeys.Add(GetKey("RealtekHpAttributeId"));
            InterestedKeys.Add(GetKey("RealtekInternalSpeakerAttributeId"));
            
            // Set speaker config service
            SpeakerConfigService = new SpeakerConfigService(deviceEndpoint);

            // Get supported configs and speaker modes
            supportedConfigs = SpeakerConfigService.GetSupportedConfigs();
            supportedSpeakerModes = SpeakerConfigService.GetSupportedSpeakerModes();
            supportedMsChannelMasks = SpeakerConfigService.GetSupportedMsChannelMasks();
            channelMaskSelectionAlgo = new ChannelMaskSelectionAlgo();

            //Interest for cdc
            cdcFeature = cdcOutputModeFeature;
            // Adds the multiplex output parameter to the codec feature's interested keys before
            // subscribing to that feature's change event.
            cdcFeature.InterestedKeys.Add(cdcFeature.DeviceRepository.GetKey("MultiplexOutputParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));

            cdcFeature.DevicePropertyChangedEventHandler += CdcFeature_DevicePropertyChangedEventHandler;  
        }
        /// <summary>
        /// Applies a reported codec output mode with isSetCDC false, so the mode just reported is
        /// not written back to the codec. It then raises this feature's own change notification for
        /// the same key.
        /// </summary>
        private void CdcFeature_DevicePropertyChangedEventHandler(DevicePropertyChangedEvent devicePropertyChangedEvent)
        {
            var outputMode = devicePropertyChangedEvent.GetParamValue("CALLBACKVALUE");

            SetAPOFromDevice(outputMode, false);
            OnPropertyValueChanged(devicePropertyChangedEvent.Key);      
        }

        /// <summary>
        /// Only moves between the headphone and speaker categories, never within one. A null
        /// current config or a null output mode changes nothing. Example: with config external/0x3F
        /// and headphone output, the result is headphone/0x3F. A later non-headphone output then
        /// gives external mode with whatever LastSpeakerChannelMask holds.
        /// </summary>
        private void SetAPOFromDevice(object outputMode,bool isSetCDC=true)
        {
            var speakerConfig = GetSpeakerConfig();

            if (speakerConfig == null)
            {
                Logger.Info("Current speaker config is null");
                return;
            }

            if (outputMode != null)
            {
                if ((SpeakerOutputTargetMask)outputMode == SpeakerOutputTargetMask.Headphone)
                {
                    if (SpeakerConfig.GetSpeakerModeCategory(speakerConfig.SpeakerMode) != SpeakerModeCat.SpeakerModeCatHP)
                    {
                        // If this headphone pair is not in the supported list, SetSpeakerConfig
                        // substitutes the first supported headphone config, or writes nothing if
                        // there is none.
                        var speakerConfigHp = new SpeakerConfig(SpeakerMode.SpeakerModeHeadPhone, speakerConfig.SpeakerChannelMask);
                        SetSpeakerConfig(speakerConfigHp, isSetCDC);

                    }
                }
                else if ((SpeakerConfig.GetSpeakerModeCategory(speakerConfig.SpeakerMode) == SpeakerModeCat.SpeakerModeCatHP ))
                {

                    var speakerConfigExternal = new SpeakerConfig(SpeakerMode.SpeakerModeExternal,LastSpeakerChannelMask);
                    SetSpeakerConfig(speakerConfigExternal, isSetCDC);
                }
            }
 
        }


        /// <summary>
        /// Stores the caller's mask first, so it is the mask used if the config is currently
        /// headphone and the codec output is not. It then reads the codec output mode and applies
        /// it with isSetCDC true. Exceptions are logged and swallowed, and LastSpeakerChannelMask
        /// keeps the new value even on failure.
        /// </summary>
        public void SyncAPODeviceOutput(uint speakerChannelMask)
        {
            LastSpeakerChannelMask = speakerChannelMask;
                try
                {
                    var outputMode = cdcFeature.DeviceRepository.GetValue<UInt32>(
                        cdcFeature.DeviceRepository.GetKey("MultiplexOutputParameterId",
                        DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature),
                        DeviceRepositoryLocation.Talrerio);

                    SetAPOFromDevice(outputMode);
                }
                catch (FeatureCallFailedException ex)
                {
                    Logger.Info(string.Format("SyncAPODeviceOutput exception {0}", ex));
                }
                catch (Exception ex)
                {
                    Logger.Info(string.Format("SyncAPODeviceOutput exception {0}", ex));
                }
                   
        }

        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            base.OnPropertyValueChanged(propertykey);
        }

        /// <summary>
        /// Gets device repository key with provided key id
        /// </summary>
        /// <param name="keyId">key id</param>
        /// <returns>device repository key</returns>
        private IDeviceRepositoryKey GetKey(string keyId)
        {
            // Every key this feature uses is resolved as an APO feature key.
            return DeviceRepository.GetKey(keyId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }

        /// <summary>
        /// Gets supported speaker configs
        /// </summary>
        /// <returns>supported speaker configs</returns>
        public List<SpeakerConfig> GetSupportedSpeakerConfigs()
        {
            return supportedConfigs;
        }

        /// <summary>
        /// Gets supported speaker modes
        /// </summary>
        /// <returns>supported speaker modes</returns>
        public List<SpeakerMode> GetSupportedSpeakerModes()
        {
            return supportedSpeakerModes;
        }

        /// <summary>
        /// Gets supported MS channel masks
        /// </summary>
        /// <returns>supported MS channel masks</returns>
        public List<uint> GetSupportedMsChannelMasks()
        {
            return supportedMsChannelMasks;
        }

        /// <summary>
        /// Return weather the speaker config is supported
        /// </summary>
        /// <param name="speakerConfig">speaker config</param>
        /// <returns>whether it is supproted</returns>
        protected bool IsSupported(SpeakerConfig speakerConfig)
        {
            if (supportedConfigs == null || supportedConfigs.Count == 0)
            {
                return false;
            }

            // Contains uses SpeakerConfig.Equals, so both mode and mask must match.
            return supportedConfigs.Contains(speakerConfig) ? true : false;
        }

        /// <summary>
        /// Gets speaker config
        /// </summary>
        /// <returns>speaker config</returns>
        public SpeakerConfig GetSpeakerConfig()
        {
            // Mode and mask are read as separate repository values and are accepted only if that
            // exact pair appears in the supported list, guarding against stray stored values.
            SpeakerMode speakerMode = (SpeakerMode)DeviceRepository.GetValue<UInt64>(GetKey("SpeakerModeAttributeId"), DeviceRepositoryLocation.Talrerio);
            UInt32 channelMask = DeviceRepository.GetSpeakerConfig();

            //Check the list of supported speaker configs to prevent miss config from registry, such as out side value.
            var speakerConfig = supportedConfigs.FirstOrDefault(config => config.SpeakerMode == speakerMode && config.SpeakerChannelMask == channelMask);

            // Falls back to the first supported external config, then the first headphone config,
            // and persists the fallback through SetSpeakerConfig. A read can therefore change
            // repository state and, through SetSpeakerConfig's default isSetCDC, the codec output.
            if (speakerConfig == null)
            {
                speakerConfig = supportedConfigs.FirstOrDefault(config => config.SpeakerMode == SpeakerMode.SpeakerModeExternal);

                if(speakerConfig==null)
                {
                    speakerConfig = supportedConfigs.FirstOrDefault(config => config.SpeakerMode == SpeakerMode.SpeakerModeHeadPhone);
                }

                SetSpeakerConfig(speakerConfig);
            }

            return speakerConfig;
        }

        /// <summary>
        /// Define the default speaker mode.
        /// </summary>
        /// <returns> The default speaker mode</returns>
        protected SpeakerMode GetDefaultSpeakerMode()
        {
            return SpeakerMode.SpeakerModeExternal;
        }

        private uint GetDefaultChannelMask(SpeakerMode speakerMode)
        {
            return channelMaskSelectionAlgo.GetDefaultChannelMask(speakerMode, supportedMsChannelMasks);
        }

        /// <summary>
        /// Sets speaker config
        /// </summary>
        /// <param name="config">speaker config</param>
        public void SetSpeakerConfig(SpeakerConfig config,bool isSetCDC=true)
        {
            // With a null or empty supported list the call does nothing.
            if (supportedConfigs == null || supportedConfigs.Count == 0)
            {
                return;
            }

            //Check whether the speaker config is supported
            if (!supportedConfigs.Contains(config))
            {
                //Get the default speaker config
                var defaultConfig = supportedConfigs.FirstOrDefault(p => p.SpeakerMode == config.SpeakerMode);
                // An unsupported pair is replaced by the first supported config with the same
                // mode, with list order deciding. For example, external/0x3F becomes external/0x3
                // when only external/0x3 and external/0x63F are supported. If that mode has no
                // supported config at all, nothing is written.
                if (defaultConfig!=null)
                {
                    config = defaultConfig;
                }
                else
                {
                    return;
                }
                Logger.Info("Changed speakerconfig");
            }
            // The mode is always written. The channel mask, LastSpeakerChannelMask and the
            // full-range mask change only when the mode is not integrated and the mask differs
            // from the stored one.
            DeviceRepository.SetValue<UInt64>(GetKey("SpeakerModeAttributeId"), (uint)config.SpeakerMode, DeviceRepositoryLocation.Talrerio);

            var currentSetting = DeviceRepository.GetSpeakerConfig();
            if (config.SpeakerMode != SpeakerMode.SpeakerModeIntegrated)//Dont touch speaker config mask for internal speaker
            {
                if (currentSetting != config.SpeakerChannelMask)
                {
                    DeviceRepository.SetSpeakerConfig(config.SpeakerChannelMask);
                    if (SpeakerConfig.GetSpeakerModeCategory(config.SpeakerMode) == SpeakerModeCat.SpeakerModeCatSpeaker)
                    {
                        LastSpeakerChannelMask = config.SpeakerChannelMask;
                    }
                    // The full-range value keeps only the low-frequency bit: 0x8 for a mask with a
                    // subwoofer such as 0x3F, otherwise 0.
                    DeviceRepository.SetFullRangeSpeakerMask(config.SpeakerChannelMask & SpeakerConfigConstants.SpeakerLowFrequency);
                }
            }
            // The override flag is true only for plain headphone mode, not for direct-mode
            // headphone.
            SetHeadphoneOverride(SpeakerMode.SpeakerModeHeadPhone == config.SpeakerMode);

            // All repository writes above happen even when the codec is left untouched.
            if (!isSetCDC)
            {
                return;
            }

            // Headphone-category modes write 4 to the codec multiplex output parameter and all
            // other modes write 1.
            if (SpeakerConfig.GetSpeakerModeCategory(config.SpeakerMode) == SpeakerModeCat.SpeakerModeCatHP)
            {
                Logger.Info("Set headphone");
                cdcFeature.SetValue<uint>(4u, "MultiplexOutputParameterId");
            }
            else
            {
                Logger.Info("Set speaker");
                cdcFeature.SetValue<uint>(1u, "MultiplexOutputParameterId");
            }
        }

        private void SetHeadphoneOverride(bool isOverriding)
        {
            DeviceRepository.SetValue<bool>(GetKey("SpeakerConfigHeadphoneOverrideAttributeId"), isOverriding,DeviceRepositoryLocation.Talrerio);
        }

        /// <summary>
        /// Resets to external mode and to the highest-priority supported channel mask, writing each
        /// value only if it differs. Unlike SetSpeakerConfig, it leaves the headphone override,
        /// full-range mask, LastSpeakerChannelMask and codec output unchanged.
        /// </summary>
        public override void Restore()
        {
            // Set speaker mode to default
            SpeakerMode defaultSpeakerMode = GetDefaultSpeakerMode();
            SpeakerMode currentSpeakerMode = (SpeakerMode)DeviceRepository.GetValue<UInt64>(GetKey("SpeakerModeAttributeId"), DeviceRepositoryLocation.Talrerio);

            if (currentSpeakerMode != defaultSpeakerMode)
            {
                DeviceRepository.SetValue<UInt64>(GetKey("SpeakerModeAttributeId"), (UInt64)defaultSpeakerMode, DeviceRepositoryLocation.Talrerio);
            }

            // Set channel mask to default
            UInt32 defaultChannelMask = GetDefaultChannelMask(defaultSpeakerMode);
            UInt32 currentChannelMask = DeviceRepository.GetSpeakerConfig();

            // The default comes from ChannelMaskSelectionAlgo over the cached supported masks; for
            // example, 0x63F is chosen when 7.1 is supported.
            if (defaultChannelMask != currentChannelMask)
            {
                DeviceRepository.SetSpeakerConfig(defaultChannelMask);
            }
        }
    }
}
