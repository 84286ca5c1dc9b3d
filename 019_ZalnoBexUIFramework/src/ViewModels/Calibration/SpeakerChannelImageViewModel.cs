/*
 * Describes one image on the calibration canvas for a channel, either a speaker icon or a wave.
 * The constructor records the channel index and its converted Ms index. Init then reads the static
 * tables for that index to set position, rotation, size and an image found by resource key. Only
 * VisibilityStatus raises change notifications, so the other values must be set in Init before a
 * view binds to them. CalibrationPageViewModel does this by calling Init before adding each item.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using ZalnoBex.UI.Framework.Converters;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using log4net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Devices.Utils;

namespace ZalnoBex.UI.Framework.ViewModels.Calibration
{
    public class SpeakerChannelImageViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Wave placement for channel indexes 0 to 7 as left, top and rotation.
        /// </summary>
        private static readonly Dictionary<int, double[]> TalrerioChannelIndexToWaveCoornidateDict = new Dictionary<int, double[]>{
            { 0, new double[] { 64, 43, -45 }},
            { 1, new double[] { 144, 43, 45 }},
            { 2, new double[] { 104, 40, 0 }},
            { 3, new double[] { 200, 70, 0 }},
            { 4, new double[] { 66, 162, -135 }},
            { 5, new double[] { 142, 162, 135 }},
            { 6, new double[] { 45, 104, -90 }},
            { 7, new double[] { 162, 104, 90 }}
        };

        /// <summary>
        /// Speaker placement per channel index as left, top, rotation and image resource key. The
        /// numbers carry the d suffix because Init unboxes them with a (double) cast, which would
        /// throw for a boxed int.
        /// </summary>
        private static readonly Dictionary<int, object[]> TalrerioChannelIndexToSpeakerImageDict = new Dictionary<int, object[]>{
            { 0, new object[]{ 44d, 23d, 45d, "CalibMediumSpeaker" }},
            { 1, new object[]{ 170d, 23d, 135d, "CalibMediumSpeaker" }},
            { 2, new object[]{ 108d, 20d, 0d, "CalibSmallSpeaker" }},
            { 3, new object[]{ 202d, 40d, 0d, "CalibBigSpeaker" }},
            { 4, new object[]{ 44d, 190d, -45d, "CalibMediumSpeaker" }},
            { 5, new object[]{ 170d, 190d, 225d, "CalibMediumSpeaker" }},
            { 6, new object[]{ 20d, 106d, 0d, "CalibMediumSpeaker" }},
            { 7, new object[]{ 195d, 106d, 180d, "CalibMediumSpeaker" }}
        };

        protected double _canvasTop;
        protected double _canvasLeft;
        protected Visibility _visibilityStatus;
        protected ImageSource  _imgSource;
        protected double _rotation;
        protected double _imageWidth;
        protected double _imageHeight;
        protected double _scaleX;
        protected double _scaleY;

        public enum SpeakerChannelImageType
        {
            Speaker,
            Wave
        };
        public SpeakerChannelImageType ImageType { get; private set; }

        /// <summary>
        /// If the index cannot be converted, the error is logged and MsChannelIndex keeps its
        /// default of 0.
        /// </summary>
        public SpeakerChannelImageViewModel(int talrerioChannelIndex, SpeakerChannelImageType type = SpeakerChannelImageType.Speaker)
        {
            ImageType = type;
            TalrerioChannelIndex = talrerioChannelIndex;

            try
            {
                MsChannelIndex = ChannelUtils.ConvertChannelIndexTalrerioToMs(TalrerioChannelIndex);
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("exception occurred when ConvertChannelIndexTalrerioToMs, {0} exception is {1}", TalrerioChannelIndex, e));
                return;
            }
        }

        /// <summary>
        /// An index missing from the tables leaves every property at its default, including a null
        /// image.
        /// </summary>
        public virtual void Init(FullRangeSpeakerMask fullRangeSpeakerMask = FullRangeSpeakerMask.None)
        {
            if (ImageType == SpeakerChannelImageType.Wave)
            {
                // Wave images start hidden at a fixed 30 by 30 size; CalibrationPageViewModel
                // shows them during playback.
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(TalrerioChannelIndex))
                {
                    double[] coordinate = TalrerioChannelIndexToWaveCoornidateDict[TalrerioChannelIndex];
                    CanvasLeft = coordinate[0];
                    CanvasTop = coordinate[1];
                    Rotation = coordinate[2];

                    var converter = new FindResource();
                    // The cast throws if the object returned for the key is not a DrawingImage.
                    ImgSource = (DrawingImage)converter.Convert("CalibWaveCenter", null, null, null);
                    VisibilityStatus = Visibility.Hidden;

                    ImageWidth = 30;
                    ImageHeight = 30;
                }
            }
            else
            {
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(TalrerioChannelIndex))
                {
                    object[] speakerImage = TalrerioChannelIndexToSpeakerImageDict[TalrerioChannelIndex];
                    CanvasLeft = (double)speakerImage[0];
                    CanvasTop = (double)speakerImage[1];
                    Rotation = (double)speakerImage[2];

                    // Index 3, the entry keyed to "CalibBigSpeaker", is drawn at 28 by 28; every
                    // other speaker is drawn at 24 by 24.
                    if (TalrerioChannelIndex == 3)
                    {
                        ImageWidth = 28;
                        ImageHeight = 28;
                    }
                    else
                    {
                        ImageWidth = 24;
                        ImageHeight = 24;
                    }

                    var converter = new FindResource();
                    ImgSource = (DrawingImage)converter.Convert((string)speakerImage[3], null, null, null);
                    // Speaker icons stay visible; only wave images are toggled.
                    VisibilityStatus = Visibility.Visible;
                }
            }
        }

        public RelayCommand PlaybackCommand { get; set; }

        public int TalrerioChannelIndex { get; }
        public int MsChannelIndex { get; }
        /// <summary>
        /// Nothing is raised here or in the other plain setters, so a change after binding does not
        /// reach the view.
        /// </summary>
        public double CanvasTop
        {
            get => _canvasTop;
            set
            {
                _canvasTop = value;
            }
        }
        public double CanvasLeft {
            get => _canvasLeft;
            set
            {
                _canvasLeft = value;
            }
        }

        /// <summary>
        /// The only property raising PropertyChanged, since playback toggles it after the view has
        /// bound.
        /// </summary>
        public Visibility VisibilityStatus
        {
            get => _visibilityStatus;
            set
            {
                _visibilityStatus = value;
                RaisePropertyChanged(() => VisibilityStatus);
            }
        }

        public double ImageWidth {
            get => _imageWidth;
            set {
                _imageWidth = value;
            }
        }

        public double ImageHeight {
            get => _imageHeight;
            set {
                _imageHeight = value;
            }
        }

        public ImageSource ImgSource
        {
            get => _imgSource;
            set
            {
                _imgSource = value;
            }
        }

        public double Rotation
        {
            get => _rotation;
            set
            {
                _rotation = value;
            }
        }

        public double ScaleX
        {
            get => _scaleX;
            set
            {
                _scaleX = value;
            }
        }

        public double ScaleY
        {
            get => _scaleY;
            set
            {
                _scaleY = value;
            }
        }
    }
}
