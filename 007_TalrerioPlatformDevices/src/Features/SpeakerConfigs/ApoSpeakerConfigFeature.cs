/*
 * Keeps an APO endpoint's speaker mode, channel mask, headphone override and full-range speaker
 * mask in the device repository consistent with a list of supported speaker configurations. The
 * constructor resolves the feature keys and asks SpeakerConfigService once for the supported
 * configs, modes and masks, so those lists are snapshots for the life of the instance.
 * GetSpeakerConfig reads the stored pair and, when it is not supported, falls back to a default
 * config and writes it back through SetSpeakerConfig, which ignores anything outside the snapshot.
 * On endpoints exposing both Realtek switch keys, switch changes and Restore recompute the speaker
 * mode from the switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talrerio.Platform.CoreAudio.Constants;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Structures;
using Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest;
using Talrerio.Platform.Devices.Models;

using log4net;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public class ApoSpeakerConfigFeature : BasicFeature, ISpeakerConfigFeature, ISoundCoreSpeakerConfigFeature
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ISpeakerConfigService SpeakerConfigService { get; set; }

        /// <summary>
        /// Every supported mode paired with every supported mask, built once in the constructor;
        /// IsSupported and GetSpeakerConfig search only this list.
        /// </summary>
        private List<SpeakerConfig> supportedConfigs;
        private List<SpeakerMode> supportedSpeakerModes;
        private List<uint> supportedMsChannelMasks;
        /// <summary>
        /// True only when both Realtek switch keys resolve to non-null keys; it makes
        /// OnPropertyValueChanged and GetDefaultSpeakerMode follow the switches.
        /// </summary>
        private bool isRealtekEndpoint;
        private readonly ChannelMaskSelectionAlgo channelMaskSelectionAlgo;

        public ApoSpeakerConfigFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository, featureId)
        {
            InterestedKeys.Add(GetKey("ChannelMaskAttributeId"));
            InterestedKeys.Add(GetKey("SpeakerConfigHeadphoneOverrideAttributeId"));
            InterestedKeys.Add(GetKey("SpeakerModeAttributeId"));
            InterestedKeys.Add(GetKey("FullRangeSpeakerAttributeId"));
            InterestedKeys.Add(GetKey("DeviceFormatAttributeId"));
            InterestedKeys.Add(GetKey("RealtekHpAttributeId"));
            InterestedKeys.Add(GetKey("RealtekInternalSpeakerAttributeId"));
            this.SpeakerConfigService = new SpeakerConfigService(deviceEndpoint);
            // GetSupportedConfigs repeats the mode and mask queries internally, so the endpoint
            // formats are probed twice during construction.
            supportedConfigs = SpeakerConfigService.GetSupportedConfigs();
            supportedSpeakerModes = SpeakerConfigService.GetSupportedSpeakerModes();
            supportedMsChannelMasks = SpeakerConfigService.GetSupportedMsChannelMasks();

            isRealtekEndpoint = GetKey("RealtekHpAttributeId") != null
                && GetKey("RealtekInternalSpeakerAttributeId") != null;

            channelMaskSelectionAlgo = new ChannelMaskSelectionAlgo();
        }

        private IDeviceRepositoryKey GetKey(string keyId)
        {
            return this.DeviceRepository.GetKey(keyId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }


        /// <summary>
        /// These getters hand out the snapshot lists themselves, so a caller that modifies one
        /// changes what IsSupported sees.
        /// </summary>
        public List<SpeakerConfig> GetSupportedSpeakerConfigs()
        {
            return supportedConfigs;
        }

        public List<SpeakerMode> GetSupportedSpeakerModes()
        {
            return supportedSpeakerModes;
        }

        public List<uint> GetSupportedMsChannelMasks()
        {
            return supportedMsChannelMasks;
        }

        /// <summary>
        /// A null or empty snapshot means nothing is supported, which turns SetSpeakerConfig into a
        /// no-op.
        /// </summary>
        protected bool IsSupported(SpeakerConfig speakerConfig)
        {
            if (supportedConfigs == null || supportedConfigs.Count == 0)
            {
                return false;
            }

            return supportedConfigs.Contains(speakerConfig);
        }

        /// <summary>
        /// If the stored mode and device mask are not a supported pair, it falls back to the first
        /// External config, then the first HeadPhone config. Example: stored mode Integrated on an
        /// endpoint with no Integrated entries yields External paired with the first probed mask,
        /// and that pair is written. With an empty snapshot it returns null and writes nothing.
        /// </summary>
        public SpeakerConfig GetSpeakerConfig()
        {
            SpeakerMode speakerMode = (SpeakerMode)this.DeviceRepository.GetValue<UInt64>(this.GetKey("SpeakerModeAttributeId"));

            uint channelMask = DeviceRepository.GetSpeakerConfig();

            SpeakerConfig speakerConfig = supportedConfigs.FirstOrDefault(config => config.SpeakerMode == speakerMode && config.SpeakerChannelMask == channelMask);

            if (speakerConfig == null)
            {
                speakerConfig = supportedConfigs.FirstOrDefault(config => config.SpeakerMode == SpeakerMode.SpeakerModeExternal);

                if (speakerConfig == null)
                {
                    speakerConfig = supportedConfigs.FirstOrDefault(config => config.SpeakerMode == SpeakerMode.SpeakerModeHeadPhone);
                }

                // Runs only on the fallback path, so a read of an already supported pair never
                // writes to the repository.
                this.SetSpeakerConfig(speakerConfig);
            }

            return speakerConfig;
        }

        /// <summary>
        /// A Realtek switch change is handled here and does not reach the base handler; all other
        /// keys, and every key on non-Realtek endpoints, go to the base.
        /// </summary>
        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            // For Realtek, 
            //	When there's a change in Realtek Headphone Control Switch or Realtek Internal Speaker Control Switch
            //	we need to restore the speaker mode that corresponds to the switches. 
            if (isRealtekEndpoint &&
                (propertykey.Equals(GetKey("RealtekHpAttributeId")) ||
                 propertykey.Equals(GetKey("RealtekInternalSpeakerAttributeId"))))
            {
                Logger.Debug(string.Format("Realtek key has been changed {0}", propertykey));

                var defaultSpeakerMode = GetDefaultSpeakerMode();
                var currentSpeakerMode = (SpeakerMode)DeviceRepository.GetValue<UInt64>(GetKey("SpeakerModeAttributeId"));
                if (!defaultSpeakerMode.Equals(currentSpeakerMode))
                {
                    DeviceRepository.SetValue<UInt64>(GetKey("SpeakerModeAttributeId"), (UInt64)defaultSpeakerMode);
                }
            }
            else
            {
                base.OnPropertyValueChanged(propertykey);
            }
        }


        /// <summary>
        /// Headphone switch on gives HeadPhone, else internal speaker switch on gives Integrated,
        /// else External. Example: both switches reading 1 returns HeadPhone; any value other than
        /// 1 counts as off.
        /// </summary>
        protected SpeakerMode GetDefaultSpeakerMode()
        {
            if (isRealtekEndpoint == false)
            {
                return SpeakerMode.SpeakerModeExternal;
            }

            var realtekHpHeadphone = DeviceRepository.GetValue<UInt64>(GetKey("RealtekHpAttributeId"));
            var realtekInternalSpeaker = DeviceRepository.GetValue<UInt64>(GetKey("RealtekInternalSpeakerAttributeId"));

            // 1 means the switch is on
            if (realtekHpHeadphone == 1UL)
            {
                return SpeakerMode.SpeakerModeHeadPhone;
            }

            if (realtekInternalSpeaker == 1UL)
            {
                return SpeakerMode.SpeakerModeIntegrated;
            }
            return SpeakerMode.SpeakerModeExternal;
        }

        private uint GetDefaultChannelMask(SpeakerMode speakerMode)
        {
            return channelMaskSelectionAlgo.GetDefaultChannelMask(speakerMode, this.supportedMsChannelMasks);
        }

        /// <summary>
        /// Writes the mode unconditionally, writes channel mask and full-range mask only when the
        /// mode is not Integrated and the mask differs from the device, then the headphone
        /// override. Example: HeadPhone with mask 0x3F while the device holds 3 writes mask 0x3F,
        /// full-range mask 0x3F &amp; 8 = 8, and override true.
        /// </summary>
        public void SetSpeakerConfig(SpeakerConfig config, bool isSetCDC = true)
        {
            if (!IsSupported(config))
            {
                return;
            }

            // Set the speaker mode
            this.DeviceRepository.SetValue<UInt64>(this.GetKey("SpeakerModeAttributeId"), (UInt64)config.SpeakerMode);

            // Reset the CDC only on channel mask change
            // and not for integrated speaker
            uint speakerConfigInDevice = DeviceRepository.GetSpeakerConfig();

            if (config.SpeakerMode != SpeakerMode.SpeakerModeIntegrated &&
                (speakerConfigInDevice != config.SpeakerChannelMask))
            {
                this.DeviceRepository.SetSpeakerConfig(config.SpeakerChannelMask);
                this.DeviceRepository.SetFullRangeSpeakerMask(config.SpeakerChannelMask & 8u);
            }

            // set headphone override
            this.SetHeadphoneOverride(SpeakerMode.SpeakerModeHeadPhone == config.SpeakerMode);
        }

        private void SetHeadphoneOverride(bool isOverriding)
        {
            this.DeviceRepository.SetValue<bool>(this.GetKey("SpeakerConfigHeadphoneOverrideAttributeId"), isOverriding);
        }

        /// <summary>
        /// Writes the default mode and the algorithm's default mask for it, each only when it
        /// differs. Unlike SetSpeakerConfig it leaves the headphone override and full-range mask
        /// alone and writes the mask even for Integrated.
        /// </summary>
        public override void Restore()
        {
            var defaultSpeakerMode = GetDefaultSpeakerMode();
            var currentSpeakerMode = (SpeakerMode)DeviceRepository.GetValue<UInt64>(GetKey("SpeakerModeAttributeId"));
            if (!currentSpeakerMode.Equals( defaultSpeakerMode))
            {
                DeviceRepository.SetValue<UInt64>(GetKey("SpeakerModeAttributeId"), (UInt64)defaultSpeakerMode);
            }

            var defaultChannelMask = GetDefaultChannelMask(defaultSpeakerMode);
            var currentChannelMask = DeviceRepository.GetSpeakerConfig();
            if (defaultChannelMask != currentChannelMask)
            {
                DeviceRepository.SetSpeakerConfig(defaultChannelMask); 
            }            
        }

        #region ISoundCoreSpeakerConfigFeature implementation

        /// <summary>
        /// Read from the Microsoft location, not the Talrerio one.
        /// </summary>
        public uint GetPhysicalSpeakerConfig()
        {
            // SoundCore UI uses the value from the MS channel mask attribute
            // that's interleaved with the talrerio channel mask attribute
            return this.DeviceRepository.GetValue<uint>(this.GetKey("ChannelMaskAttributeId"),
                DeviceRepositoryLocation.Microsoft);
        }

        /// <summary>
        /// Written as UInt64, while GetPhysicalSpeakerConfig reads the same Microsoft-location key
        /// back as uint.
        /// </summary>
        public void SetPhysicalSpeakerConfig(uint config)
        {
            this.DeviceRepository.SetValue<UInt64>(this.GetKey("ChannelMaskAttributeId"),
                config, DeviceRepositoryLocation.Microsoft);
        }

        /// <summary>
        /// Builds a new list on each call from three fixed masks, independent of what the endpoint
        /// reported.
        /// </summary>
        public List<SpeakerConfig> GetAdditionalPhysicalSpeakerConfigs()
        {
            // Default implementation
            var configList = new List<SpeakerConfig>();
            configList.Add(SpeakerConfig.GetSpeakerConfig(0x0Bu));
            configList.Add(SpeakerConfig.GetSpeakerConfig(0x33u));
            configList.Add(SpeakerConfig.GetSpeakerConfig(0x3Bu));

            return configList;
        }

        /// <summary>
        /// 0 or 8 reads as None, 3 or 11 as FrontLR, and every other value as Surround. Example: 11
        /// is 3 with bit 8 added, so it still reads as FrontLR.
        /// </summary>
        public FullRangeSpeakerMask GetFullRangeSpeakerMask()
        {
            var fullRangeSpeakerSetting =
                this.DeviceRepository.GetValue<uint>(this.GetKey("FullRangeSpeakerAttributeId"),
                    DeviceRepositoryLocation.Microsoft);

            if (fullRangeSpeakerSetting == 0u || fullRangeSpeakerSetting ==
                8u)
            {
                return FullRangeSpeakerMask.None;
            }
            else if (fullRangeSpeakerSetting == 11u || 
                fullRangeSpeakerSetting == 3u)
            {
                return FullRangeSpeakerMask.FrontLR;
            }

            return FullRangeSpeakerMask.Surround;
        }

        /// <summary>
        /// Starts from the current device channel mask, not the previous full-range value. Since
        /// &amp; binds tighter than |, FrontLR gives (mask &amp; 8) | 1 | 2. Example with device
        /// mask 63: None stores 8, FrontLR stores 11, Surround stores 63, which
        /// GetFullRangeSpeakerMask reads back as None, FrontLR and Surround.
        /// </summary>
        public void SetFullRangeSpeakerMask(FullRangeSpeakerMask fullRangeSpeakerMask)
        {
            var channelMask = this.DeviceRepository.GetSpeakerConfig();
            switch (fullRangeSpeakerMask)
            {
                case FullRangeSpeakerMask.None:
                    channelMask = channelMask & 8u;
                    break;
                case FullRangeSpeakerMask.FrontLR:
                    channelMask = channelMask & 8u | 1u | 2u;
                    break;
                case FullRangeSpeakerMask.Surround:
                default:
                    break;
            }

            this.DeviceRepository.SetValue<UInt64>(this.GetKey("FullRangeSpeakerAttributeId"),
                channelMask, DeviceRepositoryLocation.Microsoft);
        }

        #endregion
    }
}
