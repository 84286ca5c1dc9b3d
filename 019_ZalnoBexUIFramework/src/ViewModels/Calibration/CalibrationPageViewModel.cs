/*
 * Backs the speaker calibration page: it reads the speaker configuration of the device's render
 * endpoint and builds channel and image view models when the mode is external. It also plays a
 * calibration tone through a Renderer. Starting playback stores the active profile, switches to
 * the "Neutral" profile and launches a thread that walks the render buffer configs, showing each
 * channel's wave image for that entry's duration. Cancelling stops the renderer, clears isPlaying
 * and signals the event so the thread stops waiting; finishing or cancelling restores the stored
 * profile. The distance unit comes from user settings and is pushed into every channel view model,
 * and endpoint changes re-read the features on the dispatcher.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using log4net;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Render;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Utils;
using Talrerio.Platform.Storage;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.UI.Framework.ViewModels.Calibration
{
    using GalaSoft.MvvmLight.Command;
    public class CalibrationPageViewModel : ProductPageViewModel
    {
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One entry per channel in the config mask. It is filled only in external speaker mode and
        /// rebuilt on every config change.
        /// </summary>
        public ObservableCollection<SpeakerChannelViewModel> SpeakerChannelViewModels { get; }
        /// <summary>
        /// Holds a Speaker entry and a Wave entry per channel. UpdateWaveImage finds the Wave entry
        /// by channel index to show or hide it.
        /// </summary>
        public ObservableCollection<SpeakerChannelImageViewModel> CalibrationImageViewModels { get; }

        /// <summary>
        /// Replaced by initializeFeature each time the selected endpoints change.
        /// </summary>
        protected AggregatedFeature calibrationFeature;
        protected AggregatedSpeakerConfigFeature speakerConfigFeature;
        /// <summary>
        /// Cached by UpdateChannels; the page-wide playback command reads its channel mask.
        /// </summary>
        protected SpeakerConfig speakerConfig;

        private string _playbackCommandText;

        /// <summary>
        /// Reset before each playback and set by CancelPlayback, which wakes the wave thread out of
        /// its timed wait early.
        /// </summary>
        protected ManualResetEvent waveImageUpdatingMre = new ManualResetEvent(false);
        protected Thread waveImageUpdatingThread;

        SpeakerChannelViewModel _selectedSpeakerViewModel;
        public SpeakerChannelViewModel SelectedSpeakerViewModel
        {
            get => _selectedSpeakerViewModel;
            // The previous item is deselected first. A null value stops there, so the field keeps
            // the old, now unselected, reference.
            set
            {
                // Set into not selected
                if (_selectedSpeakerViewModel != null) {
                    _selectedSpeakerViewModel.IsSelected = false;
                }

                // Update selected target
                if (value == null)
                    return;
                _selectedSpeakerViewModel = value;
                _selectedSpeakerViewModel.IsSelected = true;
            }
        }

        public RelayCommand<MouseButtonEventArgs> PlaybackCommand { get; set; }
        public RelayCommand<int> SinglePlaybackCommand { get; set; }
        public RelayCommand OpenUrlCommand { get; private set; }


        /// <summary>
        /// Captured at construction, so it is the dispatcher of the thread that created this view
        /// model. Endpoint changes are posted to it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        protected bool checkSpeakerModeExternal = false;
        /// <summary>
        /// Volatile because the wave thread reads it while the UI commands and the renderer
        /// callback write it.
        /// </summary>
        protected volatile bool isPlaying = false;

        protected Renderer renderer = new Renderer();
        private DistanceUnit _distUnit;

        public CalibrationPageViewModel(Device device) : base(device)
        {
            SpeakerChannelViewModels = new ObservableCollection<SpeakerChannelViewModel>();
            CalibrationImageViewModels = new ObservableCollection<SpeakerChannelImageViewModel>();

            // Runs before DistUnit is read, so channels built here start with the default unit.
            // The DistUnit assignment below then pushes the stored unit into them.
            initializeFeature();

            DistUnit = (DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();

            PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationStart");


            PlaybackCommand = new RelayCommand<MouseButtonEventArgs>(HandlePlaybackCommand);
            SinglePlaybackCommand = new RelayCommand<int>(HandleSinglePlaybackCommand);

            OpenUrlCommand = new RelayCommand(OpenUrl);

            // Lets a distance-unit change in the settings update the page while it exists.
            UserManager.Instance.UserSettingsIO.PropertyChanged += OnSettingsChange;

            UpdateCalibrationButton();
        }

        /// <summary>
        /// Fetches the calibration feature and the speaker config feature for the current device.
        /// The old config handler is removed before the feature is replaced, so repeated calls do
        /// not stack handlers. Channels are rebuilt only when a config feature exists.
        /// </summary>
        private void initializeFeature()
        {
            calibrationFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.RENDER);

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

        protected virtual void OnSettingsChange(object sender, PropertyChangedEventArgs e)
        {
            // Other settings changes are ignored.
            if (e.PropertyName.Equals("DistanceUnit"))
            {
                DistUnit = (DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();
            }
        }

        /// <summary>
        /// Turns one channel index into a one-bit mask: index 2 gives 1 &lt;&lt; 2 = 4.
        /// </summary>
        private void HandleSinglePlaybackCommand(int msChannelIndex)
        {
            uint channelMask = (uint)(1 << msChannelIndex);
            HandlePlaybackCommand(channelMask);
        }

        private void HandlePlaybackCommand(MouseButtonEventArgs obj)
        {
            // Uses the whole channel mask of the cached speaker config, so all configured channels
            // play.
            HandlePlaybackCommand(speakerConfig.SpeakerChannelMask);
        }

        /// <summary>
        /// Acts as a toggle: while playing, any playback command, even a single-channel one,
        /// cancels instead of starting.
        /// </summary>
        private void HandlePlaybackCommand(UInt32 channelMask)
        {
            if (isPlaying)
            {
                CancelPlayback();
                return;
            }
            StartPlayback(channelMask);
        }

        public string PlaybackCommandText
        {
            get => _playbackCommandText;
            set
            {
                _playbackCommandText = value;
                RaisePropertyChanged(() => PlaybackCommandText);
            }
        }

        /// <summary>
        /// Any exception during setup goes to CalibrationDone, which clears isPlaying, resets the
        /// text and restores the stored profile.
        /// </summary>
        protected virtual void StartPlayback(uint channelMask)
        {
            RenderBufferConfigContainer renderBufferConfigContainer;
            try
            {
                GoogleAnalyticsTracker.Instance.SendEvent("Calibration", "Start", "", 0L);

                DeviceEndpoint deviceEndpoint = device.DeviceEndpoints.FirstOrDefault(ep => ep.DataFlow == EDataFlow.RENDER);
                // Without a render endpoint nothing starts and the playing state is left as it
                // was.
                if (deviceEndpoint == null)
                    return;

                // For the calibration tone, we will use the neutral profile.
                ProfileManager profileManager = ProfileManagerPool.Instance.GetProfileManager(this.device);
                if (profileManager != null)
                {
                    // Remembered so RestorePreviousProfile can switch back after the tone ends or
                    // is cancelled.
                    this.activeProfileId = profileManager.GetActiveProfileId();
                    profileManager.SetActiveProfileId(CalibrationPageViewModel.NeutralProfileId);
                }

                renderBufferConfigContainer = RenderBufferConfigFactory.Instance.CreateDefaultCalibrationConfig(channelMask);
                // CalibrationDone is handed to the renderer as its completion callback.
                renderer.Start(deviceEndpoint.DeviceEndpointId, renderBufferConfigContainer, CalibrationDone);

                waveImageUpdatingMre.Reset();
                waveImageUpdatingThread = new Thread(() =>
                {
                    try
                    {
                        // Stays -1 until the first entry with a channel, so a leading gap entry
                        // matches no wave image.
                        int preTalrerioChannelMask = -1;
                        // Walks the same buffer configs the renderer plays and waits out each
                        // entry's duration to keep the images in step. For entries channel 0 (1000
                        // ms), gap (500 ms), channel 1 (1000 ms), it shows wave 0, hides it for
                        // the gap, shows wave 1 and hides that after the loop.
                        foreach (RenderBufferConfig renderBufferConfig in renderBufferConfigContainer.Container)
                        {
                            if (!isPlaying)
                            {
                                break;
                            }

                            // A channel index of -1 marks an entry with no channel; during it the
                            // last shown wave is hidden.
                            if (renderBufferConfig.ChannelIndex != -1)
                            {
                                UpdateWaveImage(ChannelUtils.ConvertChannelIndexMsToTalrerio(renderBufferConfig.ChannelIndex), Visibility.Visible);
                                preTalrerioChannelMask = ChannelUtils.ConvertChannelIndexMsToTalrerio(renderBufferConfig.ChannelIndex);
                            }
                            else
                            {
                                UpdateWaveImage(preTalrerioChannelMask, Visibility.Hidden);
                            }
                            // Returns early when CancelPlayback sets the event. isPlaying is false
                            // by then, so the next check ends the loop.
                            waveImageUpdatingMre.WaitOne(renderBufferConfig.DurationMilliSec);
                        }
                        // Hides the last shown wave whether the loop ended normally or by cancel.
                        UpdateWaveImage(preTalrerioChannelMask, Visibility.Hidden);
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(String.Format("Exception occurred when updating wave images, exception is {0}", e));
                    }
                });

                // Set before the thread starts so its first isPlaying check does not end the loop
                // at once.
                isPlaying = true;
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationCancel");
                Logger.Debug(String.Format("Set isPlaying to {0}", isPlaying));

                waveImageUpdatingThread.Start();
            }
            catch (Exception e)
            {
                CalibrationDone();
                Logger.Debug(String.Format("Exception occurred when trying to start playback, exception is {0}", e));
            }
        }

        /// <summary>
        /// activeProfileId is never cleared, so each later call switches back to the same stored
        /// id.
        /// </summary>
        protected virtual void RestorePreviousProfile()
        {
            // If we have stored a previous profile id, restore the value.
            if (this.activeProfileId != null)
            {
                ProfileManager profileManager = ProfileManagerPool.Instance.GetProfileManager(this.device);
                if (profileManager != null)
                {
                    profileManager.SetActiveProfileId(this.activeProfileId);
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the application dispatcher, so the wave thread blocks until the UI
        /// has applied the change. Only a Wave-type entry with the matching channel index is
        /// touched; no match does nothing.
        /// </summary>
        protected virtual void UpdateWaveImage(int talrerioChannelMask, Visibility visibility)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                SpeakerChannelImageViewModel vm = CalibrationImageViewModels.FirstOrDefault(vm_ => (vm_.TalrerioChannelIndex == talrerioChannelMask) && (vm_.ImageType == SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave));
                if (vm != null)
                {
                    vm.VisibilityStatus = visibility;
                }
            }));
        }

        /// <summary>
        /// Resets the playing flag and button text, then switches back to the stored profile.
        /// </summary>
        protected virtual void CalibrationDone()
        {
            isPlaying = false;
            Logger.Debug(String.Format("Set isPlaying to {0}", isPlaying));
            PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationStart");
            RestorePreviousProfile();
        }

        protected void CancelPlayback()
        {
            try
            {
                // Stopped first so the tone ends before the state is reset.
                renderer.Stop();
                isPlaying = false;
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationStart");
                Logger.Debug(String.Format("Set isPlaying to {0}", isPlaying));

                // Signalled after isPlaying is cleared, so the woken wave thread sees false and
                // leaves its loop.
                waveImageUpdatingMre.Set();
                

                RestorePreviousProfile();
            }
            catch (Exception e)
            {
                Logger.Debug(String.Format("Exception occurred when trying to stop playback, exception is {0}", e));
            }
        }

        /// <summary>
        /// Re-reads the button text and the distance header so both follow the new UI language.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            if (!isPlaying)
            {
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationStart");
            }
            else
            {
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationStop");
            }
            RaisePropertyChanged(() => PlaybackCommandText);
            RaisePropertyChanged(() => DistanceColumnStr);
        }

        protected DistanceUnit DistUnit
        {
            // Every set, even with an unchanged value, raises the header change and rewrites the
            // unit in all channel view models.
            get => _distUnit;
            set
            {
                _distUnit = value;
                RaisePropertyChanged(() => DistanceColumnStr);
                RefreshChannelDistUnit();
            }

        }

        public string DistanceColumnStr
        {
            // Uses the meter abbreviation, or the full word when the abbreviation is empty. For
            // Feet it replaces this with the feet pair chosen the same way; any other unit shows
            // meters. The result is the localized distance label followed by the unit in
            // parentheses.
            get
            {
                string strDistUnit = Utility.GetLocalizedValue<string>("resCalibrationMeterAbbr");
                if (string.IsNullOrEmpty(strDistUnit))
                {
                    strDistUnit = Utility.GetLocalizedValue<string>("resCalibrationMeter");
                }

                if (this.DistUnit == DistanceUnit.Feet) {
                    strDistUnit = Utility.GetLocalizedValue<string>("resCalibrationFeetAbbr");
                    if (string.IsNullOrEmpty(strDistUnit)) {
                        strDistUnit = Utility.GetLocalizedValue<string>("resCalibrationFeet");
                    }
                }
                string str = Utility.GetLocalizedValue<string>("resCalibrationDistance") + " (" + strDistUnit + ")";

                return str;
            }
        }

        public bool CheckSpeakerModeExternal
        {
            get => checkSpeakerModeExternal;
            // Raises a change only when the value differs. UpdateChannels and
            // UpdateCalibrationButton write the field directly and always raise.
            set
            {
                if (value != checkSpeakerModeExternal)
                {
                    checkSpeakerModeExternal = value;
                    RaisePropertyChanged(() => CheckSpeakerModeExternal);
                }
            }
        }

        public string LevelColumnStr
        {
            get
            {
                // Falls back to the literal "dB" when no localized abbreviation exists.
                string str = Utility.GetLocalizedValue<string>("resCalibrationDecibelAbbr");
                if (string.IsNullOrEmpty(str))
                {
                    str = "dB";
                }

                str = Utility.GetLocalizedValue<string>("resCalibrationLevel") + " (" + str + ")";

                return str;
            }
        }

        private void SpeakerConfigChanged(object parameters)
        {
            UpdateChannels();
        }

        protected void RefreshChannelDistUnit()
        {
            foreach (var ch in SpeakerChannelViewModels)
            {
                ch.DistUnit = this.DistUnit;
            }
        }

        /// <summary>
        /// Requires speakerConfigFeature to be non-null. initializeFeature checks that before
        /// calling, and its change event also calls back here.
        /// </summary>
        protected virtual void UpdateChannels()
        {
            speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            checkSpeakerModeExternal = speakerConfig.SpeakerMode == SpeakerMode.External;
            RaisePropertyChanged(() => CheckSpeakerModeExternal);

            List<int> talrerioChannels = ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(speakerConfig.SpeakerChannelMask);

            // One converter is shared by every channel view model built in this pass.
            CalibrationEffectParameterValueConvertor valueConvertor = new CalibrationEffectParameterValueConvertor();

            // Rebuilds synchronously on the application dispatcher because this also runs from the
            // speaker config change event. Both collections are cleared first, so outside external
            // mode they stay empty.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                SpeakerChannelViewModels.Clear();
                CalibrationImageViewModels.Clear();
                if (CheckSpeakerModeExternal)
                {
                    foreach (int talrerioChannelMask in talrerioChannels)
                    {

                        SpeakerChannelViewModels.Add(new SpeakerChannelViewModel(talrerioChannelMask, calibrationFeature, valueConvertor, this.DistUnit));
                    }

                    // All Speaker images are added before all Wave images; lookups go by channel
                    // index and type, not by position.
                    foreach (int talrerioChannelMask in talrerioChannels)
                    {
                        SpeakerChannelImageViewModel vm = new SpeakerChannelImageViewModel(talrerioChannelMask, SpeakerChannelImageViewModel.SpeakerChannelImageType.Speaker);
                        vm.Init();
                        CalibrationImageViewModels.Add(vm);
                    }
                    foreach (int talrerioChannelMask in talrerioChannels)
                    {
                        SpeakerChannelImageViewModel vm = new SpeakerChannelImageViewModel(talrerioChannelMask, SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave);
                        vm.Init();
                        CalibrationImageViewModels.Add(vm);
                    }

                    RefreshChannelDistUnit();
                }
            }));
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Queued at DataBind priority on the construction-time dispatcher rather than run on
            // the calling thread.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug($"CalibrationPageViewModel OnSelectedEndpointsChanged start");

                initializeFeature();

                UpdateCalibrationButton();


                Logger.Debug($"CalibrationPageViewModel OnSelectedEndpointsChanged done");

            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Sets the external-mode flag without touching the channel lists, treating a missing
        /// feature or config as not external.
        /// </summary>
        protected void UpdateCalibrationButton()
        {
            SpeakerConfig config = speakerConfigFeature?.GetSpeakerConfig();
            if (config == null)
            {
                Logger.Info($"SpeakerConfig is null");
                checkSpeakerModeExternal = false;
            }
            else
            {
                checkSpeakerModeExternal = (config.SpeakerMode == SpeakerMode.External);
            }
            RaisePropertyChanged(() => CheckSpeakerModeExternal);
        }

        private void OpenUrl()
        {
            Utility.ProcessStart(Constants.CalibrationLearnMoreLink);
        }

        /// <summary>
        /// Written by StartPlayback. It stays null until a profile manager has been found, and
        /// while null RestorePreviousProfile does nothing.
        /// </summary>
        private string activeProfileId;

        private const string NeutralProfileId = "Neutral";
    }
}
