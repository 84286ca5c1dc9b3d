/*
 * Drives a speaker calibration page. It lists the device's output channels with matching speaker
 * and wave images, lets the user pick a distance unit kept in user settings, and plays test tones
 * channel by channel. StartPlayback records and switches off three render features, starts the
 * renderer with CalibrationDone as its completion callback, and runs a background thread that
 * shows each channel's wave image for as long as that tone item lasts. CalibrationDone clears
 * isPlaying, which stops the thread at its next item, and re-enables on the UI thread only the
 * features that were on before. CMDSpeakerChannelImageViewModel places each image on a canvas from
 * fixed per-channel tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Render;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDDialogs;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Calibration;
using Talrerio.Platform.Devices.Models;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Utils;
using System.Windows.Media;
using System.Threading;
using System.ComponentModel;
using Talrerio.Platform.Storage;


namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    public class CMDCalibrationPageViewModel : CalibrationPageViewModel
    {
        public RelayCommand CloseCommand { get; private set; }
        /// <summary>
        /// Whether each feature was on when playback started. StartPlayback fills these and
        /// RestorePreviousProfile reads them, so a feature the user had off stays off after the
        /// test.
        /// </summary>
        bool SBXMasterOn;
        bool EqOn;
        bool SXFiOn;
        public ObservableCollection<DistanceUnitViewModel> DistanceUnitViewModels { get; set; } = new ObservableCollection<DistanceUnitViewModel>();
        DistanceUnitViewModel _selectedDistanceUnitViewModel;
        public DistanceUnitViewModel SelectedDistanceUnitViewModel
        {
            get
            {
                return _selectedDistanceUnitViewModel;
            }
            set
            {
                // A null value, for example from a list being cleared, is ignored, so the current
                // selection and the stored setting are kept.
                if (value == null)
                    return;

                _selectedDistanceUnitViewModel = value;

                // Persists the choice as its integer enum value. The setter raises no change
                // notification itself; the UI already holds the new value.
                UserManager.Instance.UserSettingsIO.UpdateDistanceUnit((int)_selectedDistanceUnitViewModel.DistUnit);
            }
        }
        public CMDCalibrationPageViewModel(Device device) : base(device)
        {
            InitializeDistanceUnit();
            CloseCommand = new RelayCommand(Close);            
        }

        protected override void UpdateChannels()
        {
            speakerConfig = new SpeakerConfig(speakerConfigFeature.GetSpeakerConfig().SpeakerMode, speakerConfigFeature.GetPhysicalSpeakerConfig());
            if (speakerConfig == null)
                return;

            // The channel, speaker-image and wave-image lists are filled only when the speaker
            // mode is not Headphone. In Headphone mode the lists are cleared and left empty.
            checkSpeakerModeExternal = (speakerConfig.SpeakerMode != SpeakerMode.Headphone);
            RaisePropertyChanged(() => CheckSpeakerModeExternal);

            // Each Talrerio channel index from the mask gets one channel view model, one speaker
            // image and one wave image.
            List<int> talrerioChannels = ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(speakerConfig.SpeakerChannelMask);
            
            CalibrationEffectParameterValueConvertor valueConvertor = new CalibrationEffectParameterValueConvertor();

            // The collections are bound to the view, so they are rebuilt on the UI dispatcher.
            // Invoke blocks until the rebuild is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SpeakerChannelViewModels.Clear();
                CalibrationImageViewModels.Clear();

                if (CheckSpeakerModeExternal)
                {
                    foreach (int feIndex in talrerioChannels)
                    {
                        // Each channel view model gets the current DistUnit;
                        // RefreshChannelDistUnit below runs once all channels exist.
                        SpeakerChannelViewModels.Add(new SpeakerChannelViewModel(feIndex, calibrationFeature, valueConvertor, DistUnit));
                    }

                    // Speaker images are all added before wave images. For channels [0, 1, 2, 3],
                    // CalibrationImageViewModels ends up with 8 entries: speakers 0 to 3, then
                    // waves 0 to 3.
                    foreach (int feIndex in talrerioChannels)
                    {
                        CMDSpeakerChannelImageViewModel newWaveImageVM = new CMDSpeakerChannelImageViewModel(feIndex, SpeakerChannelImageViewModel.SpeakerChannelImageType.Speaker);
                        // Init is called with no mask, so speakers take positions from the default
                        // table, not the _FLR or _S tables.
                        newWaveImageVM.Init();
                        CalibrationImageViewModels.Add(newWaveImageVM);
                    }

                    foreach (int feIndex in talrerioChannels)
                    {
                        CMDSpeakerChannelImageViewModel newWaveImageVM = new CMDSpeakerChannelImageViewModel(feIndex, SpeakerChannelImageViewModel.SpeakerChannelImageType.Wave);
                        newWaveImageVM.Init();
                        CalibrationImageViewModels.Add(newWaveImageVM);
                    }

                    RefreshChannelDistUnit();
                }
            });
        }

        void InitializeDistanceUnit()
        {                   
            // The unit list is built only when the device exposes a calibration feature on its
            // render side. Otherwise it stays as it was, which is empty right after construction.
            var feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.RENDER);
            if (feature != null)
            {
                RefreshDistUnitViewModel();
            } 
        }

        private void RefreshDistUnitViewModel()
        {
            // Cleared first because this also runs on a UI language change; without it each change
            // would append another full set of units.
            DistanceUnitViewModels.Clear();
            List<DistanceUnitViewModel> vmList = DistanceUnitViewModel.GetDistUnitViewModels();
            vmList.ForEach(vm => DistanceUnitViewModels.Add(vm));

            RefreshSelectedDistanceUnit();
        }

        private void RefreshSelectedDistanceUnit()
        {
            DistanceUnitViewModel.DistanceUnit distUnit = (DistanceUnitViewModel.DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();
            // Writes the backing field rather than the property so that reading the setting does
            // not write it straight back. If no entry matches the stored value, the selection
            // becomes null.
            _selectedDistanceUnitViewModel = DistanceUnitViewModels.FirstOrDefault(vm => vm.DistUnit == distUnit);

            RaisePropertyChanged(() => SelectedDistanceUnitViewModel);
        }

        protected override void OnUILanguageChanged()
        {
            base.OnUILanguageChanged();

            // Rebuilds the unit list and selection, so entries created under the old language are
            // replaced.
            InitializeDistanceUnit();
        }

        void Close(object obj)
        {
            // A running test is cancelled before the dialog goes away, so tones and the wave
            // thread do not outlive it.
            if (isPlaying)
                CancelPlayback();

            // The command parameter must be the CalibrationDialog itself; any other object leaves
            // dialog null.
            var dialog = obj as CalibrationDialog;
            dialog.Close();
        }        

        protected override void OnSettingsChange(object sender, PropertyChangedEventArgs e)
        {
            base.OnSettingsChange(sender, e);

            // A settings change may carry a new distance unit, so the selection is read again from
            // storage.
            RefreshSelectedDistanceUnit();
        }
        
        protected override void StartPlayback(uint channelMask)
        {
            IAggregatedFeatureAsync SXFiFeature = null;
            RenderBufferConfigContainer config;
            try
            {
                //GoogleAnalyticsTracker:send event - click calibration test button
                GoogleAnalyticsTracker.Instance.SendEvent("Calibration", "Start", "", 0);

                // Tones go to the device's first render endpoint. If there is none, the method
                // returns before any feature is touched or isPlaying is set.
                var endpoint = device.DeviceEndpoints.FirstOrDefault(ep => ep.DataFlow == EDataFlow.RENDER);

                if (endpoint == null)
                    return;

                var SBXMasterOnFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.RENDER);
                SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId", EDataFlow.RENDER);
                var EqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.RENDER);

                // Each feature that is present has its current state recorded and is switched off
                // only if it was on, so the test plays with all three off.
                if (SBXMasterOnFeature != null)
                {
                    SBXMasterOn = SBXMasterOnFeature.IsEnabled();
                    if (SBXMasterOn) SBXMasterOnFeature.SetEnabled(false);
                }

                if (SXFiFeature != null)
                {
                    // The async feature's IsEnabled runs through Task.Run and the caller blocks on
                    // its result, so SXFiOn is known before the feature is changed.
                    SXFiOn = System.Threading.Tasks.Task.Run(() => SXFiFeature.IsEnabled()).GetAwaiter().GetResult();
                    if (SXFiOn) SXFiFeature.SetEnabled(false);
                }

                if (EqFeature != null)
                {
                    EqOn = EqFeature.IsEnabled();
                    if (EqOn) EqFeature.SetEnabled(false);
                }

                // The config's Container holds the timed sequence of tone and gap items that the
                // renderer plays and the thread below walks through.
                config = RenderBufferConfigFactory.Instance.CreateDefaultCalibrationConfig(channelMask, false);
                renderer.Start(endpoint.DeviceEndpointId, config, CalibrationDone);

                // Reset leaves the event unsignalled, so WaitOne in the loop acts as a timed pause
                // of each item's duration that returns early only if the event is set.
                waveImageUpdatingMre.Reset();
                waveImageUpdatingThread = new Thread(() =>
                {
                    try
                    {
                        // Remembers the last channel shown so a gap item (ChannelIndex -1) can
                        // hide its wave. Items ch0, gap, ch1 give: show 0, hide 0, show 1, then
                        // hide 1 after the loop.
                        int index = -1;
                        foreach (var item in config.Container)
                        {
                            // Checked once per item, so clearing isPlaying in CalibrationDone
                            // stops the animation at the next item boundary at the latest.
                            if (isPlaying == false)
                                break;

                            if (item.ChannelIndex != -1)
                            {
                                // Item channel indexes are in the Microsoft layout and are
                                // converted to Talrerio indexes to find the matching image.
                                UpdateWaveImage(ChannelUtils.ConvertChannelIndexMsToTalrerio(item.ChannelIndex), Visibility.Visible);
                                index = ChannelUtils.ConvertChannelIndexMsToTalrerio(item.ChannelIndex);
                            }
                            else
                            {
                                UpdateWaveImage(index, Visibility.Hidden);
                            }
                            
                            waveImageUpdatingMre.WaitOne(item.DurationMilliSec);
                        }

                        // Hides the last wave shown, whether the loop ran to the end or stopped
                        // early.
                        UpdateWaveImage(index, Visibility.Hidden);                        
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug($"Exception occurred when updating wave images, exception is {ex}");
                    }
                });

                // Set before the thread starts; the loop breaks at its first item if isPlaying is
                // still false.
                isPlaying = true;
                PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationCancel");
                Logger.Debug($"Set isPlaying to {isPlaying}");

                waveImageUpdatingThread.Start();
            }
            catch (Exception ex)
            {
                // Any failure resets isPlaying and the button text and re-enables whatever
                // features were switched off before the failure.
                CalibrationDone();
                Logger.Debug($"Exception occurred when trying to start playback, exception is {ex}");
            }
        }

        protected override void RestorePreviousProfile()
        {
            // The features are looked up again instead of being kept from StartPlayback; a feature
            // that cannot be found now is left as it is.
            var SBXMasterOnFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.RENDER);
            var SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId", EDataFlow.RENDER);
            var EqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.RENDER);

            if (EqFeature != null && EqOn)
            {
                EqFeature.SetEnabled(true);
            }

            if (SBXMasterOnFeature != null && SBXMasterOn)
            {
                SBXMasterOnFeature.SetEnabled(true);
            }

            if (SXFiFeature != null && SXFiOn)
            {
                SXFiFeature.SetEnabled(true);
            }
        }

        protected override void CalibrationDone()
        {
            // Clearing isPlaying also ends the wave thread's loop at its next item.
            isPlaying = false;
            Logger.Debug($"Set isPlaying to {isPlaying}");
            PlaybackCommandText = Utility.GetLocalizedValue<string>("resCalibrationStart");

            // Feature restore runs synchronously on the UI dispatcher, so this callback returns
            // only after the features are re-enabled.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RestorePreviousProfile();
            });
        }
    }

    public class CMDSpeakerChannelImageViewModel : SpeakerChannelImageViewModel
    {
        /// <summary>
        /// Type defaults to Speaker; wave images must be asked for explicitly.
        /// </summary>
        public CMDSpeakerChannelImageViewModel(int talrerioChannelIndex, SpeakerChannelImageType type = SpeakerChannelImageType.Speaker) : base(talrerioChannelIndex, type)
        {            
        }

        #region View Model

        /// <summary>
        /// Each row is read by Init as canvas left, canvas top, rotation, X scale, Y scale and an
        /// image resource key, keyed by Talrerio channel index 0 to 7.
        /// </summary>
        private static readonly Dictionary<int, object[]> TalrerioChannelIndexToSpeakerImageDict = new Dictionary<int, object[]>()
        {
            { 0, new object[]{ 14d, 3d, 45d, 1d, 1d, "CalibMediumSpeaker" } },
            { 1, new object[]{ 106d, 3d, 135d, 1d, 1d, "CalibMediumSpeaker" } },
            { 2, new object[]{ 58d, -5d, 0d, 1d, 1d, "CalibSmallSpeaker" } },
            { 3, new object[]{ 135d, 13d, 0d, 1.3d, 1.3d, "CalibBigSpeaker" } },
            { 4, new object[]{ 13d, 100d, -45d, 1d, 1d, "CalibMediumSpeaker" } },
            { 5, new object[]{ 107d, 100d, 225d, 1d, 1d, "CalibMediumSpeaker" } },
            { 6, new object[]{ 4d, 50d, 0d, 1d, 1d, "CalibMediumSpeaker" } },
            { 7, new object[]{ 117d, 50d, 180d, 1d, 1d, "CalibMediumSpeaker" } },
        };

        /// <summary>
        /// Used for the LeftRight mask. It is the default table with channels 0 and 1 scaled to
        /// 1.3.
        /// </summary>
        private static readonly Dictionary<int, object[]> TalrerioChannelIndexToSpeakerImageDict_FLR = new Dictionary<int, object[]>()
        {
            { 0, new object[]{ 14d, 3d, 45d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 1, new object[]{ 106d, 3d, 135d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 2, new object[]{ 58d, -5d, 0d, 1d, 1d, "CalibSmallSpeaker" } },
            { 3, new object[]{ 135d, 13d, 0d, 1.3d, 1.3d, "CalibBigSpeaker" } },
            { 4, new object[]{ 13d, 100d, -45d, 1d, 1d, "CalibMediumSpeaker" } },
            { 5, new object[]{ 107d, 100d, 225d, 1d, 1d, "CalibMediumSpeaker" } },
            { 6, new object[]{ 4d, 50d, 0d, 1d, 1d, "CalibMediumSpeaker" } },
            { 7, new object[]{ 117d, 50d, 180d, 1d, 1d, "CalibMediumSpeaker" } },
        };

        /// <summary>
        /// Used for the Satellite mask. Every channel is scaled to 1.3; channel 3 is 1.3 in all
        /// three tables.
        /// </summary>
        private static readonly Dictionary<int, object[]> TalrerioChannelIndexToSpeakerImageDict_S = new Dictionary<int, object[]>()
        {
            { 0, new object[]{ 14d, 3d, 45d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 1, new object[]{ 106d, 3d, 135d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 2, new object[]{ 58d, -5d, 0d, 1.3d, 1.3d, "CalibSmallSpeaker" } },
            { 3, new object[]{ 135d, 13d, 0d, 1.3d, 1.3d, "CalibBigSpeaker" } },
            { 4, new object[]{ 13d, 100d, -45d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 5, new object[]{ 107d, 100d, 225d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 6, new object[]{ 4d, 50d, 0d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
            { 7, new object[]{ 117d, 50d, 180d, 1.3d, 1.3d, "CalibMediumSpeaker" } },
        };

        /// <summary>
        /// Same first five columns as the speaker tables; all wave images share one resource, so
        /// there is no key column.
        /// </summary>
        private static readonly Dictionary<int, double[]> TalrerioChannelIndexToWaveCoornidateDict = new Dictionary<int, double[]>()
        {
            { 0,new double[]{ 25, 13, -45, 1d, 1d } },
            { 1,new double[]{ 92, 13, 45, 1d, 1d } },
            { 2,new double[]{ 58, 6, 0, 1d, 1d } },
            { 3,new double[]{ 137, 33, 0, 1d, 1d } },
            { 4,new double[]{ 23, 90, -135, 1d, 1d } },
            { 5,new double[]{ 95, 90, 135, 1d, 1d } },
            { 6,new double[]{ 22, 50, -90, 1d, 1d } },
            { 7,new double[]{ 98, 50, 90, 1d, 1d } },
        };

        #endregion

        public override void Init(FullRangeSpeakerMask fullRangeSpeakerMask = FullRangeSpeakerMask.None)
        {
            if (ImageType == SpeakerChannelImageType.Wave)
            {
                // A channel index outside 0 to 7 leaves the position, image and visibility unset.
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(TalrerioChannelIndex))
                {
                    var speaker = TalrerioChannelIndexToWaveCoornidateDict[TalrerioChannelIndex];
                    CanvasLeft = speaker[0];
                    CanvasTop = speaker[1];
                    Rotation = speaker[2];
                    ScaleX = speaker[3];
                    ScaleY = speaker[4];

                    var converter = new FindResource();
                    this.ImgSource = (DrawingImage)converter.Convert("CalibWaveCenter", null, null, null);

                    // Waves start hidden; the playback thread shows them through UpdateWaveImage
                    // while a channel's tone plays.
                    this.VisibilityStatus = Visibility.Hidden;
                    this.ImageWidth = 13;
                    this.ImageHeight = 13;
                }
            }
            else
            {
                // The membership test uses the wave table, but all four tables share the keys 0 to
                // 7, so the lookup below finds the same channels.
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(TalrerioChannelIndex))
                {
                    var dict = TalrerioChannelIndexToSpeakerImageDict;
                    if (fullRangeSpeakerMask == FullRangeSpeakerMask.LeftRight)
                    {
                        dict = TalrerioChannelIndexToSpeakerImageDict_FLR;
                    }
                    else if (fullRangeSpeakerMask == FullRangeSpeakerMask.Satellite)
                    {
                        dict = TalrerioChannelIndexToSpeakerImageDict_S;
                    }
                    // Values are boxed doubles in an object array, so each is cast back before
                    // use; the 'd' suffixes in the tables keep these casts valid.
                    var speaker = dict[TalrerioChannelIndex];
                    CanvasLeft = (double)speaker[0];
                    CanvasTop = (double)speaker[1];
                    Rotation = (double)speaker[2];
                    ScaleX = (double)speaker[3];
                    ScaleY = (double)speaker[4];

                    // Channel 3 is drawn at 18 by 18 against 12 by 12 for the rest, matching its
                    // 1.3 scale and separate image in every table.
                    if (TalrerioChannelIndex == 3)
                    {
                        this.ImageWidth = 18;
                        this.ImageHeight = 18;
                    }
                    else
                    {
                        this.ImageWidth = 12;
                        this.ImageHeight = 12;
                    }

                    var converter = new FindResource();
                    // The sixth column is a resource key resolved through the FindResource
                    // converter into the speaker drawing.
                    this.ImgSource = (DrawingImage)converter.Convert((string)speaker[5], null, null, null);
                    this.VisibilityStatus = Visibility.Visible;
                }
            }
        }
    }
}
