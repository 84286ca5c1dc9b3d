/*
 * Places one speaker channel in a speaker test layout, drawn either as a speaker icon or as a wave
 * indicator. The constructor takes a channel index and an image type. It looks the index up in one
 * of two static tables and copies the left, top and rotation values into bindable properties,
 * along with an image resource. Wave images start hidden and speaker images start visible. Only
 * VisibilityStatus raises change notification, so it is the one property meant to change after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace ZalnoBex.UI.Framework.ViewModels.SpeakerChannelTest
{
    public class SpeakerTestChannelImageViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private double _canvasTop;
        private double _canvasLeft;
        private Visibility _visibilityStatus;
        private ImageSource _imgSource;
        private double _rotation;
        private double _imageWidth;
        private double _imageHeight;

        private static readonly ILog Logger = LogManager.GetLogger((System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
   
        /// <summary>
        /// Chooses which table and image the constructor uses; Speaker is the default.
        /// </summary>
        public enum SpeakerChannelImageType
        {
            Speaker,
            Wave
        }

        public SpeakerChannelImageType ImageType { get; private set; }

        //Coordinate for each wave under 'TalrerioChannelIndex'
        private static readonly Dictionary<int, double[]> TalrerioChannelIndexToWaveCoornidateDict = new Dictionary<int, double[]>{
            {0, new double[] {64, 43, -45} },
            {1, new double[] {144, 43, 45} },
            {2, new double[] {104, 40, 0} },
            {3, new double[] {208, 70, 0} },

            {4, new double[] {66, 162, -135} },
            {5, new double[] {142, 162, 135} },
            {6, new double[] {45, 104, -90} },
            {7, new double[] {162, 104, 90} }
        };


        //Coordinate for each speaker under 'TalrerioChannelIndex'
        private static readonly Dictionary<int, object[]> TalrerioChannelIndexToSpeakerImageDict = new Dictionary<int, object[]>{
            {0, new object[] {20.0,    -0.0, -45.0,    "spkr_front_normalDrawingImage" }},
            {1, new object[] {169.0,   0.0,   45.0,    "spkr_front_normalDrawingImage" }},
            {2, new object[] {95.0,    -18.0, -0.0,    "spkr_front_normalDrawingImage" }},
            {3, new object[] {212.0,   40.0,  -0.0,    "spkr_sub_normalDrawingImage"   }},
            {4, new object[] {21.0,    188.0, -135.0,  "spkr_front_normalDrawingImage" }},
            {5, new object[] {170.0,   188.0, 135.0,   "spkr_front_normalDrawingImage" }},
            {6, new object[] {-11.0,   96.0,  -90.0,   "spkr_front_normalDrawingImage" }},
            {7, new object[] {203.0,   96.0,  90.0,    "spkr_front_normalDrawingImage" }}
        };


        /// <summary>
        /// If the index is not a key from 0 to 7, every layout property keeps its default and
        /// ImgSource stays null. For example, index 1 as Wave gives left 144, top 43 and rotation
        /// 45 with a hidden 30 by 30 image; as Speaker it gives left 169, top 0 and rotation 45,
        /// visible at 48 by 48.
        /// </summary>
        public SpeakerTestChannelImageViewModel(int talrerioChannelIndex, SpeakerChannelImageType type = SpeakerChannelImageType.Speaker)
        {
            ImageType = type;
            TalrerioChannelIndex = talrerioChannelIndex;

            if (type == SpeakerChannelImageType.Wave)
            {
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(talrerioChannelIndex))
                {
                    // Wave entries hold left, top and rotation in that order, and every wave
                    // channel shares the same image resource.
                    double[] location = TalrerioChannelIndexToWaveCoornidateDict[talrerioChannelIndex];
                    CanvasLeft = location[0];
                    CanvasTop = location[1];
                    Rotation = location[2];

                    FindResource converter = new FindResource();

                    ImgSource = (DrawingImage)converter.Convert("CalibWaveCenter", null, null, null);
                    // Hidden keeps the wave's layout space without drawing it, until
                    // VisibilityStatus is set to Visible.
                    VisibilityStatus = Visibility.Hidden;

                    ImageWidth = 30;
                    ImageHeight = 30;
                }
            }
            else
            {
                if (TalrerioChannelIndexToWaveCoornidateDict.ContainsKey(talrerioChannelIndex))
                {
                    // Speaker entries hold left, top, rotation and an image resource key boxed as
                    // objects, so each value is unboxed with a cast to double or string. An int
                    // literal in that table would make the double cast throw.
                    object[] location = TalrerioChannelIndexToSpeakerImageDict[talrerioChannelIndex];

                    CanvasLeft = (double)location[0];
                    CanvasTop = (double)location[1];
                    Rotation = (double)location[2];

                    // Channel 3 is the only entry that uses the sub speaker image, and it is drawn
                    // at half the size of the others.
                    if(talrerioChannelIndex == 3)
                    {
                        ImageWidth = 24.0;
                        ImageHeight = 24.0;
                    }
                    else
                    {
                        ImageWidth = 48.0;
                        ImageHeight = 48.0;
                    }

                    FindResource converter = new FindResource();
                    // The FindResource converter turns the resource key from the table into an
                    // image, and the cast expects a DrawingImage back.
                    ImgSource = (DrawingImage)converter.Convert((string)location[3], null, null, null);

                    VisibilityStatus = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Nothing here assigns it, so it stays null until a caller sets it.
        /// </summary>
        public RelayCommand PlaybackCommand { get; set; }
        public int TalrerioChannelIndex { get; }
        /// <summary>
        /// This setter and the other plain setters raise no change notification, so a bound view
        /// only sees the values that were set before binding.
        /// </summary>
        public double CanvasTop { get => _canvasTop; set { _canvasTop = value; } }
        public double CanvasLeft { get => _canvasLeft; set { _canvasLeft = value; } }
        /// <summary>
        /// This is the only property that notifies the view, so a wave can be shown or hidden after
        /// construction.
        /// </summary>
        public Visibility VisibilityStatus { get => _visibilityStatus; set { _visibilityStatus = value; RaisePropertyChanged(() => VisibilityStatus); } }
        public double ImageWidth { get => _imageWidth; set { _imageWidth = value; } }
        public double ImageHeight { get => _imageHeight; set { _imageHeight = value; } }
        public ImageSource ImgSource { get => _imgSource; set { _imgSource = value; } }
        public double Rotation { get => _rotation; set { _rotation = value; } }
    }
}
