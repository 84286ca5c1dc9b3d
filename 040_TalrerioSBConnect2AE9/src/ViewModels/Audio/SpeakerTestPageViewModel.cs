/*
 * Builds the configuration shown on the speaker test page by pairing the driver's speaker mode
 * with its physical channel mask. When there is no physical mask, the mode's own mask is used. On
 * Z-series devices in plain speaker mode, the full 0x3F mask is forced.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using ZalnoBex.UI.Framework.Utils;
using System;

namespace Talrerio.SBConnect2.AE9.ViewModels.Audio
{
    public class SpeakerTestPageViewModel : CMDSpeakerTestPageViewModel
    {
        #region Constructors

        public SpeakerTestPageViewModel(Device device)
            : base(device)
        {
        }
        #endregion

        #region Protected Methods

        protected override SpeakerConfig GetSpeakerConfig()
        {
            // Either missing source is logged and null is returned.
            if (speakerConfigFeature == null)
            {
                Logger.Info("speakerConfigFeature is null.");
                return null;
            }

            var config = speakerConfigFeature.GetSpeakerConfig();
            if (config == null)
            {
                Logger.Info("Cannot get SpeakerConfig.");
                return null;
            }

            var physicalChannelMask = speakerConfigFeature.GetPhysicalSpeakerConfig();
            // 0 and UInt32.MaxValue both mean no physical mask. Example: a non-Z device in SPEAKER
            // mode with mask 0x3F and physical mask 0x3 returns SPEAKER/0x3.
            if (physicalChannelMask == 0 || physicalChannelMask == UInt32.MaxValue)
                physicalChannelMask = config.SpeakerChannelMask;

            // Align with Z-Series
            if (Constants.ZSeriesProducts.Contains(device.DeviceName) &&
                config.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_SPEAKER)
                physicalChannelMask = 0x3F;

            return new SpeakerConfig(config.SpeakerMode, physicalChannelMask);
        }

        #endregion
    }
}
