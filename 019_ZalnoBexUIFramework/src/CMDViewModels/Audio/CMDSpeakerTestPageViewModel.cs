/*
 * Adapts the shared speaker test page for CMD devices. UpdateChannels reads the speaker
 * configuration, preferring the physical channel mask and using fixed masks for headphone modes on
 * some products, then builds one speaker image and one wave image per channel on the UI thread.
 * UpdateWaveImage later toggles those wave images. StartPlayback records the master on/off,
 * SuperXFi and graphic EQ states in three fields and switches them off, and RestorePreviousProfile
 * reads those fields to switch them back on.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Utils;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Calibration;
using ZalnoBex.UI.Framework.ViewModels.SpeakerChannelTest;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.ViewModels;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    /// <summary>
    /// CMD speaker test page and Speaker channel test page are exactly the same
    /// Create CMDSpeakerTestPageViewModel to override SpeakerTestPageViewModel to regulate creating different pages
    /// Create CMDSpeakerChannelImageViewModel to override SpeakerChannelImageViewModel to support outputting different images
    /// </summary>
    public class CMDSpeakerTestPageViewModel : SpeakerTestPageViewModel
    {
        /// <summary>
        /// StartPlayback fills these flags and RestorePreviousProfile re-enables only the features
        /// whose flag is true. A flag changes only when its feature is found, so otherwise it keeps
        /// its value from an earlier call.
        /// </summary>
        private bool SBXMasterOn = false;
        private bool EqOn = false;
        private bool SXFiOn = false;

        public ObservableCollection<CMDSpeakerChannelImageViewModel> SpeakerChannelImageViewModels { get; private set; }
        public CMDSpeakerTestPageViewModel(Device device)
            : base(device)
        { 
        }
        protected override void UpdateChannels()
        {
            SpeakerChannelImageViewModels = new ObservableCollection<CMDSpeakerChannelImageViewModel>();
            // Availability is set before the early returns, so a missing feature still marks the
            // page unavailable and leaves the new collection empty.
            IsPageAvailable = speakerConfigFeature != null;
            ProductPageViewModelEventType msgType = IsPageAvailable ? ProductPageViewModelEventType.ProductPageEventFeatureAvailable : ProductPageViewModelEventType.ProductPageEventFeatureUnavailable;
            if (!IsPageAvailable) return;
            speakerConfig = GetSpeakerConfig();
            if (speakerConfig == null) return;

            // Only the two headphone modes show the headphone diagram; every other mode shows the
            // human diagram, so exactly one of the two is visible.
            bool isHeadphone = speakerConfig.SpeakerMode == SpeakerMode.A7_Includes_5_1_Phyiscal_Headphone ||
                                speakerConfig.SpeakerMode == SpeakerMode.A7_Includes_7_1_Phyiscal_Headphone;
            HumanDiagramVisibility = isHeadphone ? Visibility.Collapsed : Visibility.Visible;
            HeadphoneDiagramVisibility = isHeadphone ? Visibility.Visible : Visibility.Collapsed;

            uint speakerChannelMask = speakerConfig.SpeakerChannelMask;
            if (isHeadphone)
            {
                // For headphone modes on products in Constants.AESeriesProducts or the device
                // named ZSE, a fixed mask per mode replaces the reported one; other devices keep
                // the mask from GetSpeakerConfig.
                if (Constants.AESeriesProducts.Contains(device.DeviceName) || device.DeviceName == "ZSE")
                {
                    if (speakerConfig.SpeakerMode == SpeakerMode.A7_Includes_7_1_Phyiscal_Headphone)
                    {
                        speakerChannelMask = 1599;//7.1 headphone
                    }
                    else if (speakerConfig.SpeakerMode == SpeakerMode.A7_Includes_5_1_Phyiscal_Headphone)
                    {
                        speakerChannelMask = 3;//2.0 headphone
                    }
                }
            }

            if (spkTestMgr != null)
            {
                spkTestMgr.UpdateSpeakerConfig(speakerConfig.SpeakerMode, speakerChannelMask);
            }
            talrerioChannels = ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(speakerChannelMask);
            var fullRangeSpeakerMask = UpdateFullRangeSpeakerMask();
            // Invoke blocks until the UI thread has run the lambda, so the collection is complete
            // when UpdateChannels returns. With two channels the order is speaker 1, speaker 2,
            // wave 1, wave 2.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SpeakerChannelImageViewModels.Clear();
                foreach (var talrerioChannel in talrerioChannels)
                {
                    //Add Speaker Image
                    var vm = new CMDSpeakerChannelImageViewModel(talrerioChannel, SpeakerChannelImageViewModel.SpeakerChannelImageType.Speaker);
                    vm.Init(fullRangeSpeakerMask);
                    SpeakerChannelImageViewModels.Add(vm);
                }
                //Add Wave Image
                foreach (var talrerioChannel in talrerioChannels)
                {
                    var vm = new CMDSpeakerChannelImageViewModel(talrerioChannel, SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave);
                    // Wave images get a default full-range mask; only speaker images receive the
                    // mask read from the device.
                    vm.Init(default(FullRangeSpeakerMask));
                    SpeakerChannelImageViewModels.Add(vm);
                }
            });
        }

        /// <summary>
        /// Finds the wave image whose TalrerioChannelIndex equals the argument and sets its
        /// visibility on the UI thread; if none matches, for example before UpdateChannels has
        /// built any, nothing changes.
        /// </summary>
        protected override void UpdateWaveImage(int talrerioChannelMask, Visibility visibility)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var vm = SpeakerChannelImageViewModels.FirstOrDefault(_ => _.TalrerioChannelIndex == talrerioChannelMask && _.ImageType == SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave);
                if (vm != null)
                {
                    vm.VisibilityStatus = visibility;
                }
            });
        }
        /// <summary>
        /// Returns null when the feature or its config is missing. The device named G6 gets the
        /// reported config unchanged; any other device gets a new config with the same mode and the
        /// physical mask when that mask is usable.
        /// </summary>
        protected virtual SpeakerConfig GetSpeakerConfig()
        {
            if (speakerConfigFeature == null)
            {
                Logger.Info("speakerConfigFeature is null.");
                return null;
            }
            var speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig == null)
            {
                Logger.Info("Cannot get SpeakerConfig.");
                return null;
            }

            if (device.DeviceName == "G6")
            {
                return speakerConfig;
            }

            // For CMD use PhysicalSpeakerConfig if available
            uint configMask = speakerConfigFeature.GetPhysicalSpeakerConfig();
            // The physical mask is rejected when it is 0, has all bits set, or is numerically
            // larger than the reported mask: with a reported 63, a physical 255 falls back to 63,
            // while a physical 3 is kept.
            if (configMask == 0 || configMask == uint.MaxValue || configMask > speakerConfig.SpeakerChannelMask)
            {
                configMask = speakerConfig.SpeakerChannelMask;
            }
            return new SpeakerConfig(speakerConfig.SpeakerMode, configMask);
        }

        /// <summary>
        /// Needs no null check because its only caller, UpdateChannels, returns early when
        /// speakerConfigFeature is null.
        /// </summary>
        private FullRangeSpeakerMask UpdateFullRangeSpeakerMask()
        {
            return speakerConfigFeature.GetFullRangeSpeakerMask();
        }

        /// <summary>
        /// Turns off the enabled effect features, then tests either the single channel in
        /// channelMask or all speakers, depending on bSingle. Pair each call with
        /// RestorePreviousProfile before the next, because a second call would read the features as
        /// already off and store false.
        /// </summary>
        protected override void StartPlayback(uint channelMask, bool bSingle)
        {
            try
            {
                GoogleAnalyticsTracker.Instance.SendEvent("SpeakerChannelTest ", "Start", "", 0);
                var masterSwitchFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.Playback);
                var SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId", EDataFlow.Playback);
                var eqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.Playback);
                if (masterSwitchFeature != null)
                {
                    SBXMasterOn = masterSwitchFeature.IsEnabled();
                    if (SBXMasterOn)
                        masterSwitchFeature.SetEnabled(false);
                }
                if (SXFiFeature != null)
                {
                    // IsEnabled runs on the thread pool while the caller blocks until its result
                    // is ready.
                    SXFiOn = Task.Run(() => SXFiFeature.IsEnabled()).GetAwaiter().GetResult();
                    if (SXFiOn)
                        SXFiFeature.SetEnabled(false);
                }
                if (eqFeature != null)
                {
                    EqOn = eqFeature.IsEnabled();
                    if (EqOn)
                        eqFeature.SetEnabled(false);
                }

                if (spkTestMgr != null)
                {
                    var language = LanguageSwitcher.Instance.GetCurrentLanguage();
                    spkTestMgr.SetLanguageSpeakerTestFile(language);
                    if (bSingle)
                    {
                        spkTestMgr.StartSpeakerTest(channelMask);
                    }
                    else
                    {
                        spkTestMgr.StartSpeakersTest();
                    }
                }
                isPlaying = true;
                UpdateUIText();
                Logger.Debug(string.Format("Set isPlaying to {0}", isPlaying));
            }
            catch (Exception e)
            {
                // An exception from the feature lookups or the test manager goes to
                // SpeakerTestDone; features switched off before it keep their stored flags.
                SpeakerTestDone();
                Logger.Debug(string.Format("Exception occurred when trying to start playback, exception is {0}", e));
            }
        }

        /// <summary>
        /// Fetches the three features again and only re-enables those recorded as on; a feature
        /// that cannot be found now stays off.
        /// </summary>
        protected override void RestorePreviousProfile()
        {
            var masterSwitchFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.Playback);
            var SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId", EDataFlow.Playback);
            var eqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.Playback);
            if (masterSwitchFeature != null && SBXMasterOn)
            {
                masterSwitchFeature.SetEnabled(true);
            }
            if (SXFiFeature != null && SXFiOn)
            {
                SXFiFeature.SetEnabled(true);
            }
            if (eqFeature != null && EqOn)
            {
                eqFeature.SetEnabled(true);
            }
        }       
    }

    /// <summary>
    /// Pairs a display name with an image that the FindResource converter produces from a string.
    /// </summary>
    public class FilterItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public ImageSource ImageSource { get; set; }
        public string Name { get; set; }

        public FilterItemViewModel(string imageSource, string name)
        {
            FindResource f_resource = new FindResource();
            // A null converter result leaves ImageSource null, and a non-null result of another
            // type makes the cast throw.
            ImageSource = (ImageSource)f_resource.Convert(imageSource, null, null, null);
            Name = name;
        }
    }
}
