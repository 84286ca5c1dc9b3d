/*
 * Shows a ten-band graphic equalizer as a column of sliders with a smoothed curve drawn over them
 * on an ink canvas, and lets the user set the bands either by moving sliders or by sketching a
 * stroke across the canvas. Slider changes are stored in CurrentBandValueList and redraw the curve
 * once the Loaded event has cleared isFirstLaunch. The curve maps each band value to a canvas Y,
 * fits Bezier control points through those points and fills the area beneath. A finished ink
 * stroke is sampled at each band's X position, turned back into a band value clamped to the slider
 * range, and pushed to the sliders and to the view model's per-band EffectValueCommand. Releasing
 * a drag, an arrow key or the mouse on a slider also executes that band's command.
 */
namespace Talrerio.SXFiConnect.SX.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    using ZalnoBex.UI.Framework.UserControls;
    using Talrerio.Platform.Profiles;
    using Talrerio.Platform.Storage;
    using Talrerio.SXFiConnect.SX.ViewModels;
    using Talrerio.SXFiConnect.SX.ViewModels.Equalizer;
    using System.Windows.Ink;
    using System.Reflection;
    using log4net;

    /// <summary>
    /// Interaction logic for GraphicEQ.xaml
    /// </summary>
    public partial class GraphicEQ : UserControl
    {
        /// <summary>
        /// Copied from sldrBand1's Maximum and Minimum by InitializeEqualizerBands. Every band
        /// shares this range when values are converted to and from canvas Y.
        /// </summary>
        private double EQBandMaxValue;
        private double EQBandMinValue;
        /// <summary>
        /// Set to sldrBand1's SmallChange, or to 0.01 when that is zero.
        /// </summary>
        private double EQBandStepValue;
        /// <summary>
        /// Holds one value per band, indexed the same way as BandSliderList. It is sized from
        /// BandCount in the constructor, while CreateBandPoints always reads indices 0 to 9.
        /// </summary>
        private double[] CurrentBandValueList;
        private List<Slider> BandSliderList;
        private double[] OriginalBandValueList;

        /// <summary>
        /// Bit flags. The constants are distinct bits, so both can be set at once; a collected ink
        /// stroke ORs in UsageEqualizer.
        /// </summary>
        private uint Usage;
        private const uint UsageEqualizer = 1;
        private const uint UsageBassTreble = 2;

        /// <summary>
        /// BandCount is read only during construction, when it still has the registered default of
        /// 10. Setting it later does not resize the value arrays, because no change callback is
        /// registered.
        /// </summary>
        public int BandCount
        {
            get { return (int)GetValue(BandCountProperty); }
            set { SetValue(BandCountProperty, value); }
        }

        /// <summary>
        /// Stays true until UserControl_Loaded runs. While it is true, slider value changes still
        /// update the stored values, but they skip the tooltip and the redraw, and size changes
        /// skip the redraw.
        /// </summary>
        private bool isFirstLaunch = true;
        /// <summary>
        /// Y of the point 15 units below the top of sldrBand1, in ink-canvas coordinates. It is
        /// added to every curve point and subtracted twice from the canvas height, which leaves a
        /// margin above and below the curve.
        /// </summary>
        private double inkCanvasOffsetY;

        /// <summary>
        /// log4net logger named after this control's type.
        /// </summary>
        private static readonly ILog Logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region public property
        // Using a DependencyProperty as the backing store for BandCount.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty BandCountProperty =
            DependencyProperty.Register("BandCount", typeof(int), typeof(GraphicEQ),
                new UIPropertyMetadata(10));
        #endregion

        public GraphicEQ()
        {
            // Must come first, because it creates the slider and canvas fields that
            // InitializeControls reads.
            this.InitializeComponent();
            InitializePage();

        }

        private void InitializePage()
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            // The order here defines the band index. Index i is shared by CurrentBandValueList,
            // the view model's BandViewModels and the i-th X position on the canvas.
            BandSliderList = new List<Slider>();
            BandSliderList.Add(sldrBand1);
            BandSliderList.Add(sldrBand2);
            BandSliderList.Add(sldrBand3);
            BandSliderList.Add(sldrBand4);
            BandSliderList.Add(sldrBand5);
            BandSliderList.Add(sldrBand6);
            BandSliderList.Add(sldrBand7);
            BandSliderList.Add(sldrBand8);
            BandSliderList.Add(sldrBand9);
            BandSliderList.Add(sldrBand10);

            CurrentBandValueList = new double[BandCount];
            OriginalBandValueList = new double[BandCount];
            // The value tip stays hidden until ShowValueTips positions it.
            this.borderValueTips.Visibility = Visibility.Hidden;

            InitializeEqualizerBands();
        }

        private void InitializeEqualizerBands()
        {
            // With no bands there is no range to read, so the stored range is left as is.
            if (BandCount == 0)
            {
                return;
            }
            // Takes the range from the first slider only, so all ten sliders are expected to share
            // the same Minimum, Maximum and SmallChange.
            double maxValue = this.sldrBand1.Maximum;
            double minValue = this.sldrBand1.Minimum;
            double stepValue = this.sldrBand1.SmallChange;

            this.EQBandMaxValue = maxValue;
            this.EQBandMinValue = minValue;

            if (stepValue == 0.0)
            {
                this.EQBandStepValue = 0.01f;
            }
            else
            {
                this.EQBandStepValue = stepValue;
            }
        }

        private void InitializeSliderbar(Slider ASlider, double AMaxValue, double AMinValue, double AStepSize)
        {
            // LargeChange is ten steps when a hundred steps fit under Maximum, otherwise one step.
            // For example, a step of 0.5 with Maximum 60 gives 50 <= 60, so LargeChange is 5; with
            // Maximum 12 it stays 0.5.
            ASlider.Maximum = AMaxValue;
            ASlider.Minimum = AMinValue;
            ASlider.SmallChange = AStepSize;
            ASlider.TickFrequency = AStepSize;
            if (ASlider.TickFrequency * 100 <= ASlider.Maximum)
            {
                ASlider.LargeChange = ASlider.TickFrequency * 10;
            }
            else
            {
                ASlider.LargeChange = ASlider.TickFrequency;
            }
        }

        private void UpdateEqualizerCanvas()
        {
            // Re-reads the range whenever the first slider's limits differ from the stored copy,
            // so the value-to-Y mapping below uses current limits.
            if (EQBandMaxValue != sldrBand1.Maximum || EQBandMinValue != sldrBand1.Minimum)
            {
                InitializeEqualizerBands();
            }
            // Clearing Strokes removes the user's sketched stroke once its values have been
            // applied, leaving only the redrawn curve.
            this.inkcvsBands.Strokes.Clear();
            this.inkcvsBands.Children.Clear();
            
            var normalSegments = new PathSegmentCollection();

            var p = CreateBandPoints();

            Point[] p1, p2;
            // p1 and p2 are paired control points; the loop below combines p1[i] and p2[i] with
            // end point p[i+1] into one Bezier segment, starting from p[0].
            BezierSpline.GetCurveControlPoints(p, out p1, out p2);

            double canvasWidth = this.inkcvsBands.ActualWidth;
            double canvasHeight = this.inkcvsBands.ActualHeight - inkCanvasOffsetY * 2;

            // Only the Y of each control point is clamped, into 0 to canvasHeight, so the curve
            // cannot bulge far above or below the drawing area between band points.
            for (int l = 0; l < p1.Length; l++)
            {
                if (p1[l].Y < 0) p1[l].Y = 0;
                else if (p1[l].Y > canvasHeight) p1[l].Y = canvasHeight;

                if (p2[l].Y < 0) p2[l].Y = 0;
                else if (p2[l].Y > canvasHeight) p2[l].Y = canvasHeight;
            }

            for (int i = 0; i < p1.Length; i++)
            {
                normalSegments.Add(new BezierSegment(p1[i], p2[i], p[i + 1], true));
            }

            var pathFigure = new PathFigure(p[0], normalSegments, false);
            var pathGeometry = new PathGeometry(new[] { pathFigure });
            var line = new System.Windows.Shapes.Path { Stroke = (SolidColorBrush)System.Windows.Application.Current.FindResource("SXColor_element3"), StrokeThickness = 5, Data = pathGeometry };
            // These two lines run from the curve's right end down to the bottom-right corner and
            // across to the bottom-left corner, so the fill shape covers the area under the curve.
            normalSegments.Add(new LineSegment(new Point(canvasWidth, this.inkcvsBands.ActualHeight), true));
            normalSegments.Add(new LineSegment(new Point(0, this.inkcvsBands.ActualHeight), true));

            var pathFigure2 = new PathFigure(p[0], normalSegments, false);
            var pathGeometry2 = new PathGeometry(new[] { pathFigure2 });
            var polygon = new System.Windows.Shapes.Path { Fill = (SolidColorBrush)System.Windows.Application.Current.FindResource("SXColor_main7"), StrokeThickness = 0, Data = pathGeometry2 };

            // The fill is added before the stroked line, so the line renders on top of it.
            this.inkcvsBands.Children.Add(polygon);
            this.inkcvsBands.Children.Add(line);

            UpdateEqualizerBandControls(p);

        }

        private void UpdateEqualizerBandControls(Point[] ABandPoints)
        {
            this.inkcvsBands.Visibility = Visibility.Visible;
        }

        //根据slider生成取样点坐标bandpoints
        private Point[] CreateBandPoints()
        {
            // Twelve points on a layout 598 units wide, scaled to the actual width. Bands sit at X
            // = 20 + 62·i (20, 82, … 578), and a flat lead-in and lead-out reach the canvas edges
            // at the first and last band's level. Y example: min -12, max 12, value 0,
            // canvasHeight 200, offset 15 gives 200 − 12/24·200 + 15 = 115.
            Point[] bandPoints = new Point[12];

            double canvasWidth = this.inkcvsBands.ActualWidth;
            double canvasHeight = this.inkcvsBands.ActualHeight - inkCanvasOffsetY * 2;
            double bandRange = (double) (EQBandMaxValue - EQBandMinValue);

            //sliderbar left
            bandPoints[0].X = 0;
            bandPoints[0].Y = GetPositionCanvasY((CurrentBandValueList[0] - EQBandMinValue) , bandRange, canvasHeight) +
                              inkCanvasOffsetY;
            bandPoints[1].X = canvasWidth * 20 / 598;
            bandPoints[1].Y = bandPoints[0].Y;

            //sliders
            for (int i = 1; i < 9; i++)
            {
                bandPoints[i + 1].X = (canvasWidth * (20 + 62 * i) / 598);
                bandPoints[i + 1].Y = GetPositionCanvasY((CurrentBandValueList[i] - EQBandMinValue ), bandRange, canvasHeight) + inkCanvasOffsetY;
            }

            //sliderbar right
            bandPoints[10].X = (canvasWidth * 578) / 598;
            bandPoints[10].Y = GetPositionCanvasY((CurrentBandValueList[9] - EQBandMinValue), bandRange, canvasHeight) +
                              inkCanvasOffsetY;
            bandPoints[11].X = canvasWidth;
            bandPoints[11].Y = bandPoints[10].Y;
            return bandPoints;
        }

        /// <summary>
        /// Larger values sit higher. A value equal to the full range maps to 0 (top), and 0 maps to
        /// ACanvasHeight (bottom).
        /// </summary>
        private double GetPositionCanvasY(double ABandValue, double ABandRange, double ACanvasHeight)
        {
            return (ACanvasHeight - ABandValue / ABandRange * ACanvasHeight);
        }

        private void UpdateCurrentValue(Slider slider)
        {
            int index = BandSliderList.IndexOf(slider);
            CurrentBandValueList[index] = slider.Value;
            BandSliderList[index].Value = slider.Value;
            if (!isFirstLaunch)
            {
                UpdateEqualizerCanvas();
            }
        }

        /// <summary>
        /// Unlike the slider overload, this one redraws even before the control has loaded.
        /// </summary>
        private void UpdateCurrentValue(int ABandIndex, double AFloatValue)
        {
            CurrentBandValueList[ABandIndex] = AFloatValue;
            this.BandSliderList[ABandIndex].Value = AFloatValue;
            UpdateEqualizerCanvas();
        }

        private void ChangeColor(InkCanvas inkCanvas, Color color)
        {
            // Recolours every collected stroke on the given canvas.
            foreach (Stroke stroke in inkCanvas.Strokes)
            {
                stroke.DrawingAttributes.Color = color;
            }
        }

        private void ShowValueTips(Slider slider)
        {
            string bandName = string.Empty;

            bandName = slider.Tag == null ? String.Empty : slider.Tag.ToString();

            this.lblTipTitle.Content = bandName + " " + StorageConstants.FreqUnit;
            // Shows at most one decimal, so 2 displays as "2" and -4.56 as "-4.6".
            string value = string.Format("{0:0.#}", slider.Value);
            this.lblTipValue.Content = value + " " + StorageConstants.DefaultUnit;

            // Before the first layout ActualWidth and ActualHeight are 0, so the border's MaxWidth
            // and MaxHeight stand in for its size.
            double maxWidth = (this.borderValueTips.ActualWidth == 0) ? this.borderValueTips.MaxWidth : this.borderValueTips.ActualWidth;
            double maxHeight = (this.borderValueTips.ActualHeight == 0) ? this.borderValueTips.MaxHeight : this.borderValueTips.ActualHeight;

            double tipPleft = 0.0f;
            int horizontalPos = 0;
            bool isLeft = false;

            // With horizontalPos 0 and isLeft false as set above, the last branch is taken, which
            // centres the tip horizontally over the slider.
            if (horizontalPos != 0)
            {
                tipPleft = slider.TranslatePoint(new Point(0, 0), this.GraphicEQDraw).X + slider.ActualWidth / 2;
            }
            else if (isLeft)
            {
                tipPleft = slider.TranslatePoint(new Point(0, 0), this.GraphicEQDraw).X + slider.ActualWidth / 2 - maxWidth;
            }
            else
            {
                tipPleft = slider.TranslatePoint(new Point(0, 0), this.GraphicEQDraw).X + slider.ActualWidth / 2 - maxWidth / 2;
            }
            // The fraction (max − value)/(max − min) runs from 0 at the top of the range to 1 at
            // the bottom, and it is scaled over the slider height less 30. For example, with a
            // range of -12 to 12, value 0 and slider height 230, this gives 0.5·200 = 100. The tip
            // then sits one tip-height plus 10 above that point.
            double tipPtop = (slider.TranslatePoint(new Point(0, 0), this.GraphicEQDraw).Y - maxHeight + ((EQBandMaxValue - slider.Value) / ((EQBandMaxValue - EQBandMinValue))) * (slider.ActualHeight - 30) - 10);
            borderValueTips.Margin = new Thickness(tipPleft, tipPtop, 0, 0);
            this.borderValueTips.Visibility = Visibility.Visible;

            // Starts the hiding storyboard each time the tip is shown.
            ShowStoryboard("HideTooltipValueStoryboard");
        }

        #region EventHandler
        private void inkcvsBands_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removes the drawn curve and fill when a press begins on the canvas, so the user
            // sketches on an empty canvas; existing strokes are left in place.
            inkcvsBands.Children.Clear();
        }

        private void inkcvsBands_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // SetEqualizerValues returns false on every path, so the redraw below always runs. The
            // redraw clears the sketched stroke and draws the curve from the newly applied values.
            var EQValuesUpdated = this.SetEqualizerValues(this.inkcvsBands.Strokes);
            Usage = Usage | UsageEqualizer;
            if (!EQValuesUpdated)
            {
                this.UpdateEqualizerCanvas();
            }
        }

        private void ShowStoryboard(string AStoryboardName)
        {
            var storyboard = (Storyboard)this.Resources[AStoryboardName];
            // Begin(this) resolves the storyboard's named targets within this control.
            storyboard.Begin(this);
        }

        private void BandSliderMouseEnter(object sender, MouseEventArgs e)
        {
            ShowValueTips((Slider)sender);
        }

        private void BandSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Before Loaded, values set during initialization update storage silently, without
            // showing a tip.
            if (!isFirstLaunch)
            {
                ShowValueTips((Slider) sender);
            }

            UpdateCurrentValue((Slider)sender);
        }
        #region update equalizer_SetEqualizerValues
        /// <summary>
        /// Only the first stroke's stylus points are used, and at least two are needed to form a
        /// segment. Bands whose X lies outside the stroke's horizontal span keep NaN and are left
        /// unchanged.
        /// </summary>
        private Boolean SetEqualizerValues(System.Windows.Ink.StrokeCollection AStrokes)
        {
            var EQValuesUpdated = false;
            StylusPointCollection lineStrokes;
            if (AStrokes.Count > 0)
            {
                lineStrokes = AStrokes[0].StylusPoints;
            }
            else
            {
                return EQValuesUpdated;
            }

            //获得空间的属性
            if (lineStrokes.Count <= 1)
            {
                return EQValuesUpdated;
            }
            double canvasWidth = this.inkcvsBands.ActualWidth;
            double canvasHeight = this.inkcvsBands.ActualHeight - inkCanvasOffsetY * 2;
            double bandRange = (double)(EQBandMaxValue - EQBandMinValue);

            // These ten X positions match band points 1 to 10 in CreateBandPoints, so a sketched
            // stroke lines up with the displayed sliders.
            Point[] UIDEQBandLevels = new Point[10];
            //设置画出的滑动条的坐标
            UIDEQBandLevels[0].X = canvasWidth * 20 / 598;
            UIDEQBandLevels[0].Y = double.NaN;
            UIDEQBandLevels[9].X = (canvasWidth * 578) / 598;
            UIDEQBandLevels[9].Y = double.NaN;

            for (int i = 1; i < 9; i++)
            {
                UIDEQBandLevels[i].X = (canvasWidth * (20 + 62 * i)) / 598;
                UIDEQBandLevels[i].Y = double.NaN;
            }

            // interpolate the missing values
            UpdateArrayAFromArrayB(UIDEQBandLevels, UIDEQBandLevels.Length, lineStrokes, lineStrokes.Count);

            EqControlViewModel viewModel = DataContext as EqControlViewModel;

            // update the sliders with these values
            for (int i = 0; i < UIDEQBandLevels.Length; i++)
            {
                if (!Double.IsNaN(UIDEQBandLevels[i].Y))
                {
                    //将滑动条上的值转换为对应的取实际的值
                    double bandValue = (double)(GetBandValue(UIDEQBandLevels[i].Y - inkCanvasOffsetY, bandRange, canvasHeight) + EQBandMinValue);

                    // A stroke drawn into the margins gives values outside the slider range, so
                    // the value is clamped to the slider limits.
                    if (bandValue < EQBandMinValue)
                    {
                        bandValue = EQBandMinValue;
                    }

                    if (bandValue > EQBandMaxValue)
                    {
                        bandValue = EQBandMaxValue;
                    }

                    CurrentBandValueList[i] = bandValue;
                    // Setting Value raises ValueChanged when the value differs. After Loaded, that
                    // shows the tip and redraws the curve for each updated band.
                    this.BandSliderList[i].Value = bandValue;
                    // The view model's band list is indexed by the same band index as the sliders.
                    viewModel.BandViewModels[i].EffectValueCommand?.Execute(null);
                }
            }


            return EQValuesUpdated;
        }

        private float GetBandValue(double ACanvasY, double ABandRange, double ACanvasHeight)
        {
            // Converts a Y measured from the top of the drawable area into an offset above the
            // minimum: the bottom gives 0 and the top gives ABandRange.
            return (float)((ACanvasHeight - ACanvasY) / ACanvasHeight * ABandRange);
        }

        /// <summary>
        /// Each pair of consecutive stylus points forms a segment. Any band X within that segment's
        /// X span gets a linearly interpolated Y, whichever direction the stroke was drawn. Later
        /// segments overwrite earlier ones, so when a stroke crosses a band X more than once, the
        /// last crossing wins. Example: a segment from (80,50) to (90,70) gives a band at X 82 the
        /// value 50 + 2·20/10 = 54.
        /// </summary>
        private void UpdateArrayAFromArrayB(Point[] arrayA, int iNumEq, StylusPointCollection arrayB, int iNumPos)
        {
            int j = 0;

            // EQ values might be single point (discrete) or string, 
            // we want discrete EQ values, we interpolate tring values

            for (int i = 0; i < iNumPos - 1; i++)
            {
                // compare EQ_Array_A X position to EQ_Array_B X position to interpolate EQ array:
                // Update EQ values to EQ_Array_B, only on EQ points on X axis that we draw match on.

                for (j = 0; j < iNumEq; j++)
                {
                    /******* Target = ArrayB = StylusPoints,  reference = ArrayA = Equalizer bands ********/

                    /* find EQ_array_B distances  2D  */
                    //Vertical line or the same Point
                    if (arrayA[j].X == arrayB[i].X && arrayA[j].X == arrayB[i + 1].X)
                    {
                        // A segment that is vertical exactly at the band's X takes its second
                        // point's Y.
                        arrayA[j].Y = arrayB[i + 1].Y;
                    }
                    //Ascending from left to right
                    else if (arrayA[j].X >= arrayB[i].X && arrayA[j].X < arrayB[i + 1].X)
                    {
                        // The segment's start X is included and its end X excluded. A stroke
                        // ending exactly on a band X only sets that band if a later segment covers
                        // it.
                        arrayA[j].Y = ((arrayA[j].X - arrayB[i].X) * (arrayB[i + 1].Y - arrayB[i].Y)
                                 / (arrayB[i + 1].X - arrayB[i].X) + arrayB[i].Y);
                    }
                    //Descending from left to right
                    else if (arrayA[j].X <= arrayB[i].X && arrayA[j].X > arrayB[i + 1].X)
                    {
                        arrayA[j].Y = ((arrayA[j].X - arrayB[i + 1].X) * (arrayB[i].Y - arrayB[i + 1].Y)
                                 / (arrayB[i].X - arrayB[i + 1].X) + arrayB[i + 1].Y);
                    }
                }
            }
        }
        #endregion

        private void InkcvsBands_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Redraws from the stored values; this also clears any collected strokes.
            this.UpdateEqualizerCanvas();
        }

        private bool IsBandValueValid(double AValue)
        {
            // Both limits are inclusive.
            return (AValue <= EQBandMaxValue && AValue >= EQBandMinValue);
        }
        #endregion

        private void inkcvsBands_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Logger.Debug("inkcanvas size changed");
            // The slider's position relative to the canvas depends on layout, so the margin is
            // recomputed on every resize.
            inkCanvasOffsetY = sldrBand1.TranslatePoint(new Point(0, 15), inkcvsBands).Y;
            if (!isFirstLaunch)
            {
                UpdateEqualizerCanvas();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The first curve is drawn here, because earlier value and size changes skip drawing
            // while the flag is set.
            if (isFirstLaunch)
            {
                isFirstLaunch = false;
            }
            InitializeEqualizerBands();
            UpdateEqualizerCanvas();
        }

        private void OnDragCompleted(object sender, RoutedEventArgs e)
        {
            Logger.Debug("DragCompleted");
            var viewModel = DataContext as EqControlViewModel;
            int index = BandSliderList.IndexOf((Slider)sender);

            // The command is executed only when the sender is one of the band sliders and the view
            // model has an entry at that index.
            if (index != -1 && viewModel.BandViewModels.Count > index)
            {
                viewModel.BandViewModels[index].EffectValueCommand?.Execute(null);
            }
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only arrow-key releases commit a value, since those are the keys that move the
            // slider.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                var viewModel = DataContext as EqControlViewModel;
                int index = BandSliderList.IndexOf((Slider)sender);

                if (index != -1 && viewModel.BandViewModels.Count > index)
                {
                    viewModel.BandViewModels[index].EffectValueCommand?.Execute(null);
                }
            }
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("PreviewMouseUp");
            var viewModel = DataContext as EqControlViewModel;

            // Returns without acting when DataContext is not an EqControlViewModel.
            if (viewModel == null)
            {
                return;
            }

            int index = BandSliderList.IndexOf((Slider)sender);

            if (index != -1 && viewModel.BandViewModels.Count > index)
            {
                viewModel.BandViewModels[index].EffectValueCommand?.Execute(null);
            }
        }
    }
}
