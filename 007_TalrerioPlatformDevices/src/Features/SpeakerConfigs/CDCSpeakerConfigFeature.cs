using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    /// <summary>
    /// Speaker Configuration CDC feature
    /// </summary>
    public class CDCSpeakerConfigFeature : BasicFeature, ISpeakerConfigFeature, IDevicePropertySupported, IRestoreable, IDevicePropertyNotifiable
    {
        /// <summary>
        /// Gets or sets speaker config service
        /// </summary>
        /// <value>Speaker config service</value>
        public ISpeakerConfigService SpeakerConfigService { get; set; }

        /// <summary>
        /// Initializes a new instance of CDCSpeakerConfigFeature
        /// </summary>
        /// <param name="deviceEndpoint">device endpoint</param>
        /// <param name="deviceRepository">device repository</param>
        /// <param name="featureId">feature id</param>
        public CDCSpeakerConfigFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId)
            : base(deviceEndpoint, deviceRepository, featureId)
        {
            // Keys are registered so that changes to the channel mask, full-range speakers and
            // device format raise property notifications for this feature.
            SpeakerConfigService = new SpeakerConfigService(deviceEndpoint);
            InterestedKeys.Add(deviceRepository.GetKey("ChannelMaskAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
            InterestedKeys.Add(deviceRepository.GetKey("FullRangeSpeakerAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
            InterestedKeys.Add(deviceRepository.GetKey("DeviceFormatAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));

            DeviceRepository = deviceRepository;
        }

        /// <summary>
        /// Gets speaker config
        /// </summary>
        /// <returns>speaker config</returns>
        public SpeakerConfig GetSpeakerConfig()
        {
            var supportedSpeakerConfigs = GetSupportedSpeakerConfigs();
            var speakerConfigMask = DeviceRepository.GetSpeakerConfig();
            // Only the channel mask is matched here, and the mode is ignored. The first supported
            // config with that mask wins.
            var speakerConfig = supportedSpeakerConfigs.FirstOrDefault(config => config.SpeakerChannelMask == speakerConfigMask);

            if (speakerConfig == null)
            {
                // If the stored mask is not supported, it falls back to the first external config,
                // then to the first headphone config, and writes the chosen one back to the store.
                speakerConfig = supportedSpeakerConfigs.FirstOrDefault(config => config.SpeakerMode == SpeakerMode.SpeakerModeExternal);

                if (speakerConfig == null)
                {
                    speakerConfig = supportedSpeakerConfigs.FirstOrDefault(config => config.SpeakerMode == SpeakerMode.SpeakerModeHeadPhone);
                }

                // If neither fallback exists, the first supported config is used. Nothing is
                // written back when no config is supported at all.
                if (speakerConfig == null)
                {
                    speakerConfig = supportedSpeakerConfigs.FirstOrDefault();
                }

                if (speakerConfig != null)
                {
                    SetSpeakerConfig(speakerConfig);
                }
            }

            return speakerConfig;
        }
        
        /// <summary>
        /// Gets supported speaker configs
        /// </summary>
        /// <returns>supported speaker configs</returns>
        public List<SpeakerConfig> GetSupportedSpeakerConfigs()
        {
            return SpeakerConfigService.GetSupportedConfigs();
        }

        /// <summary>
        /// Sets speaker config
        /// </summary>
        /// <param name="config">provided speaker config</param>
        public void SetSpeakerConfig(SpeakerConfig config, bool isSetCDC = true)
        {
            // Configs that are not supported are rejected. isSetCDC has no effect here. Only the
            // channel mask is stored, without the mode bits.
            if (!GetSupportedSpeakerConfigs().Contains(config))
            {
                throw new ArgumentException(string.Format("Speaker config {0} is not supported", config));
            }

            UInt32 speakerMask = config.SpeakerChannelMask;
            DeviceRepository.SetSpeakerConfig(speakerMask);
        }

        /// <summary>
        /// Gets supported speaker modes
        /// </summary>
        /// <returns>supported speaker modes</returns>
        public List<SpeakerMode> GetSupportedSpeakerModes()
        {
            return SpeakerConfigService.GetSupportedSpeakerModes();
        }


    }
}
