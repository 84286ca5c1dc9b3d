/*
 * Runs a speaker channel test page. It reads the device's aggregated speaker configuration, builds
 * one speaker image and one wave image for each channel, and starts or stops test-tone playback
 * through a SpeakerTest instance. initializeFeature sets things up in a fixed order: first the
 * tester, then the channel layout, then the config-change subscription. It runs again whenever the
 * selected endpoints change. While a test plays, the active profile is swapped for a neutral one
 * and restored when the test ends or is cancelled. Status events from the tester show or hide
 * per-channel wave images, and the whole-test end marker resets the playing state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Render;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Utils;
using Talrerio.Platform.Profiles;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace ZalnoBex.UI.Framework.ViewModels.SpeakerChannelTest
{
    public class SpeakerTestPageViewModel : ProductPageViewModel
    {
        protected static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Fixed frame size exposed to the view through FrameWidth and FrameHeight; it does not
        /// change with the number of channels.
        /// </summary>
        private const double _FrameWidth = 550;
        private const double _FrameHeight = 390;

        public double FrameWidth
        {
            get
            {
                return _FrameWidth;
            }
        }

        public double FrameHeight
        {
            get
            {
                return _FrameHeight;
            }
        }

        public string TitleText
        {
            get
            {
                // The string is looked up on every read, so a view that re-reads the property
                // after a language change gets the new text.
                return Utility.GetLocalizedValue<string>("resChannelTest");
            }
        }

        private string _playbackCommandText;
        public string PlaybackCommandText
        {
            get
            {
                return this._playbackCommandText;
            }

            set
            {
                _playbackCommandText = value;
                RaisePropertyChanged(() => PlaybackCommandText);
            }
        }

        private string _ChannelTestDescription = "";
        public string ChannelTestDescription
        {
            get
            {
                return this._ChannelTestDescription;
            }

            set
            {
                _ChannelTestDescription = value;
                RaisePropertyChanged(() => ChannelTestDescription);
            }
        }

        private Visibility _HumanDiagramVisibility = Visibility.Collapsed;
        public Visibility HumanDiagramVisibility
        {
            get
            {
                return this._HumanDiagramVisibility;
            }

            set
            {
                _HumanDiagramVisibility = value;
                RaisePropertyChanged(() => HumanDiagramVisibility);
            }
        }

        private Visibility _HeadphoneDiagramVisibility = Visibility.Collapsed;
        public Visibility HeadphoneDiagramVisibility
        {
            get
            {
                return this._HeadphoneDiagramVisibility;
            }

            set
            {
                _HeadphoneDiagramVisibility = value;
                RaisePropertyChanged(() => HeadphoneDiagramVisibility);
            }
        }

        /// <summary>
        /// Holds the speaker images followed by the wave images for the current channels.
        /// UpdateChannels clears and refills it in place, so the bound view keeps the same
        /// collection instance.
        /// </summary>
        public ObservableCollection<SpeakerTestChannelImageViewModel> SpeakerTestChannelImageViewModels { get; private set; }

        /// <summary>
        /// Start-or-stop toggle for the whole layout, bound to a mouse event whose arguments are
        /// ignored.
        /// </summary>
        public RelayCommand<MouseButtonEventArgs> PlaybackCommand { get; set; }
        /// <summary>
        /// Per-channel toggle that takes an internal channel index and converts it to a single-bit
        /// mask before starting.
        /// </summary>
        public RelayCommand<int> SinglePlaybackCommand { get; set; }

        /// <summary>
        /// Captured at construction, so it belongs to the thread that created the view model;
        /// OnSelectedEndpointsChanged queues its work onto it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        private Renderer renderer = new Renderer();

        public SpeakerTestPageViewModel(Device device) : base(device)
        {
            // The collection must exist before initializeFeature runs, because UpdateChannels
            // clears and fills it.
            SpeakerTestChannelImageViewModels = new ObservableCollection<SpeakerTestChannelImageViewModel>();
            initializeFeature();
            // Runs after initializeFeature while isPlaying is still false, so the idle texts are
            // set.
            UpdateUIText();
            // In MVVM Light the bool argument is keepTargetAlive, so false lets the command
            // reference its handler weakly.
            PlaybackCommand = new RelayCommand<MouseButtonEventArgs>(HandlePlaybackCommand, false);
            SinglePlaybackCommand = new RelayCommand<int>(HandleSinglePlaybackCommand, false);
            // Repeats the check made in UpdateChannels, so the flag is also set when no feature
            // was found and UpdateChannels never ran.
            IsPageAvailable = speakerConfigFeature != null;
        }
 
        protected override void OnUILanguageChanged()
        {
            // Only the playback texts are refreshed here, since they depend on isPlaying as well
            // as on the language.
            UpdateUIText();
        }

        /// <summary>
        /// Update UI to indicate playback status
        /// </summary>
        protected void UpdateUIText()
        {
            // isPlaying decides which pair of strings is shown: when idle the page prompts the
            // user to start, and while playing it offers stop.
            if (!isPlaying)
            {
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resStrTest");
                ChannelTestDescription = Utility.GetLocalizedValue<string>("resSpkTestClickSpkToStart");
            }
            else
            {
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resStrStop");
                ChannelTestDescription = Utility.GetLocalizedValue<string>("resSpkTestPlayingTone");
            }
        }

        protected virtual void initializeFeature()
        {
            // Detaches from the previous feature before replacing it, so the old feature no longer
            // calls back into this page and repeated runs do not stack handlers.
            if (speakerConfigFeature != null) speakerConfigFeature.SpeakerConfigChangedHandler -= new SpeakerConfigChangedDelegate(SpeakerConfigChanged);
            speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (!(speakerConfigFeature is null))
            {
                // The tester is created before UpdateChannels, because UpdateChannels pushes the
                // speaker mode and mask into it. Reversing the order would leave a new tester
                // without a configuration.
                InitializeSpkTestFeature();
                UpdateChannels();
                // The handler is subscribed last, so a config change can only trigger
                // UpdateChannels once the tester and channel list already exist.
                speakerConfigFeature.SpeakerConfigChangedHandler += new SpeakerConfigChangedDelegate(SpeakerConfigChanged);
            }
        }

        private void HandleSinglePlaybackCommand(int talrerioChannelIndex)
        {
            // Example: index 4 maps to mask 0x10. An index outside 0–7 maps to uint.MaxValue,
            // which is passed on unchanged.
            uint channelMask = GetChannelMaskFromTalrerioChannel(talrerioChannelIndex);
            HandlePlaybackCommand(channelMask, true);
        }

        private void HandlePlaybackCommand(MouseButtonEventArgs obj)
        {
            // click to start playback
            HandlePlaybackCommand(speakerConfig.SpeakerChannelMask, false);
        }

        private void HandlePlaybackCommand(uint channelMask, bool bSingle)
        {
            // Both commands share this toggle, so while any test is running, either command stops
            // it instead of starting another.
            if (isPlaying)
            {
                // It is playing , cancel playback
                CancelPlayback();
            } else
            {
                StartPlayback(channelMask, bSingle);
            }
        }

        protected virtual void StartPlayback(uint channelMask, bool bSingle)
        {
            try
            {

                // The analytics event is sent before anything else, so it is recorded even if a
                // later step throws.
                GoogleAnalyticsTracker.Instance.SendEvent("SpeakerChannelTest ", "Start", "", 0);
                ProfileManager profileManager = ProfileManagerPool.Instance.GetProfileManager(device, null);
                if (!(profileManager is null))
                {
                    // The current profile id is saved before the neutral profile is activated;
                    // RestorePreviousProfile later puts the saved id back.
                    activeProfileId = profileManager.GetActiveProfileId();
                    profileManager.SetActiveProfileId(NeutralProfileId);
                }

                if (spkTestMgr != null)
                {
                    // The tester's wave-file language is set again on every start, so a UI
                    // language change made after the tester was created still applies to the next
                    // test.
                    string testWaveFileLanguage = LanguageSwitcher.Instance.GetCurrentLanguage();
                    spkTestMgr.SetLanguageSpeakerTestFile(testWaveFileLanguage);
                    if (bSingle)
                    {
                        spkTestMgr.StartSpeakerTest(channelMask);
                    }
                    else
                    {
                        spkTestMgr.StartSpeakersTest();
                    }
                }

                // isPlaying becomes true only after the start calls return. If one of them throws,
                // the catch block runs SpeakerTestDone instead.
                isPlaying = true;
                UpdateUIText();
                Logger.Debug($"Set isPlaying to {isPlaying}");
            }
            catch (Exception e)
            {
                // Clears the flag, resets the texts and restores the profile, so a failed start
                // does not leave the neutral profile active.
                SpeakerTestDone();
                Logger.Debug($"Exception occurred when trying to start playback, exception is {e}");
            }
        }

        protected virtual void RestorePreviousProfile()
        {
            // activeProfileId stays null until a start has read it, so nothing is restored before
            // the first test. It is not cleared afterwards, so each later restore reapplies the id
            // saved at the most recent start.
            if (activeProfileId != null)
            {
                ProfileManager profileManager = ProfileManagerPool.Instance.GetProfileManager(device, null);
                if (!(profileManager is null))
                {
                    profileManager.SetActiveProfileId(activeProfileId);
                }
            }
        }
        /// <summary>
        /// The int parameter is an internal channel index (from GetTalrerioChannelFromChannelMask),
        /// not a mask. Only the wave entry for that index changes, and -1 matches no entry.
        /// </summary>
        protected virtual void UpdateWaveImage(int talrerioChannelMask, Visibility visibility)
        {
            // Invoke runs synchronously on the application's UI thread, so the bound collection
            // and image properties are touched only there, whichever thread raised the tester
            // event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SpeakerTestChannelImageViewModel channelImageViewModel = SpeakerTestChannelImageViewModels.FirstOrDefault((SpeakerTestChannelImageViewModel vm) => vm.TalrerioChannelIndex == talrerioChannelMask && vm.ImageType == SpeakerTestChannelImageViewModel.SpeakerChannelImageType.Wave);
                if (channelImageViewModel != null)
                {
                    channelImageViewModel.VisibilityStatus = visibility;
                }
            });
        }

        /// <summary>
        /// Shared end-of-test path, used by the tester's final status event and by a failed start;
        /// CancelPlayback performs the same steps itself after stopping the tester.
        /// </summary>
        protected void SpeakerTestDone()
        {
            isPlaying = false;
            Logger.Debug($"Set isPlaying to {isPlaying}");
            UpdateUIText();
            RestorePreviousProfile();
        }

        private void CancelPlayback()
        {
            try
            {
                if (spkTestMgr != null)
                {
                    // The tester is stopped first. State is reset only if the stop call returns;
                    // an exception jumps to the catch block and leaves isPlaying true.
                    spkTestMgr.StopSpeakersTest();
                }
                isPlaying = false;
                UpdateUIText();
                Logger.Debug($"Set isPlaying to {isPlaying}");
                RestorePreviousProfile();
            }
            catch (Exception e)
            {
                Logger.Debug($"Exception occurred when trying to stop playback, exception is {e}");

            }
        }

        /// <summary>
        /// Update after speaker configuration changed
        /// </summary>
        /// <param name="parameters"></param>
        private void SpeakerConfigChanged(object parameters)
        {
            UpdateChannels();
        }

        protected virtual void UpdateChannels()
        {
            // Availability depends only on whether an aggregated feature exists. Without one, the
            // channel layout and the collection stay as they were.
            IsPageAvailable = speakerConfigFeature != null;
            ProductPageViewModelEventType productPageEvent = IsPageAvailable ? ProductPageViewModelEventType.FEATURE_AVAILABLE : ProductPageViewModelEventType.FEATURE_UNAVAILABLE;
            if (!IsPageAvailable) return;
            speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            // Set channels
            Boolean IsHeadphone = (speakerConfig.SpeakerMode == SpeakerMode.Headphones ||
                    speakerConfig.SpeakerMode == SpeakerMode.HeadphonesVirtual);
            HumanDiagramVisibility = IsHeadphone ? Visibility.Collapsed : Visibility.Visible;
            HeadphoneDiagramVisibility = IsHeadphone ? Visibility.Visible : Visibility.Collapsed;
            // The mask starts as the configured one and is replaced only for one device name in a
            // headphone mode: plain headphones get 0x63f and virtual headphones get 0x3.
            // Everything below uses this possibly replaced mask, both for the tester and for the
            // channel list.
            UInt32 SpeakerChannelMask = speakerConfig.SpeakerChannelMask;
            // use 7.1 channel mask for AE-5 test
            if ("AE5".Equals(device.DeviceName) && IsHeadphone)
            {
                if(speakerConfig.SpeakerMode == SpeakerMode.Headphones)
                    SpeakerChannelMask = 0x0000063fu;
                else if (speakerConfig.SpeakerMode == SpeakerMode.HeadphonesVirtual)
                    SpeakerChannelMask = 0x00000003u;

            }
            if (spkTestMgr != null)
            {
                spkTestMgr.UpdateSpeakerConfig(speakerConfig.SpeakerMode, SpeakerChannelMask);
            }
            // Convert channels
            talrerioChannels = ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(SpeakerChannelMask);

            // Rebuilds the collection on the UI thread. For N channels it ends with N speaker
            // entries followed by N wave entries, in the order returned by
            // ConvertMsChannelMaskToTalrerioChannels.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Display channel images
                SpeakerTestChannelImageViewModels.Clear();
                foreach (int channel in talrerioChannels)
                {
                    SpeakerTestChannelImageViewModels.Add(new SpeakerTestChannelImageViewModel(channel, SpeakerTestChannelImageViewModel.SpeakerChannelImageType.Speaker));
                }
                foreach (int channel in talrerioChannels)
                {
                    SpeakerTestChannelImageViewModels.Add(new SpeakerTestChannelImageViewModel(channel, SpeakerTestChannelImageViewModel.SpeakerChannelImageType.Wave));
                }
            });
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Queued at DataBind priority on the creating thread's dispatcher, so the rebuild runs
            // later and the caller does not wait for it.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug($"SpeakerTestPageViewModel OnSelectedEndpointsChanged start");
                initializeFeature();

                // When a feature exists, UpdateChannels has already set IsPageAvailable. This
                // comparison also covers a feature that has disappeared, in which case
                // UpdateChannels did not run.
                var isCurrentPageAvailable = speakerConfigFeature != null;
                if (IsPageAvailable != isCurrentPageAvailable)
                {
                    IsPageAvailable = isCurrentPageAvailable;
                    ProductPageViewModelEventType productPageEvent = IsPageAvailable ? ProductPageViewModelEventType.FEATURE_AVAILABLE : ProductPageViewModelEventType.FEATURE_UNAVAILABLE;
                }
                Logger.Debug($"SpeakerTestPageViewModel OnSelectedEndpointsChanged start");
            }), DispatcherPriority.DataBind);
        }

        private void InitializeSpkTestFeature()
        {
            // Any existing tester is detached and unloaded before a new one is made, so only one
            // tester raises status events into this page.
            if (spkTestMgr != null)
            {
                spkTestMgr.SpeakerTestStatusChanged -= SpeakerTestStatusChanged;
                spkTestMgr.Unload();
                spkTestMgr = null;
            }

            // A tester is created only when the device lists at least one endpoint. Otherwise
            // spkTestMgr stays null and the playback paths skip it.
            if (speakerConfigFeature != null && device != null
                && device.DeviceEndpoints != null
                && device.DeviceEndpoints.Count > 0)
            {
                string CurrentLanguage = LanguageSwitcher.Instance.GetCurrentLanguage(); ;
                spkTestMgr = new SpeakerTest(CurrentLanguage);
                spkTestMgr.SpeakerTestStatusChanged += new SpeakerTestStatusChangedEventHandler(SpeakerTestStatusChanged);
                // Render Device
                DeviceEndpoint selected_capture_ep = device.DeviceEndpoints.FirstOrDefault((DeviceEndpoint ep) => ep.DataFlow == EDataFlow.eRender);
                if (selected_capture_ep != null)
                {
                    spkTestMgr.SpeakerEndpointID = selected_capture_ep.DeviceEndpointId;
                }
            }
        }

        private void SpeakerTestStatusChanged(SpeakerTestStatusID AID, uint nSpeakerChannel)
        {
            // A channel value of uint.MaxValue marks the start or end of the whole test. Any other
            // value is a single-channel mask whose wave image is shown on begin and hidden on end.
            if (AID == SpeakerTestStatusID.SPEAKERTEST_STATUS_BEGIN)
            {
                if (nSpeakerChannel == uint.MaxValue)
                {
                    UpdateUIText();
                }
                else
                {
                    UpdateWaveImage(GetTalrerioChannelFromChannelMask(nSpeakerChannel), Visibility.Visible);
                }
            }
            else if (AID == SpeakerTestStatusID.SPEAKERTEST_STATUS_END)
            {
                if (nSpeakerChannel == uint.MaxValue)
                {
                    SpeakerTestDone();
                }
                else
                {
                    // Hidden keeps the image's layout space, unlike the Collapsed state used for
                    // the diagrams.
                    UpdateWaveImage(GetTalrerioChannelFromChannelMask(nSpeakerChannel), Visibility.Hidden);
                }
            }
        }

        /// <summary>
        /// Convert channel mask to Talrerio channel
        /// </summary>
        /// <param name="nSpeakerChannel"></param>
        /// <returns></returns>
        private int GetTalrerioChannelFromChannelMask(uint nSpeakerChannel)
        {
            // Each case is a single-bit mask, and the result is the index used by the images; for
            // example, 0x200 gives 6 and 0x8 gives 3. Any value not listed, including a mask with
            // several bits set, gives -1.
            switch (nSpeakerChannel)
            {
                case 0x00000001u:
                    return 0;

                case 0x00000002u:
                    return 1;

                case 0x00000004u:
                    return 2;

                case 0x00000010u:
                    return 4;

                case 0x00000020u:
                    return 5;

                case 0x00000200u:
                    return 6;

                case 0x00000400u:
                    return 7;

                case 0x00000008u:
                    return 3;

                default:
                    return -1;
            }
        }

        private UInt32 GetChannelMaskFromTalrerioChannel(int talrerioChannel)
        {
            // Inverse of GetTalrerioChannelFromChannelMask for indices 0–7, so a round trip
            // returns the starting value; any other index gives uint.MaxValue.
            switch (talrerioChannel)
            {
                case 0:
                    return 0x00000001u;

                case 1:
                    return 0x00000002u;

                case 2:
                    return 0x00000004u;

                case 4:
                    return 0x00000010u;

                case 5:
                    return 0x00000020u;

                case 6:
                    return 0x00000200u;

                case 7:
                    return 0x00000400u;

                case 3:
                    return 0x00000008u;

                default:
                    return uint.MaxValue;
            }
        }

        public void Unload()
        {
            // Drops the feature reference and unloads the tester; unlike OnDestroy, no event
            // handlers are detached here.
            speakerConfigFeature = null;
            if (spkTestMgr != null)
            {
                spkTestMgr.Unload();
                spkTestMgr = null;
            }
        }

        public override void OnDestroy()
        {
            // Base cleanup runs first. Both subscriptions are then removed before the tester is
            // unloaded, so neither source calls back into this page afterwards.
            base.OnDestroy();
            if (speakerConfigFeature != null) speakerConfigFeature.SpeakerConfigChangedHandler -= new SpeakerConfigChangedDelegate(SpeakerConfigChanged);
            if (spkTestMgr != null)
            {
                spkTestMgr.SpeakerTestStatusChanged -= SpeakerTestStatusChanged;
                spkTestMgr.Unload();
                spkTestMgr = null;
            }
        }

        /// <summary>
        /// Null when the device has no aggregated speaker configuration; page availability is
        /// derived from it.
        /// </summary>
        protected Talrerio.Platform.Devices.Selections.AggregatedSpeakerConfigFeature speakerConfigFeature;
        /// <summary>
        /// Last configuration read by UpdateChannels. The whole-layout command reads its mask, so
        /// it must be set before that command runs.
        /// </summary>
        protected SpeakerConfig speakerConfig;
        /// <summary>
        /// Internal channel indices for the current mask, in the order the converter returned them.
        /// </summary>
        protected List<int> talrerioChannels;
        protected SpeakerTest spkTestMgr;
        /// <summary>
        /// Marked volatile because it is written from the tester's status event path and read when
        /// handling commands and texts.
        /// </summary>
        protected volatile bool isPlaying;
        /// <summary>
        /// Profile id saved at playback start; null before the first start.
        /// </summary>
        protected string activeProfileId;
        /// <summary>
        /// Profile id that is active while a test plays.
        /// </summary>
        private const string NeutralProfileId = ("Neutral");
    }
}
