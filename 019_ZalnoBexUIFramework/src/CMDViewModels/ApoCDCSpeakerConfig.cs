/*
 * Brings a device's speaker configuration into line with its headphone virtualization state, and
 * maps output flags to a speaker mode. SyncApoSpeakerConfigWithDevice reads the current and
 * supported configs from the aggregated speaker config feature. It treats the current mode as
 * virtualized or not, then reads the real virtualization state from the multiplex output feature,
 * or from the headphone output feature if that is absent. Only when the two disagree does it write
 * a new config, built from the channel mask saved in the product settings. GetApoSpeakerMode
 * stands alone and reads no device state.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using System;

namespace ZalnoBex.UI.Framework.CMDViewModels
{
    /// <summary>
    /// Collection of all APO Speaker Config checking event are here.
    /// </summary>
    public static class ApoCDCSpeakerConfig
    {
        #region Common Function that applied to wxhaling with card
        /// <summary>
        /// The function is to sync SpeakerConfig with device
        /// </summary>
        /// <param name="device">The specific device that may support Speaker Config</param>
        /// <param name="featureGetter">The specific feature getter</param>
        /// <returns>The Result of function </returns>
        public static SyncApoWithDeviceResult SyncApoSpeakerConfigWithDevice(Device device, IAggregatedFeatureGetter featureGetter)
        {
            // Either input missing ends the sync before any feature lookup, with the same
            // NullError used for every missing-data case below.
            if (device == null
                || featureGetter == null)
            {
                return SyncApoWithDeviceResult.NullError;
            }

            AggregatedSpeakerConfigFeature speakerConfigFeature = featureGetter.GetAggregatedSpeakerConfigFeature(device);

            if (speakerConfigFeature == null)
            {
                return SyncApoWithDeviceResult.NullError;
            }

            // The supported list is later searched for the chosen channel mask, so both values
            // must exist before any decision is made.
            Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerConfig speakerConfigId = speakerConfigFeature.GetSpeakerConfig();
            var speakerConfigs = speakerConfigFeature.GetSupportedSpeakerConfigs();

            if (speakerConfigId == null
            || speakerConfigs == null)
            {
                return SyncApoWithDeviceResult.NullError;
            }

            bool isSpeakerConfigId = false;
            // Any mode other than these two counts as not virtualized, including None.
            if (speakerConfigId.SpeakerMode == SpeakerMode.HertzX2Bypassed
            || speakerConfigId.SpeakerMode == SpeakerMode.StanHP)
            {
                //Our Lib left not defined Fentetia Headphone virtualized on/Off Id.
                //We map Fentetia headphone Virtualized off to Fentetia Headphone Virtualized on Mode.
                isSpeakerConfigId = true;
            }
            else
            {
                isSpeakerConfigId = false;
            }

            //Check HPVirtualization on/off
            AggregatedFeature outSettingFeature = featureGetter.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.Out);
            bool isHPVirOn = false;

            if (outSettingFeature != null)
            {
                // Only a value of exactly 4 counts as on; 0 and any other value count as off.
                uint outSetting = outSettingFeature.GetValue<uint>("MultiplexOutputParameterId");

                //0x04 Fentetia on
                //0x00 Fentetia off
                isHPVirOn = outSetting == 4 ? true : false;
            }
            else // headphone gen 1
            {
                // When there is no multiplex output feature, the headphone output feature decides,
                // and a device with neither cannot be synced.
                AggregatedHeadphoneOutputFeature headphoneOutput = featureGetter.GetAggregatedHeadphoneOutputFeature(device);
                if (headphoneOutput == null)
                {
                    return SyncApoWithDeviceResult.NullError;
                }

                isHPVirOn = headphoneOutput.IsEnabled();
            }

            // When the stored mode already matches the real virtualization state, nothing is
            // written and NotSync is returned.
            if (isSpeakerConfigId != isHPVirOn)
            {
                isSpeakerConfigId = isHPVirOn;
                #region judgine SpeakerConfigId
                // Returns uint.MaxValue when no product settings exist for this device name, and
                // that value is treated below as "no saved mask".
                uint productSelectedSpeakerConfigId = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? uint.MaxValue;

                uint SpeakerChannelMask = speakerConfigFeature.GetSpeakerConfig().SpeakerChannelMask;
                // The new mode follows the real virtualization state: StanHP when on, None when
                // off.
                SpeakerMode speakerMode = isSpeakerConfigId ? SpeakerMode.StanHP
                    : SpeakerMode.None;

                if (isSpeakerConfigId)
                {
                    // In headphone mode, the saved headphone mask replaces the saved speaker mask.
                    productSelectedSpeakerConfigId = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedHeadphoneChannelMask() ?? uint.MaxValue;
                }

                // Check if the Speaker Configuation is out of Range
                if (productSelectedSpeakerConfigId == uint.MaxValue
                  || productSelectedSpeakerConfigId == 0)
                {
                    if (SpeakerChannelMask != uint.MaxValue)
                    {
                        productSelectedSpeakerConfigId = speakerConfigFeature.GetSpeakerConfig().SpeakerChannelMask;
                    }
                }

                //do router convert
                if (!isSpeakerConfigId)
                {
                    // With virtualization off, the result always ends up as the device's current
                    // mask, whatever was saved.
                    if (productSelectedSpeakerConfigId != SpeakerChannelMask)
                    {
                        productSelectedSpeakerConfigId = SpeakerChannelMask;
                    }
                }

                // check if the Target DeviceConfiguation is supported right now. if the device not support, change it a defalut value which is 7.1 or stereo 
                int index = speakerConfigs.FindIndex(c => (c.SpeakerChannelMask == productSelectedSpeakerConfigId));

                if (index < 0)
                {
                    productSelectedSpeakerConfigId = isSpeakerConfigId ? 0x0000063F : 0x00000003u;
                }

                #endregion
                // The write happens only on this mismatch path, so a config the device already
                // matches is never rewritten.
                speakerConfigFeature.SetSpeakerConfig(new Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerConfig(speakerMode, productSelectedSpeakerConfigId));

                return SyncApoWithDeviceResult.Success;
            }

            return SyncApoWithDeviceResult.NotSync;
        }
        #endregion


        #region Common Function that applied to not connecting card

        #region Below function is apply to S8 only
        /// <summary>
        /// With a target feature, returns None only when both flags are false and StanHP otherwise.
        /// Without one, returns StanHP only when virtualization is on. The feature itself is only
        /// null-checked, never read.
        /// </summary>
        public static Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode GetApoSpeakerMode(AggregatedFeature outputTargetFeature, bool isHeadphone, bool isHPVirOn)
        {
            Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode mode = SpeakerMode.None;
            if (outputTargetFeature != null)
            {

                if (!isHeadphone && !isHPVirOn)
                {
                    return mode;
                }
                if (!isHeadphone && isHPVirOn)
                {
                    mode = SpeakerMode.StanHP;
                }
                else if (isHeadphone && !isHPVirOn)
                {
                    mode = SpeakerMode.StanHP;
                }
                else if (isHeadphone && isHPVirOn)
                {
                    mode = SpeakerMode.StanHP;
                }

            }
            else //For iReal7.1 Prod
            {
                if (isHPVirOn)
                {
                    return SpeakerMode.StanHP;
                }
            }

            return mode;
        }
        #endregion

        #endregion
    }
}
