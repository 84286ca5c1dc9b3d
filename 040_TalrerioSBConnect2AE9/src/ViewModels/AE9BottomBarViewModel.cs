/*
 * Chooses and applies the device's speaker configuration for a bottom bar whenever the headphone
 * toggle changes. The IsHeadphone setter first settles the direct-mode flag for
 * Constants.ZSeriesProducts devices, then calls SetOutputMode. SetOutputMode reads the current
 * config, rebuilds the supported list through UpdateSpeakerConfigList, picks a config, applies it
 * through aggregatedSpeakerConfigFeature, saves its channel mask in product settings and refreshes
 * the bar. The two methods share additionalConfigs, which records what was merged into
 * supportedSpeakerConfigs so the next rebuild can take it back out.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.BottomBar;
using ZalnoBex.UI.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.SBConnect2.AE9.ViewModels
{
    public class AE9BottomBarViewModel : BaseBottomBarViewModel
    {
        /// <summary>
        /// Holds the extra physical configs currently merged into supportedSpeakerConfigs, so the
        /// next UpdateSpeakerConfigList removes exactly those before adding a fresh set.
        /// </summary>
        private List<SpeakerConfig> additionalConfigs = new List<SpeakerConfig>();

        /// <summary>
        /// Both capabilities are fixed to false for this model.
        /// </summary>
        public override bool IsFentetiaStreaming => false;

        public override bool IsSPDIFDirect => false;

        public override bool IsHeadphone
        {
            get
            {
                return isHeadphone;
            }
            set
            {
                // Setting the same value again does no work and raises no change notifications.
                if (isHeadphone != value)
                {
                    isHeadphone = value;
                    // For listed products, turning headphones on remembers whether direct mode was
                    // on and switches it off. Turning them off restores the remembered flag, or
                    // false when no product settings exist.
                    if (Constants.ZSeriesProducts.Contains(device.DeviceName))
                    {
                        if (isHeadphone)
                        {
                            if (isDirect)
                            {
                                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetZLastSpDirectOn(true);
                                isDirect = false;
                            }
                            else
                            {
                                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetZLastSpDirectOn(false);
                            }
                        }
                        else
                        {
                            isDirect = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetZLastSpDirectOn() ?? false;
                        }
                    }
                    // Runs only after isDirect is settled, so output selection sees the final
                    // direct state.
                    SetOutputMode();
                    RaisePropertyChanged(() => IsHeadphone);
                    RaisePropertyChanged(() => SBXBtnToolTip);
                }
            }
        }

        public AE9BottomBarViewModel(Device device) : base(device)
        {
        }

        protected override void SetOutputMode()
        {
            SpeakerConfig config;
            SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            // With no current config there is nothing to base the choice on, so lists, device and
            // settings stay unchanged.
            if (speakerConfig == null)
                return;
            bool isDirectMode = speakerConfig.SpeakerMode == SpeakerMode.SPDIF || speakerConfig.SpeakerMode == SpeakerMode.DirectSpeaker || speakerConfig.SpeakerMode == SpeakerMode.DirectStereo;
            if (Constants.ZSeriesProducts.Contains(device.DeviceName))
            {
                // For listed products the tracked isDirect flag overrides the mode reported by the
                // device.
                isDirectMode = isDirect;
            }
            // Must run before selection because it rebuilds supportedSpeakerConfigs.
            UpdateSpeakerConfigList(isDirectMode);
            if (isDirectMode)
            {
                if (isHeadphone)
                {
                    if (Constants.ZSeriesProducts.Contains(device.DeviceName))
                    {
                        // Requires at least one headphone config.
                        config = supportedHeadphoneConfigs[0];
                    }
                    else
                    {
                        config = supportedHeadphoneConfigs.Find((SpeakerConfig c) => c.SpeakerMode == SpeakerMode.SPDIF);
                    }
                }
                else
                {
                    // uint.MaxValue means no saved mask and is replaced by 3. When the current
                    // mode is not SPDIF, the device's own mask wins, e.g. saved 7 with current
                    // DirectSpeaker mask 3 gives 3.
                    uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask() ?? uint.MaxValue;
                    if (spkChannelMask == uint.MaxValue)
                    {
                        spkChannelMask = 3u;
                    }
                    if (speakerConfig.SpeakerMode != SpeakerMode.SPDIF)
                    {
                        spkChannelMask = speakerConfig.SpeakerChannelMask;
                    }
                    config = supportedSpeakerConfigs.FirstOrDefault((SpeakerConfig c) => c.SpeakerMode == SpeakerMode.DirectSpeaker && c.SpeakerChannelMask == spkChannelMask);
                    if (config == null)
                    {
                        // Fallback when no DirectSpeaker entry has the wanted mask: any
                        // DirectSpeaker or DirectStereo entry with mask 3.
                        config = supportedSpeakerConfigs.FirstOrDefault((SpeakerConfig c) => (c.SpeakerMode == SpeakerMode.DirectSpeaker || c.SpeakerMode == SpeakerMode.DirectStereo) && c.SpeakerChannelMask == 3);
                    }
                }
            }
            else if (isHeadphone)
            {
                config = supportedHeadphoneConfigs[0];
            }
            else
            {
                uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? uint.MaxValue;
                // A missing or zero saved mask becomes 63, so the first supported entry with mask
                // 63 is chosen.
                if (spkChannelMask == uint.MaxValue || spkChannelMask == 0)
                {
                    spkChannelMask = 63u;
                }
                config = supportedSpeakerConfigs.FirstOrDefault((SpeakerConfig c) => c.SpeakerChannelMask == spkChannelMask);
                Logger.Debug(string.Format("spkChannelMask in SetOutputMode is: {0}.", spkChannelMask));
            }
            // With no match, the method logs and returns before applying or saving anything.
            if (config == null)
            {
                Logger.Info("config in SetOutputMode is null.");
                return;
            }
            if (!isHeadphone)
            {
                // Tests the isDirect field, not isDirectMode; for products outside the list the
                // two can differ.
                if (isDirect)
                {
                    aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
                    aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(config.SpeakerChannelMask);
                }
                else if (additionalConfigs.Exists((SpeakerConfig s) => s.SpeakerChannelMask == config.SpeakerChannelMask) || config.SpeakerChannelMask == 63 && !isDirectMode)
                {
                    aggregatedSpeakerConfigFeature.SetSpeakerConfig(new SpeakerConfig(SpeakerMode.LegacySpeaker, 63u));
                    aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(config.SpeakerChannelMask);
                }
                else
                {
                    aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
                }
            }
            else
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
            }
            // Direct and non-direct masks are saved in separate slots so each mode restores its
            // own choice. Headphone selections are not saved.
            if (!isHeadphone)
            {
                if (isDirectMode)
                {
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedDirectSpeakerChannelMask(config.SpeakerChannelMask);
                }
                else
                {
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedSpeakerChannelMask(config.SpeakerChannelMask);
                }
            }
            UpdateBottomBar();
        }

        private void UpdateSpeakerConfigList(bool isDirect)
        {
            // Removes, matching by channel mask, the entries added on the previous call.
            if (additionalConfigs.Count > 0)
            {
                foreach (SpeakerConfig item in additionalConfigs)
                {
                    supportedSpeakerConfigs.Remove(supportedSpeakerConfigs.FirstOrDefault((SpeakerConfig c) => c.SpeakerChannelMask == item.SpeakerChannelMask));
                }
                additionalConfigs.Clear();
            }
            // Refetched on every call, even in direct mode, so the Exists check in SetOutputMode
            // sees the current set.
            additionalConfigs = aggregatedSpeakerConfigFeature.GetAdditionalPhysicalSpeakerConfigs();
            if (!isDirect)
            {
                // In non-direct mode the additions are merged and the whole list is sorted by
                // ascending channel mask.
                supportedSpeakerConfigs = supportedSpeakerConfigs.Concat(additionalConfigs).OrderBy((SpeakerConfig p) => p.SpeakerChannelMask).ToList();
            }
        }
    }
}
