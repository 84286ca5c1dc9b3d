/*
 * Exposes speaker configuration for an endpoint whose repository stores mode and channels as one
 * packed value. It decodes that value with SpeakerConfig.GetSpeakerConfig and encodes it with
 * GetSpeakerConfigMask. Supported configs and modes are fetched from the injected service on every
 * call rather than cached. It also reads and writes a raw physical speaker config value, and maps
 * a stored full-range speaker mask to and from three levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public class SoundCoreSpeakerConfigFeature : BasicFeature, ISpeakerConfigFeature, IDevicePropertySupported, IRestoreable, IDevicePropertyNotifiable,ISoundCoreSpeakerConfigFeature
    {
        public ISpeakerConfigService SpeakerConfigService { get; set; }
        public SoundCoreSpeakerConfigFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, ISpeakerConfigService speakerConfigService)
            : base(deviceEndpoint, deviceRepository, featureId)
        {
            SpeakerConfigService = speakerConfigService;
            InterestedKeys.Add(deviceRepository.GetKey("SpeakerConfigAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
            InterestedKeys.Add(deviceRepository.GetKey("PhysicalSpeakerConfigAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
            InterestedKeys.Add(deviceRepository.GetKey("FullRangeSpeakerAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
        }

        public SpeakerConfig GetSpeakerConfig()
        {
            var speakerConfigMask = DeviceRepository.GetSpeakerConfig();
            // Any packed value decodes, even one outside the supported list, and unknown top bytes
            // read as external mode.
            return SpeakerConfig.GetSpeakerConfig(speakerConfigMask);
        }

        public List<SpeakerConfig> GetSupportedSpeakerConfigs()
        {
            return SpeakerConfigService.GetSupportedConfigs();
        }

        public void SetSpeakerConfig(SpeakerConfig config, bool isSetCDC = true)
        {
            // Unsupported configs throw here instead of being substituted.
            if (!GetSupportedSpeakerConfigs().Contains(config))
            {
                throw new ArgumentException(string.Format("Speaker config {0} is not supported", config));
            }

            // The packed value carries the channels twice, so external/0x3F is stored as 0x3F03F.
            uint speakerMask = SpeakerConfig.GetSpeakerConfigMask(config);
            DeviceRepository.SetSpeakerConfig(speakerMask);
        }

        public List<SpeakerMode> GetSupportedSpeakerModes()
        {
            return SpeakerConfigService.GetSupportedSpeakerModes();
        }

        public uint GetPhysicalSpeakerConfig()
        {
            return DeviceRepository.GetValue<UInt32>(DeviceRepository.GetKey("PhysicalSpeakerConfigAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), DeviceRepositoryLocation.Talrerio);
        }

        public void SetPhysicalSpeakerConfig(uint config)
        {
            DeviceRepository.SetValue<UInt32>(DeviceRepository.GetKey("PhysicalSpeakerConfigAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), config, DeviceRepositoryLocation.Talrerio);
        }

        public List<SpeakerConfig> GetAdditionalPhysicalSpeakerConfigs()
        {
            List<SpeakerConfig> speakerConfigList = new List<SpeakerConfig>();
            // These masks have a zero top byte, so each entry decodes to external mode with 0xB,
            // 0x33 or 0x3B.
            speakerConfigList.Add(SpeakerConfig.GetSpeakerConfig(SpeakerConfigConstants.SpeakerConfig21ChannelMask));
            speakerConfigList.Add(SpeakerConfig.GetSpeakerConfig(SpeakerConfigConstants.SpeakerConfig4ChannelMask));
            speakerConfigList.Add(SpeakerConfig.GetSpeakerConfig(SpeakerConfigConstants.SpeakerConfig41ChannelMask));

            return speakerConfigList;
        }

        public FullRangeSpeakerMask GetFullRangeSpeakerMask()
        {
            uint fullRangeSpeakerMask = DeviceRepository.GetValue<UInt32>(DeviceRepository.GetKey("FullRangeSpeakerAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), DeviceRepositoryLocation.Talrerio);
            // A value of 0 or 0x8 means none, and 0x3 or 0xB means front left/right. Any other
            // value, such as 0x3F, reads as surround.
            if (fullRangeSpeakerMask == 0 || fullRangeSpeakerMask == SpeakerConfigConstants.SpeakerLowFrequency)
            {
                return FullRangeSpeakerMask.None;
            }
            else if (fullRangeSpeakerMask == SpeakerConfigConstants.SpeakerConfig2ChannelMask || fullRangeSpeakerMask == SpeakerConfigConstants.SpeakerConfig2ChannelMask + SpeakerConfigConstants.SpeakerLowFrequency)
            {
                return FullRangeSpeakerMask.FrontLR;
            }
            return FullRangeSpeakerMask.Surround;
        }

        public void SetFullRangeSpeakerMask(FullRangeSpeakerMask fullRangeSpeakerMask)
        {
            // An enum value outside the three cases leaves this at UInt32.MaxValue, with all bits
            // set, and that is what gets written.
            uint fullRangeSpeakerValue = UInt32.MaxValue;
            switch (fullRangeSpeakerMask)
            {
                case FullRangeSpeakerMask.None:
                    fullRangeSpeakerValue = 0;
                    break;
                case FullRangeSpeakerMask.FrontLR:
                    fullRangeSpeakerValue = SpeakerConfigConstants.SpeakerConfig2ChannelMask;
                    break;
                case FullRangeSpeakerMask.Surround:
                    // Stores the current channel mask, so a 5.1 config stores 0x3F, which
                    // GetFullRangeSpeakerMask reads back as surround.
                    fullRangeSpeakerValue = GetSpeakerConfig().SpeakerChannelMask;
                    break;
                default:
                    break;
            }

            DeviceRepository.SetValue<UInt32>(DeviceRepository.GetKey("FullRangeSpeakerAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), fullRangeSpeakerValue, DeviceRepositoryLocation.Talrerio);
        }
    }
}
