/*
 * Describes one image on the calibration canvas for a single channel, either a speaker icon or a
 * wave marker. The constructor looks up the channel's talrerio index in one of two static tables
 * to set left, top, rotation and, for icons, the drawing resource key, then sizes the image and
 * sets its starting visibility. Only VisibilityStatus raises change notifications;
 * CalibrationPageViewModel toggles it on wave images during playback, while placement, size and
 * source are fixed here.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Windows;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Render;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Utils;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.Converters;
using System.Reflection;
using System.Windows.Media;

namespace ZalnoBex.MB.ViewModels.Calibration
{
    /// <summary>
    /// One image on the calibration canvas: a speaker icon or a wave marker for a single channel,
    /// placed from static tables keyed by talrerio channel index.
    /// </summary>
    public class SpeakerChannelImageViewModel : ViewModelBase
    {
        /// <summary>
        /// Speaker is 0 and Wave is 1; Speaker is also the constructor's default.
        /// </summary>
        public enum SpeakerChannelImageType
        {
            Speaker = 0,
            Wave
        }

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// mapping of talrerio channel index to coordinate on the canvas
        /// used for wave images
        /// </summary>
        private static readonly Dictionary<int, double[]> TalrerioChannelIndexToWaveCoornidateDict
            = new Dictionary<int, double[]>()
            {
                { (int)SpeakerPosition.FL, new double[] {64, 43, -45} },
                { (int)SpeakerPosition.FR, new double[] {144, 43, 45} },
                { (int)SpeakerPosition.FC, new double[] {104, 40, 0} },
                { (int)SpeakerPosition.SW, new double[] {200, 70, 0} },
                { (int)SpeakerPosition.BL, new double[] {66, 162, -135} },
                { (int)SpeakerPosition.BR, new double[] {142, 162, 135} },
                { (int)SpeakerPosition.SL, new double[] {45, 104, -90} },
                { (int)SpeakerPosition.SR, new double[] {162, 104, 90} }
            };

        /// <summary>
        /// mapping of talrerio channel index to canvas coordinate and image resources
        /// used for speaker icons
        /// </summary>
        private static readonly Dictionary<int, object[]> TalrerioChannelIndexToSpeakerImageDict
            = new Dictionary<int, object[]>()
            {
                { (int)SpeakerPosition.FL, new object[] {44d, 23d, 45d, "CalibMediumSpeaker"} },
                { (int)SpeakerPosition.FR, new object[] {170d, 23d, 135d, "CalibMediumSpeaker"} },
                { (int)SpeakerPosition.FC, new object[] {108d, 20d, 00d, "CalibSmallSpeaker"} },
                { (int)SpeakerPosition.SW, new object[] {202d,  40d, 00d, "CalibBigSpeaker"} },
                { (int)SpeakerPosition.BL, new object[] {44d, 190d, -45d, "CalibMediumSpeaker"} },
                { (int)SpeakerPosition.BR, new object[] {170d, 190d, 225d, "CalibMediumSpeaker"} },
                { (int)SpeakerPosition.SL, new object[] {20d, 106d, 00d, "CalibMediumSpeaker"} },
                { (int)SpeakerPosition.SR, new object[] {195d, 106d, 180d, "CalibMediumSpeaker"} }
            };

        /// <summary>
        /// top of canvas position
        /// </summary>
        private double _canvasTop;    
        /// <summary>
        /// left of canvas position
        /// </summary>
        private double _canvasLeft;
        /// <summary>
        /// visibility of this image
        /// </summary>
        private Visibility _visibilityStatus;
        /// <summary>
        /// drawing group source for this image
        /// </summary>
        private ImageSource _imgSource;
        /// <summary>
        /// rotation of this image
        /// </summary>
        private double _rotation;
        /// <summary>
        /// width of the image
        /// </summary>
        private double _imageWidth;
        /// <summary>
        /// height of the image
        /// </summary>
        private double _imageHeight;

        /// <summary>
        /// Decides if this is a speaker icon or a wave image
        /// </summary>
        public SpeakerChannelImageType ImageType { private set; get; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="talrerioChannelIndex">talrerio channel index</param>
        public SpeakerChannelImageViewModel(int talrerioChannelIndex, SpeakerChannelImageType type = SpeakerChannelImageType.Speaker)
        {
            ImageType = type;
            TalrerioChannelIndex = talrerioChannelIndex;
            try
            {
                // On a failed conversion the error is logged and MsChannelIndex keeps its default
                // of 0; construction continues.
                MsChannelIndex = ChannelUtils.ConvertChannelIndexTalrerioToMs(this.TalrerioChannelIndex);
            }
            catch (Exception e)
            {
                Logger.Error($"exception occurred when ConvertChannelIndexTalrerioToMs, {this.TalrerioChannelIndex} exception is {e}");
            }

            // Wave entries hold left, top and rotation; for FL this gives left 64, top 43 and
            // rotation -45. An index missing from the table leaves every property at its default,
            // with visibility Visible, the zero enum value, and no image source.
            if (type == SpeakerChannelImageType.Wave)
            {
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(talrerioChannelIndex))
                {
                    var coordinate = TalrerioChannelIndexToWaveCoornidateDict[talrerioChannelIndex];
                    this.CanvasLeft = coordinate[0];
                    this.CanvasTop = coordinate[1];
                    this.Rotation = coordinate[2];
                    FindResource fr = new FindResource();
                    // Every wave uses the same drawing resource regardless of channel; only
                    // position and rotation differ.
                    this.ImgSource = (DrawingImage) fr.Convert("CalibWaveCenter", null, null, null);
                    // Waves start hidden and are shown one at a time by UpdateWaveImage during
                    // playback.
                    this.VisibilityStatus = Visibility.Hidden;
                    ImageWidth = 30;
                    ImageHeight = 30;
                }
            }
            else
            {
                // The key check uses the wave table while the lookup reads the speaker table; both
                // tables hold the same eight keys, so a key added to one must be added to the
                // other.
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(talrerioChannelIndex))
                {
                    // Entries are boxed values, and the casts below unbox them; the d suffixes
                    // keep them boxed doubles, since an int literal would make the (double) cast
                    // throw InvalidCastException. For SW this gives left 202, top 40, rotation 0
                    // and key "CalibBigSpeaker".
                    var coordinate = TalrerioChannelIndexToSpeakerImageDict[talrerioChannelIndex];
                    this.CanvasLeft = (double) coordinate[0];
                    this.CanvasTop = (double) coordinate[1];
                    this.Rotation = (double) coordinate[2];
                    // The subwoofer icon is drawn at 28 by 28; every other channel uses 24 by 24.
                    if (talrerioChannelIndex == (int)SpeakerPosition.SW)
                    {
                        this.ImageWidth = 28;
                        this.ImageHeight = 28;
                    }
                    else
                    {
                        this.ImageWidth = 24;
                        this.ImageHeight = 24;
                    }
                    FindResource fr = new FindResource();
                    // The converter result is cast to DrawingImage, so the resource under that key
                    // must be a DrawingImage for the cast to succeed.
                    this.ImgSource = (DrawingImage) fr.Convert((String) coordinate[3], null, null, null);
                    this.VisibilityStatus = Visibility.Visible;
                }
            }
           
        }

        /// <summary>
        /// talrerio channel index
        /// </summary>
        public int TalrerioChannelIndex { get; }
        /// <summary>
        /// ms channel index
        /// </summary>
        public int MsChannelIndex { get; }


        #region Commands
        public RelayCommand PlaybackCommand { get; set; }

        #endregion

        /// <summary>
        /// This setter and those of CanvasLeft, ImageWidth, ImageHeight, ImgSource and Rotation
        /// raise no PropertyChanged, so a bound view does not see changes made after it read them.
        /// </summary>
        public double CanvasTop
        {
            get { return _canvasTop; }
            set
            {
                _canvasTop = value;
            }
        }

        public double CanvasLeft
        {
            get { return _canvasLeft; }
            set
            {
                _canvasLeft = value;
            }
        }

        public Visibility VisibilityStatus
        {
            get { return _visibilityStatus; }
            set
            {
                _visibilityStatus = value;
                // Raises a change notification because the page sets it from the UI thread during
                // playback to show or hide wave images.
                RaisePropertyChanged(() => VisibilityStatus);
            }
        }

        public double ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                _imageWidth = value;
            }
        }

        public double ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                _imageHeight = value;
            }
        }

        public ImageSource ImgSource
        {
            get { return this._imgSource; }
            set
            {
                _imgSource = value;
            }
        }

        public double Rotation
        {
            get { return this._rotation; }
            set
            {
                _rotation = value;
            }
        }
    }
}
