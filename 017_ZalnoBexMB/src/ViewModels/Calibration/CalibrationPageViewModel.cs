/*
 * Drives the calibration page: it builds per-channel row and image view models from the device's
 * speaker configuration, shows the page only in stereo speaker mode, and runs test playback.
 * Starting playback saves the active profile and switches to the neutral one. It then starts the
 * renderer with a calibration buffer config and launches a worker thread that walks the same
 * config, showing each channel's wave image for that entry's duration. Cancel or the renderer's
 * completion callback clears isPlaying, resets the button text and restores the saved profile;
 * cancel also signals the event so the worker's timed waits end early. Distance unit changes from
 * user settings flow through DistUnit into every channel row.
 */
using ZalnoBex.UI.Framework.Converters;
using DistanceUnit = ZalnoBex.UI.Framework.Utils.DistanceUnit;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.MB.Converters;
using ZalnoBex.MB.Utilities;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Render;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Utils;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Profiles;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Talrerio.Platform.Analytics;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace ZalnoBex.MB.ViewModels.Calibration
{
    public class CalibrationPageViewModel : ProductPageViewModel
    {
        #region Speaker Channels
        /// <summary>
        /// used to draw channels in view
        /// </summary>
        public ObservableCollection<SpeakerChannelViewModel> SpeakerChannelViewModels { get; }

        /// <summary>
        /// used to draw image in view
        /// </summary>
        public ObservableCollection<SpeakerChannelImageViewModel> CalibrationImageViewModels { get; }

        private SpeakerChannelViewModel _selectedSpeakerViewModel;
        public SpeakerChannelViewModel SelectedSpeakerViewModel
        {
            get { return _selectedSpeakerViewModel; }
            // Setting null clears IsSelected on the current speaker but leaves the field
            // unchanged, so the getter still returns that speaker. A non-null value deselects the
            // old one, stores the new one and marks it selected. Re-setting the same speaker ends
            // with it selected, because the deselect runs before the reselect.
            set
            {
                //disable other speaker
                if (this._selectedSpeakerViewModel != null)
                {
                    this._selectedSpeakerViewModel.IsSelected = false;
                }

                //preserve other speaker
                if (value == null)
                {
                    return;
                }
                this._selectedSpeakerViewModel = value;

                //enable currently editing speaker
                this._selectedSpeakerViewModel.IsSelected = true;
            }
        }

        #endregion
        #region Playback Commands
        public RelayCommand<MouseButtonEventArgs> PlaybackCommand { get; set; }
        public RelayCommand<int> SinglePlaybackCommand { get; set; }

        // right bottom link on info line
        public RelayCommand OpenUrlCommand { get; private set; }

        /// <summary>
        /// open url in bottom right
        /// </summary>
        private void OpenUrl()
        {
            Utility.ProcessStart(Constants.CalibrationLearnMoreLink);
        }

        private DistanceUnit _distUnit;
        private string _distanceUnitStr;
        private DistanceUnit DistUnit
        {
            get { return _distUnit; }
            // Raises the distance header change and pushes the unit into every existing channel
            // row; rows created later get the unit through their constructor.
            set
            {
                _distUnit = value;
                RaisePropertyChanged(() => DistanceColumnStr);
                RefreshChannelDistUnit();
            }
        }

        public string DistanceColumnStr
        {
            get
            {
                // Prefers the abbreviated unit resource and falls back to the full word when it is
                // missing or empty; for feet the meter text is replaced entirely, and the result
                // is the distance label followed by a space and the unit in parentheses.
                var distUnitStr = Utility.GetResourceString("resCalibrationMeterAbbr");
                if(string.IsNullOrEmpty(distUnitStr))
                {
                    distUnitStr = Utility.GetResourceString("resCalibrationMeter");
                }

                if (DistUnit == DistanceUnit.Feet)
                {
                    distUnitStr = Utility.GetResourceString("resCalibrationFeetAbbr");
                    if(String.IsNullOrEmpty(distUnitStr))
                    {
                        distUnitStr = Utility.GetResourceString("resCalibrationFeet");
                    }
                }

                return Utility.GetResourceString("resCalibrationDistance") + " (" + distUnitStr + ")";
            }
        }

        public string LevelColumnStr
        {
            get
            {
                // Only the decibel abbreviation has a literal fallback, "dB"; the level label
                // itself is used as returned.
                var levelUnit = Utility.GetResourceString("resCalibrationDecibelAbbr");
                if (String.IsNullOrEmpty(levelUnit))
                    levelUnit = "dB";
                return Utility.GetResourceString("resCalibrationLevel") + " (" + levelUnit + ")";
            }
        }

        /// <summary>
        /// Re-reads localized strings after a language switch; the button text is chosen from
        /// isPlaying, and DistanceColumnStr is re-raised because it is computed anew on each get.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            if (!isPlaying)
            {
                PlaybackCommandText = Utility.GetResourceString("resCalibrationStart");
            }
            else
            {
                PlaybackCommandText = Utility.GetResourceString("resCalibrationStop");
            }

            RaisePropertyChanged(() => PlaybackCommandText);
            RaisePropertyChanged(() => DistanceColumnStr);
        }
        #endregion

        /// <summary>
        /// Handed to every SpeakerChannelViewModel created in UpdateChannels.
        /// </summary>
        private Talrerio.Platform.Devices.Selections.AggregatedFeature calibrationFeature;
        private AggregatedSpeakerConfigFeature speakerConfigFeature;
        /// <summary>
        /// Last configuration read by UpdateChannels; its SpeakerChannelMask is the mask used for
        /// full playback.
        /// </summary>
        private SpeakerConfig speakerConfig;
        private string _playbackCommandText;
        private Thread waveImageUpdatingThread;
        /// <summary>
        /// Volatile because it is written on the UI side and by the renderer callback but read by
        /// the wave-image worker thread.
        /// </summary>
        private volatile bool isPlaying = false;

        /// <summary>
        /// Starts unsignaled; StartPlayback resets it and CancelPlayback sets it, so the worker's
        /// WaitOne returns before the entry's duration ends.
        /// </summary>
        private ManualResetEvent waveImageUpdatingMre = new ManualResetEvent(false);
        /// <summary>
        /// Captured when the view model is constructed, so it is the dispatcher of the constructing
        /// thread.
        /// </summary>
        protected readonly System.Windows.Threading.Dispatcher mainThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        private Renderer renderer = new Renderer();

        /// <summary>
        /// Profile that was active before playback switched to NeutralProfileId; null until a start
        /// finds a profile manager.
        /// </summary>
        private string activeProfileId;
        private const string NeutralProfileId = "Neutral";

        public CalibrationPageViewModel(Device device) : base(device)
        {
            SpeakerChannelViewModels = new ObservableCollection<SpeakerChannelViewModel>();
            CalibrationImageViewModels = new ObservableCollection<SpeakerChannelImageViewModel>();
            // Must run after the collections exist, since UpdateChannels clears and fills them.
            initializeFeature();

            // Set after the rows exist, so the setter's refresh updates rows built with the
            // default unit.
            DistUnit = (DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();

            PlaybackCommandText = Utility.GetResourceString("resCalibrationStart");
            PlaybackCommand = new RelayCommand<MouseButtonEventArgs>(HandlePlaybackCommand);
            SinglePlaybackCommand = new RelayCommand<int>(HandleSinglePlaybackCommand);
            OpenUrlCommand = new RelayCommand(OpenUrl);

            UserManager.Instance.UserSettingsIO.PropertyChanged += OnSettingsChange;

            // With no speaker config feature the null-conditional yields null, the comparison is
            // false, and the page is unavailable.
            IsPageAvailable = speakerConfigFeature?.GetSpeakerConfig().SpeakerMode == SpeakerMode.Stereo;
        }

        /// <summary>
        /// Looks up the render-flow calibration feature and re-acquires the speaker config feature.
        /// The handler is detached from the old instance before the field is replaced, so repeated
        /// calls such as from UpdatePageAvailability leave no stale subscription. With no feature
        /// found, channels are not rebuilt and the collections keep their contents.
        /// </summary>
        private void initializeFeature()
        {
            calibrationFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender);


            if (speakerConfigFeature != null)
            {
                speakerConfigFeature.SpeakerConfigChangedHandler -= SpeakerConfigChanged;
            }
            speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (speakerConfigFeature != null)
            {
                UpdateChannels();

                speakerConfigFeature.SpeakerConfigChangedHandler += SpeakerConfigChanged;
            }
        }

        private void OnSettingsChange(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the "DistanceUnit" setting; other settings changes are ignored.
            if(e.PropertyName.Equals("DistanceUnit"))
            {
                DistUnit = (DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();
            }
        }

        private void HandleSinglePlaybackCommand(int msChannelIndex)
        {
            // Turns one channel index into a single-bit mask; index 2 gives 1 << 2 = 0x4. A uint
            // shift uses only the low five bits of the count, so only 0 to 31 give distinct masks.
            UInt32 singleChannelMask = (1U << msChannelIndex);
            HandlePlaybackCommand(singleChannelMask);
        }

        private void HandlePlaybackCommand(MouseButtonEventArgs e)
        {
            // The mouse event arguments are ignored; the whole channel mask of the last read
            // config is played.
            HandlePlaybackCommand(speakerConfig.SpeakerChannelMask);
        }

        private void HandlePlaybackCommand(UInt32 channelMask)
        {
            // One command toggles: a press while playing cancels, otherwise it starts with the
            // given mask.
            if (isPlaying)
                CancelPlayback();
            else
                StartPlayback(channelMask);
        }

        public string PlaybackCommandText
        {
            get { return this._playbackCommandText; }
            set
            {
                this._playbackCommandText = value;
                RaisePropertyChanged(() => PlaybackCommandText);
            }
        }


        private void StartPlayback(UInt32 channelMask)
        {
            try
            {
                GoogleAnalyticsTracker.Instance.SendEvent("Calibration", "Start", "", 0L);

                // With no render endpoint the method returns before any state changes, so
                // isPlaying stays false.
                var deviceEndpoint = device.DeviceEndpoints.FirstOrDefault(ep => ep.DataFlow == Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender);
                if (deviceEndpoint == null)
                {
                    return;
                }

                var profileManager = Talrerio.Platform.Profiles.ProfileManagerPool.Instance.GetProfileManager(device);
                if (profileManager != null)
                {
                    // Remembers the current profile before switching to neutral;
                    // RestorePreviousProfile switches back when playback ends or is cancelled.
                    activeProfileId = profileManager.GetActiveProfileId();
                    profileManager.SetActiveProfileId(NeutralProfileId);
                }
                // The same config object drives both the renderer and the worker loop, so wave
                // images follow the rendered entries in order.
                RenderBufferConfigContainer config = RenderBufferConfigFactory.Instance.CreateDefaultCalibrationConfig(channelMask);
                
                // CalibrationDone is handed to the renderer as its callback.
                renderer.Start(deviceEndpoint.DeviceEndpointId, config, CalibrationDone);

                // Reset here so a Set left over from an earlier cancel does not make every wait
                // return at once.
                waveImageUpdatingMre.Reset();
                waveImageUpdatingThread = new Thread(() =>
                {
                    try
                    {
                        // Tracks the last shown wave so gap entries and the final step hide that
                        // same image.
                        int currentChannelIndex = -1;
                        foreach (var bufferConfig in config.Container)
                        {
                            // Checked before every entry; after cancel or CalibrationDone the loop
                            // exits at the next entry.
                            if (!isPlaying)
                            {
                                break;
                            }
                            // ChannelIndex -1 marks an entry with no channel, and the last shown
                            // wave is hidden for its duration. Indices are converted to talrerio
                            // numbering because the image view models are keyed by talrerio index.
                            if (bufferConfig.ChannelIndex != -1)
                            {
                                UpdateWaveImage(ChannelUtils.ConvertChannelIndexMsToTalrerio(bufferConfig.ChannelIndex), Visibility.Visible);
                                currentChannelIndex = ChannelUtils.ConvertChannelIndexMsToTalrerio(bufferConfig.ChannelIndex);
                            }
                            else
                            {
                                UpdateWaveImage(currentChannelIndex, Visibility.Hidden);
                            }
                            // Blocks for the entry's duration, or less when CancelPlayback sets
                            // the event; the following isPlaying check then breaks the loop.
                            waveImageUpdatingMre.WaitOne(bufferConfig.DurationMilliSec);
                        }
                        // Hides the last wave whether the loop ran to the end or broke early.
                        UpdateWaveImage(currentChannelIndex, Visibility.Hidden);
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(string.Format("Exception occurred when updating wave images, exception is {0}", e));
                    }
                });

                // Must be true before the worker starts; otherwise its first check would see false
                // and exit at once.
                isPlaying = true;
                PlaybackCommandText = Utility.GetResourceString("resCalibrationCancel");
                Logger.Debug(string.Format("Set isPlaying to {0}", isPlaying));
                waveImageUpdatingThread.Start();
            }
            catch (Exception e)
            {
                // Any failure during start is logged after CalibrationDone resets the flag, the
                // button text and the profile.
                CalibrationDone();
                Logger.Debug(string.Format("Exception occurred when trying to start playback, exception is {0}", e));
            }
        }


        private void RestorePreviousProfile()
        {
            // Runs only when a profile was saved; the saved id is kept afterwards, not cleared.
            if (activeProfileId != null)
            {
                var profileManager = Talrerio.Platform.Profiles.ProfileManagerPool.Instance.GetProfileManager(device);
                profileManager?.SetActiveProfileId(activeProfileId);
            }
        }


        private void UpdateWaveImage(int talrerioChannelMask, Visibility visibility)
        {
            // Invoke is synchronous, so the worker waits until the UI thread has applied the
            // visibility. Only Wave images match, leaving the speaker icon of the same channel
            // untouched; an index with no matching image changes nothing.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var findImageVM = CalibrationImageViewModels.FirstOrDefault(vm => vm.TalrerioChannelIndex == talrerioChannelMask
                            && vm.ImageType == SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave);

                if (findImageVM != null)
                {
                    findImageVM.VisibilityStatus = visibility;
                }
            });
        }

        private void CalibrationDone()
        {
            // Does not signal the event, so a worker mid-wait finishes its current entry's
            // duration before seeing isPlaying false.
            isPlaying = false;
            Logger.Debug(string.Format("Set isPlaying to {0}", isPlaying));
            this.PlaybackCommandText = Utility.GetResourceString("resCalibrationStart");
            RestorePreviousProfile();
        }

        private void CancelPlayback()
        {
            // An exception at any step is logged and the steps after it are skipped.
            try
            {
                renderer.Stop();

                isPlaying = false;
                this.PlaybackCommandText = Utility.GetResourceString("resCalibrationStart");
                Logger.Debug(string.Format("Set isPlaying to {0}", isPlaying));

                // Wakes the worker from its current wait; the event stays set until the next
                // StartPlayback resets it.
                waveImageUpdatingMre.Set();
                RestorePreviousProfile();

            }
            catch (Exception e)
            {
                Logger.Debug(string.Format("Exception occurred when trying to stop playback, exception is {0}", e));
            }
        }

        private void SpeakerConfigChanged(object parameters)
        {
            UpdateChannels();
        }

        private void RefreshChannelDistUnit()
        {
            foreach (var model in this.SpeakerChannelViewModels)
            {
                model.DistUnit = this.DistUnit;
            }
        }

        /// <summary>
        /// Callers only reach this with speakerConfigFeature non-null. The availability event is
        /// raised on every call, changed or not, with the title resource key.
        /// </summary>
        private void UpdateChannels()
        {
            speakerConfig = speakerConfigFeature.GetSpeakerConfig();

            IsPageAvailable = speakerConfig.SpeakerMode == SpeakerMode.Stereo;
            var eventType = IsPageAvailable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageNotAvailable;
            ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, 
                "resCalibrationTitle"));

            // Channels come from the configured mask in talrerio numbering, which is what both row
            // and image view models are keyed by.
            var talrerioChannels = ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(speakerConfig.SpeakerChannelMask);

            CalibrationEffectParameterValueConvertor valueConvertor = new CalibrationEffectParameterValueConvertor();

            // The collections are bound to the view, so they are rebuilt on the UI thread; one
            // converter instance is shared by all rows.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                SpeakerChannelViewModels.Clear();
                foreach (var ch in talrerioChannels)
                {
                    SpeakerChannelViewModels.Add(new SpeakerChannelViewModel(ch, calibrationFeature, valueConvertor, DistUnit));
                }

                // Each channel gets two images: all speaker icons are added first, then all wave
                // images.
                CalibrationImageViewModels.Clear();
                foreach(var ch in talrerioChannels)
                    CalibrationImageViewModels.Add(new SpeakerChannelImageViewModel(ch, SpeakerChannelImageViewModel.SpeakerChannelImageType.Speaker));
                foreach (var ch in talrerioChannels)
                    CalibrationImageViewModels.Add(new SpeakerChannelImageViewModel(ch, SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave));
                //refresh dist unit after adding channel views
                RefreshChannelDistUnit();
            });
        }


        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Runs UpdatePageAvailability synchronously on the dispatcher captured at
            // construction, at DataBind priority.
            mainThreadDispatcher.Invoke(new Action(UpdatePageAvailability), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        private void UpdatePageAvailability()
        {
            // initializeFeature runs first. When it finds a speaker config feature, UpdateChannels
            // has already set IsPageAvailable and raised its own event, so the comparison below
            // usually differs only when no feature is found.
            initializeFeature();
            var oldIsAvailable = this.IsPageAvailable;
            var newIsAvailable = (speakerConfigFeature?.GetSpeakerConfig().SpeakerMode == SpeakerMode.Stereo);
            if (oldIsAvailable != newIsAvailable)
            {
                IsPageAvailable = newIsAvailable;
                var eventType = newIsAvailable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageNotAvailable;
                ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType,
                    Application.Current.TryFindResource("resCalibrationTitle")));
            }
        }
    }
}
