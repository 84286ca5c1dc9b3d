/*
 * Draws a ten-band equalizer curve over ink canvases and keeps it in step with ten band sliders, a
 * pre-amp slider and an EqControlViewModel data context. Each band slider change is stored in
 * CurrentBandValueList, and UpdateEqualizerCanvas turns those values into twelve points, joins
 * them with Bezier segments and then redraws the faded non-active curve from the view model's
 * NonActiveBands. Drawing an ink stroke works the other way: the stroke is sampled at each band's
 * X position, converted back to band values, and pushed into the sliders and the band commands.
 * The value range cached from sldrBand1, the vertical padding inkCanvasOffsetY set on resize, and
 * the isFirstLaunch flag cleared on Loaded are shared by all of these paths. Band values are
 * committed to the view model through EffectValueCommand on drag completion, mouse up or arrow-key
 * release.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using log4net;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Interaction logic for GraphicEQ.xaml
    /// </summary>
    public partial class GraphicEQ : UserControl
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Range and step read from sldrBand1; every slider, the curve mapping and the tooltips
        /// share these bounds.
        /// </summary>
        private double EQBandMaxValue;
        private double EQBandMinValue;
        private double EQBandStepValue;
        /// <summary>
        /// One value per band, indexed like BandSliderList; the active curve is drawn from this
        /// array, not read from the sliders directly.
        /// </summary>
        private double[] CurrentBandValueList;
        private List<Slider> BandSliderList;
        private double[] OriginalBandValueList;
        private uint Usage;

        private const uint UsageEqualizer    = 1;
        private const uint UsageBassTreble   = 2;

        /// <summary>
        /// Distance from the ink canvas top to a point 15 px below sldrBand1's top, set on resize;
        /// the curve is inset by this amount at both top and bottom.
        /// </summary>
        private double inkCanvasOffsetY;
        private Brush lineBrush;
        /// <summary>
        /// Stays true until the first Loaded event, so value-change handlers skip redraws and
        /// tooltips while the control is still being built.
        /// </summary>
        private bool isFirstLaunch = true;

        /// <summary>
        /// The default is 10; the value is read only when the band arrays are created in the
        /// constructor and in a few later checks, so changing it later does not resize those
        /// arrays.
        /// </summary>
        private static readonly DependencyProperty BandCountProperty =
            DependencyProperty.Register("BandCount", typeof(int), typeof(GraphicEQ),
                new UIPropertyMetadata(10));

        public int BandCount
        {
            get { return (int)GetValue(BandCountProperty); }
            set { SetValue(BandCountProperty, value); }
        }
        /// <summary>
        /// Any change redraws both curves, because the mode selects which of the two line brushes
        /// the active and non-active curves use.
        /// </summary>
        public static readonly DependencyProperty IsHeadphoneModeProperty =
            DependencyProperty.Register("IsHeadphoneMode", typeof(bool),
                typeof(GraphicEQ), new PropertyMetadata(Changed));

        public bool IsHeadphoneMode
        {
            get { return (bool)GetValue(IsHeadphoneModeProperty); }
            set { SetValue(IsHeadphoneModeProperty, value); }
        }

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GraphicEQ eq)
            {
                eq.UpdateEqualizerCanvas();
            }
        }
        public static readonly DependencyProperty IsNonActiveValueChangedProperty =
            DependencyProperty.Register("IsNonActiveValueChanged", typeof(bool),
                typeof(GraphicEQ), new PropertyMetadata(OnChange));

        public bool IsNonActiveValueChanged
        {
            get { return (bool)GetValue(IsNonActiveValueChangedProperty);}
            set { SetValue(IsNonActiveValueChangedProperty, value); }
        }

        /// <summary>
        /// Only a change to true triggers a redraw, so a caller must set the property back to false
        /// before it can signal another change.
        /// </summary>
        private static void OnChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool isChanged = (bool)e.NewValue;
            if (isChanged == true && d is GraphicEQ eq)
            {
                eq.UpdateEqualizerCanvas();
            }
        }
        public static readonly DependencyProperty IsNonActiveCurveVisibleProperty =
            DependencyProperty.Register("IsNonActiveCurveVisible", typeof(bool),
                typeof(GraphicEQ), new PropertyMetadata(NonActiveCurveVisibleChanged));

        public bool IsNonActiveCurveVisible
        {
            get { return (bool)GetValue(IsNonActiveCurveVisibleProperty); }
            set { SetValue(IsNonActiveCurveVisibleProperty, value); }
        }

        /// <summary>
        /// True hides the non-active canvas and false shows it; no redraw is needed because only
        /// visibility changes.
        /// </summary>
        private static void NonActiveCurveVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hidesNonActiveCurve = (bool)e.NewValue;
            if (d is GraphicEQ eq)
            {
                eq.inkcvsNonActiveBands.Visibility = hidesNonActiveCurve ? Visibility.Hidden : Visibility.Visible;
            }
        }
        public GraphicEQ()
        {
            InitializeComponent();

            // The slider list and band arrays exist once this returns, before any Loaded or
            // SizeChanged handler can run.
            InitializePage();
        }

        private void InitializePage()
        {
            InitializeControls();
        }

        /// <summary>
        /// The list order is the band order: every handler maps a slider to its band with IndexOf,
        /// so position 0 must stay sldrBand1 and position 9 sldrBand10.
        /// </summary>
        private void InitializeControls()
        {
            // Step 1: create slider list
            BandSliderList = new List<Slider>
                                 {
                                     sldrBand1,
                                     sldrBand2,
                                     sldrBand3,
                                     sldrBand4,
                                     sldrBand5,
                                     sldrBand6,
                                     sldrBand7,
                                     sldrBand8,
                                     sldrBand9,
                                     sldrBand10
                                 };


            // Step 2: create double array for sldrBand value
            CurrentBandValueList = new double[BandCount];
            OriginalBandValueList = new double[BandCount];
            // Both tooltips start hidden and are made visible only by the hover and value-change
            // handlers.
            borderValueTips.Visibility = Visibility.Hidden;
            PreAmpValueTips.Visibility = Visibility.Hidden;
            // Step 3: initialize equalizer bands
            InitializeEqualizerBands();
        }

        /// <summary>
        /// Initialize EQ control, include slider and band
        /// </summary>
        private void InitializeEqualizerBands()
        {
            // Step 1: event if the band count is zero, do not initialize
            if (BandCount == 0)
            {
                // With no bands, the cached range and step are left at their previous values,
                // which are zero before the first successful call.
                return;
            }

            // Step 2: get the EQ settings
            var sliderMax = sldrBand1.Maximum;
            var sliderMin = sldrBand1.Minimum;
            var sliderStep = sldrBand1.SmallChange;

            // Caching the bounds lets UpdateEqualizerCanvas and UpdateNonActiveCanvas notice when
            // sldrBand1's range changes and read it again.
            EQBandMaxValue = sliderMax;
            EQBandMinValue = sliderMin;
            // A zero SmallChange would give zero tick frequencies in SetSliderMaxMiniValue, so a
            // fixed 0.01 step is used in its place.
            if (sliderStep == 0)
            {
                EQBandStepValue = (float)0.01;
            }
            else
            {
                EQBandStepValue = sliderStep;
            }
        }

        private void InitializeSliderbar(Slider ASlider, double AMaxValue, double AMinValue, double AStepSize)
        {
            ASlider.Maximum = AMaxValue;
            ASlider.Minimum = AMinValue;
            ASlider.SmallChange = AStepSize;
            ASlider.TickFrequency = AStepSize;
            if (ASlider.TickFrequency * 100 > ASlider.Maximum)
            {
                ASlider.LargeChange = ASlider.TickFrequency;
            }
            else
            {
                ASlider.LargeChange = ASlider.TickFrequency * 10;
            }
        }

        /// <summary>
        /// Update equalizer canvas
        /// </summary>
        private void UpdateEqualizerCanvas()
        {
            // Re-reads the bounds when sldrBand1's range no longer matches the cache, so the
            // value-to-Y mapping below uses the current range.
            if (EQBandMaxValue != sldrBand1.Maximum || EQBandMinValue != sldrBand1.Minimum)
            {
                InitializeEqualizerBands();
            }

            // Clearing Strokes removes the user's ink stroke after it has been sampled, and
            // clearing Children removes the previously drawn curve path.
            inkcvsBands.Strokes.Clear();
            inkcvsBands.Children.Clear();
            
            // Step 3: calculate the curve connecting points
            var bandPoints = CreateBandPoints();
            // The segment loop below reads bandPoints[index + 1], so the control-point arrays must
            // have at most one entry fewer than the twelve band points.
            BezierSpline.GetCurveControlPoints(bandPoints, out var firstControlPoints, out var secondControlPoints);
            double canvasWidth = inkcvsBands.ActualWidth;
            
            // Adjust coordinates so path is within drawing area
            for (var index = 0; index < firstControlPoints.Length; index++)
            {
                // A Bezier segment stays within the convex hull of its end and control points, so
                // clamping only the control points keeps the curve's overshoot between 0 and the
                // canvas height while the band points themselves sit inside the padded area.
                if (firstControlPoints[index].Y < 0)
                    firstControlPoints[index].Y = 0;
                else if (firstControlPoints[index].Y > inkcvsBands.ActualHeight)
                    firstControlPoints[index].Y = inkcvsBands.ActualHeight;
                if (secondControlPoints[index].Y < 0)
                    secondControlPoints[index].Y = 0;
                else if (secondControlPoints[index].Y > inkcvsBands.ActualHeight)
                    secondControlPoints[index].Y = inkcvsBands.ActualHeight;
            }

            var pathSegmentCollection = new PathSegmentCollection();
            // Segment i runs from band point i to band point i+1, and the figure below starts at
            // point 0, giving one continuous open curve.
            for (var index = 0; index < firstControlPoints.Length; index++)
            {
                pathSegmentCollection.Add(new BezierSegment(firstControlPoints[index],
                                                            secondControlPoints[index],
                                                            bandPoints[index + 1],
                                                            true));
            }

            // Step 4: create eq drawing with points
            var curveFigure = new PathFigure(bandPoints[0], pathSegmentCollection, false);
            var curveGeometry = new PathGeometry(new[] { curveFigure });

            var converter = new BrushConverter();
            // The active and non-active curves use the same two colours, swapped by
            // IsHeadphoneMode, so the two curves are always drawn in different colours.
            if (IsHeadphoneMode)
            {
                lineBrush = (Brush) converter.ConvertFromString("#88aaff");
            }
            else
            {
                lineBrush = (Brush) converter.ConvertFromString("#dd99dd");
            }

            // Step 5: set eq value line style
            var equalizerLine = new Path
                                    {
                                        Stroke = lineBrush, 
                                        StrokeThickness = 2,
                                        Data = curveGeometry
                                    };
           
            // A disabled control draws the same curve at half opacity; the enabled path replaces
            // it only in that case.
            if (!IsEnabled)
            {
                equalizerLine = new Path
                                    {
                                        Stroke = lineBrush, 
                                        StrokeThickness = 2,
                                        Data = curveGeometry,
                                        Opacity = 0.5
                                    };
            }
            // Step 6: add to equalizer.
            inkcvsBands.Children.Add(equalizerLine);

            // The non-active curve is redrawn on every active redraw, so both stay aligned after
            // resize, range or mode changes.
            UpdateNonActiveCanvas();
        }

        private void UpdateEqualizerGrayCanvas()
        {
            inkcvsBands.Strokes.Clear();
            inkcvsBands.Children.Clear();

            // Step 3: calculate the curve connecting points
            var bandPoints = CreateBandPoints();
            BezierSpline.GetCurveControlPoints(bandPoints, out var firstControlPoints, out var secondControlPoints);
            
            var pathSegmentCollection = new PathSegmentCollection();
            for (var index = 0; index < firstControlPoints.Length; index++)
            {
                pathSegmentCollection.Add(new BezierSegment(firstControlPoints[index],
                                                            secondControlPoints[index],
                                                            bandPoints[index + 1],
                                                            true));
            }

            // Step 4: create eq drawing with points
            var curveFigure = new PathFigure(bandPoints[0], pathSegmentCollection, false);
            var curveGeometry = new PathGeometry(new[] { curveFigure });

            // Step 5: set eq value line style
            var equalizerLine = new Path
            {
                Stroke = Brushes.Gray,
                StrokeThickness = 4,
                Data = curveGeometry
            };

            // Step 6: add to equalizer.
            inkcvsBands.Children.Add(equalizerLine);
            UpdateEqualizerBandControls(bandPoints);
        }
        
        private void UpdateEqualizerBandControls(Point[] ABandPoints)
        {
            var dataContext = DataContext as EqControlViewModel;
            if (dataContext == null)
            {
                gridBandControls.Visibility = Visibility.Visible;
                inkcvsBands.Visibility = Visibility.Visible;
                inkcvsNonActiveBands.Visibility = Visibility.Visible;
                return;
            }
            
            gridBandControls.Visibility = dataContext.IsEditable ? Visibility.Visible : Visibility.Hidden;
            inkcvsBands.Visibility = dataContext.IsEditable ? Visibility.Visible : Visibility.Hidden;
            inkcvsNonActiveBands.Visibility = dataContext.IsEditable ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Builds twelve points: a flat lead-in from X 0 to the first band, the ten band positions,
        /// and a flat lead-out to the right edge. X is scaled from a 598-unit-wide layout with
        /// bands 62 units apart, starting at 20. CurrentBandValueList must hold at least ten
        /// values.
        /// </summary>
        private Point[] CreateBandPoints()
        {
            // Step 1: calculate the canvas information
            var points = new Point[12];  // 2 for the start and end points
            var canvasWidth = inkcvsBands.ActualWidth;
            // The offset is removed at top and bottom, so the maximum value maps to Y = offset and
            // the minimum to ActualHeight - offset.
            var canvasHeight = inkcvsBands.ActualHeight - (inkCanvasOffsetY * 2);
            var bandRange = EQBandMaxValue - EQBandMinValue;

            // Step 2: calculate the points of EQ control
            points[0].X = 0;  // EQ display's start X
            // Values are shifted by the minimum so the mapping works on 0..range; the range must
            // be non-zero, since equal bounds divide by zero in double arithmetic and give NaN or
            // infinite coordinates.
            points[0].Y = GetPositionCanvasY(CurrentBandValueList[0] - EQBandMinValue, bandRange, canvasHeight) + inkCanvasOffsetY;
            // Point 1 is band 0 at 20/598 of the width; point 0 shares its Y so the curve starts
            // flat at the left edge.
            points[1].X = canvasWidth * (30 - 10) / 598;
            points[1].Y = points[0].Y;
            points[10].X = canvasWidth * (588 - 10) / 598;
            points[10].Y = GetPositionCanvasY(CurrentBandValueList[9] - EQBandMinValue, bandRange, canvasHeight) + inkCanvasOffsetY;
            points[11].X = canvasWidth;
            points[11].Y = points[10].Y;
            for (int index = 1; index < 9; index++)
            {
                // Band i sits at point i+1, at X = width × (20 + 62i) / 598; with width 598, band
                // 3 lands at X 206 and band 9 (point 10) at X 578.
                points[index + 1].X = canvasWidth * (20 + (62 * index)) / 598;
                points[index + 1].Y = GetPositionCanvasY(CurrentBandValueList[index] - EQBandMinValue, bandRange, canvasHeight) + inkCanvasOffsetY;
            }

            return points;
        }

        /// <summary>
        /// Inverts Y because canvas Y grows downward. Example: range 24 (−12..12), band value 6
        /// gives a shifted value of 18, so with a height of 170 the result is 170 − 0.75 × 170 =
        /// 42.5, and adding an offset of 15 gives Y 57.5.
        /// </summary>
        private double GetPositionCanvasY(double ABandValue, double ABandRange, double ACanvasHeight)
        {
            return ACanvasHeight - (ABandValue / ABandRange) * ACanvasHeight;
        }

        /// <summary>
        /// The slider must be one of the ten band sliders, since IndexOf returns −1 for any other
        /// slider and the array write would then throw.
        /// </summary>
        private void UpdateCurrentValue(Slider slider)
        {
            int index = BandSliderList.IndexOf(slider);
            CurrentBandValueList[index] = slider.Value;
            BandSliderList[index].Value = slider.Value;

            // Before Loaded the canvas has no measured size, so only the stored value is updated
            // and the drawing waits for UserControl_Loaded.
            if (!isFirstLaunch)
            {
                UpdateEqualizerCanvas();
            }
        }
        private void UpdateCurrentValue(int ABandIndex, double AFloatValue)
        {
            CurrentBandValueList[ABandIndex] = AFloatValue;
            BandSliderList[ABandIndex].Value = AFloatValue;

            UpdateEqualizerCanvas();
        }

        private void ChangeColor(InkCanvas inkCanvas, Color color)
        {
            foreach (Stroke stroke in inkCanvas.Strokes)
            {
                stroke.DrawingAttributes.Color = color;
            }
        }
        /// <summary>
        /// Positions the band tooltip above the slider thumb using the slider's layout position and
        /// the cached value range, then starts the tooltip storyboard.
        /// </summary>
        private void ShowValueTips(Slider slider)
        {
            // Title
            bool isLeftSlider = false; bool isRightSlider = false;
            // The first and last sliders are identified by name for a horizontal shift applied
            // below.
            if(slider.Name == "sldrBand1")
            {
                isLeftSlider = true;
            }
            else if(slider.Name == "sldrBand10")
            {
                isRightSlider = true;
            }
            string title;
            // A slider without a Tag gets an empty frequency title, leaving just the unit after a
            // space.
            if (slider.Tag == null)
            {
                title = string.Empty;
            }
            else
            {
                title = slider.Tag.ToString();
            }

            lblTipTitle.Content = title + " " + StorageConstants.FreqUnit;

            // Value
            string value = string.Format("{0:0.#}", slider.Value);
            // The "0.#" format keeps at most one decimal, so 2.04 shows as "2" and −3.46 as
            // "−3.5".
            lblTipValue.Content = value + " " + StorageConstants.DefaultUnit;

            // Value Tips
            double width =
                borderValueTips.ActualWidth == 0
                    ? borderValueTips.MaxWidth
                    : borderValueTips.ActualWidth;
            // Before the tooltip has been laid out its ActualWidth and ActualHeight are zero, so
            // MaxWidth and MaxHeight are used for positioning instead.
            double height =
                borderValueTips.ActualHeight == 0
                    ? borderValueTips.MaxHeight
                    : borderValueTips.ActualHeight;
            double x = 0;
            // The tip is centred on the slider, except that it moves 5 px right for sldrBand1 and
            // 10 px left for sldrBand10.
            if(isLeftSlider)
            {
                x = slider.TranslatePoint(new Point(0, 0), GraphicEQDraw).X +
                    (slider.ActualWidth / 2) - (width / 2) + 5.0;
            }
            else if(isRightSlider)
            {
                x = slider.TranslatePoint(new Point(0, 0), GraphicEQDraw).X +
                    (slider.ActualWidth / 2) - (width / 2) - 10.0;
            }
            else
            {
                x = slider.TranslatePoint(new Point(0, 0), GraphicEQDraw).X +
                    (slider.ActualWidth / 2) - (width / 2);
            }
            
            // The fraction (max − value) / range scales over the slider height less 30 px.
            // Example: range −12..12 and value 0 give 0.5; a slider at Y 40 that is 230 px tall,
            // with a 30 px tip, gives 40 − 30 + 100 − 10 = 100.
            double y = slider.TranslatePoint(new Point(0, 0), GraphicEQDraw).Y - height +
                       ((EQBandMaxValue - slider.Value) / (EQBandMaxValue - EQBandMinValue)) *
                       (slider.ActualHeight - 30) - 10.0;
            borderValueTips.Margin = new Thickness(x, y, 0, 0);
            borderValueTips.Visibility = Visibility.Visible;
            // The storyboard must exist under this key in the control's Resources; what it
            // animates is defined there.
            ShowStoryboard("HideTooltipValueStoryboard");
        }

        #region canvas related
        // inkcanvas mouse drag event
        private void inkcvsBands_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Step 1: clear stroke
            inkcvsBands.Children.Clear();
        }

        // inkcanvas mouse lift up event
        private void inkcvsBands_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Step 1: sample band values from strokes
            var retValue = SetEqualizerValues(inkcvsBands.Strokes);
            // Sets the equalizer bit in Usage after each stroke, whether or not any band value was
            // changed.
            Usage |= UsageEqualizer;
            
            // SetEqualizerValues returns false on every path, so every collected stroke leads to a
            // redraw, which also clears the ink stroke.
            if (retValue == false)
            {
                UpdateEqualizerCanvas();
            }
        }
        #endregion

        #region UI interaction event

        /// <summary>
        /// The key must exist in this control's own Resources; a missing key yields null, and
        /// calling Begin on it throws.
        /// </summary>
        private void ShowStoryboard(string AStoryboardName)
        {
            var sb = (Storyboard)Resources[AStoryboardName];
            sb.Begin(this);
        }

        private void BandSliderMouseEnter(object sender, MouseEventArgs e)
        {
           ShowValueTips((Slider)sender);
        }

        private void PreAmpSliderMouseEnter(object sender, MouseEventArgs e)
        {
            ShowPreAmpValueTips((Slider)sender);
        }

        private void ShowPreAmpValueTips(Slider slider)
        {
            // Value
            string value = string.Format("{0:0.#}", slider.Value);
            PreAmpTipValue.Content = value;
            double width =
                PreAmpValueTips.ActualWidth == 0
                    ? PreAmpValueTips.MaxWidth
                    : PreAmpValueTips.ActualWidth;
            double height =
                PreAmpValueTips.ActualHeight == 0
                    ? PreAmpValueTips.MaxHeight
                    : PreAmpValueTips.ActualHeight;
            double x = 0;
            // X is the slider's horizontal centre in PreAmpGrid coordinates; the tip's width is
            // not subtracted, unlike the band tooltip.
            x = slider.TranslatePoint(new Point(0, 0), PreAmpGrid).X +
                (slider.ActualWidth / 2);
            
            // Uses the band range for the vertical position; SetSliderMaxMiniValue gives the
            // pre-amp slider those same bounds.
            double y = slider.TranslatePoint(new Point(0, 0), PreAmpGrid).Y - height +
                       ((EQBandMaxValue - slider.Value) / (EQBandMaxValue - EQBandMinValue)) *
                       (slider.ActualHeight - 30) - 10.0;
            PreAmpValueTips.Margin = new Thickness(x, y, 0, 0);
            PreAmpValueTips.Visibility = Visibility.Visible;
            ShowStoryboard("PreAmpTooltipValueStoryboard");
        }

        /// <summary>
        /// Skips the tooltip while properties are being set during construction, before the first
        /// Loaded.
        /// </summary>
        private void PreAmpSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isFirstLaunch)
            {
                ShowPreAmpValueTips((Slider)sender);
            }
        }

        private void BandSliderValueChanged(object sender, 
                                            RoutedPropertyChangedEventArgs<double> e)
        {
            // The tooltip is shown first, then the stored value is updated and the curve is
            // redrawn.
            if (!isFirstLaunch)
            {
                ShowValueTips((Slider)sender);
            }
            UpdateCurrentValue((Slider)sender);
        }

        /// <summary>
        /// Converts the first ink stroke into band values. The stroke is sampled at the ten band X
        /// positions, each hit is mapped from canvas Y back to a clamped value, and that value is
        /// written to CurrentBandValueList and the slider before the band's EffectValueCommand
        /// runs. Only the first stroke is used.
        /// </summary>
        private bool SetEqualizerValues(StrokeCollection AStrokes)
        {
            var retVal = false;
            StylusPointCollection points;

            if (AStrokes.Count > 0)
            {
                points = AStrokes[0].StylusPoints;
            }
            else
            {
                return retVal;
            }

            // A single stylus point spans no segment, so no band could be sampled from it.
            if(points.Count <= 1) return retVal;

            // Step 1: calculate the canvas information
            var canvasWidth = inkcvsBands.ActualWidth;
            var canvasHeight = inkcvsBands.ActualHeight - (inkCanvasOffsetY * 2);
            var bandRange = EQBandMaxValue - EQBandMinValue;
            var bandPoints = new Point[10];

            // These X positions equal points 1 to 10 from CreateBandPoints, so a stroke drawn over
            // the visible curve samples the same positions the curve passes through.
            bandPoints[0].X = canvasWidth * 20 / 598;
            // NaN marks a band the stroke never crosses; such bands keep their current value.
            bandPoints[0].Y = double.NaN;
            bandPoints[9].X = canvasWidth * 578 / 598;
            bandPoints[9].Y = double.NaN;

            for (var index = 1; index < 9; index ++)
            {
                bandPoints[index].X = canvasWidth * (20 + (62*index)) / 598;
                bandPoints[index].Y = double.NaN;
            }
            UpdateArrayAFromArrayB(bandPoints, bandPoints.Length, points, points.Count);

            var dataContext = DataContext as EqControlViewModel;
            for (var index = 0; index < bandPoints.Length; index++)
            {
                if (!Double.IsNaN(bandPoints[index].Y))
                {
                    // Removing the offset and adding the minimum reverses GetPositionCanvasY. With
                    // height 170, offset 15, range −12..12 and Y 57.5, the result is (170 − 42.5)
                    // / 170 × 24 − 12 = 6.
                    var bandValue = GetBandValue(bandPoints[index].Y - inkCanvasOffsetY, bandRange, canvasHeight) + EQBandMinValue;
                    

                    // Strokes drawn in the padded margins or beyond the canvas map outside the
                    // range and are clamped to the nearest bound.
                    if (bandValue < EQBandMinValue)
                        bandValue = EQBandMinValue;

                    if (bandValue > EQBandMaxValue)
                        bandValue = EQBandMaxValue;

                    CurrentBandValueList[index] = bandValue;
                    // Setting the slider keeps the thumb in step with the curve and raises the
                    // slider's own value-change events.
                    BandSliderList[index].Value = bandValue;
                    
                    if (dataContext != null && dataContext.BandViewModels.Count > index)
                    {
                        // Bands beyond the view model's BandViewModels count, or with no data
                        // context at all, are updated on screen only.
                        dataContext.BandViewModels[index].EffectValueCommand?.Execute(null);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns a value relative to the minimum, so callers must add EQBandMinValue; the float
        /// cast keeps only single precision.
        /// </summary>
        private float GetBandValue(double ACanvasY, double ABandRange, double ACanvasHeight)
        {
            return (float)(((ACanvasHeight - ACanvasY) / ACanvasHeight) * ABandRange);
        }

        /// <summary>
        /// Fills arrayA's Y by linear interpolation along consecutive stylus-point pairs. Targets
        /// the stroke never spans keep their existing Y. Because every pair is checked in turn, a
        /// stroke that crosses a band's X more than once leaves the Y from its last crossing.
        /// </summary>
        private void UpdateArrayAFromArrayB(Point[] arrayA, int iNumEq, StylusPointCollection arrayB, int iNumPos)
        {

            for ( int j = 0; j < iNumPos - 1; j++ )
            {
                for ( int i = 0; i < iNumEq; i++ )
                {
                    // Handles a vertical pair sitting exactly on the band's X; neither
                    // interpolation test below would match it, and its X difference would be zero.
                    if ((  arrayA[i].X == arrayB[j].X ) &&
                        (  arrayA[i].X == arrayB[j + 1].X) ) // exact match of freq
                    {
                        arrayA[i].Y = arrayB[j + 1].Y;
                        continue;
                    }
                    if ( ( arrayA[i].X >= arrayB[j].X ) &&
                        ( arrayA[i].X < arrayB[j + 1].X) )
                    {
                        // Covers left-to-right pairs, including the left end. Example: points
                        // (100, 50) and (120, 90) with target 110 give 50 + 10 × 40 / 20 = 70.
                        arrayA[i].Y = ( arrayA[i].X - arrayB[j].X )*
                            ( arrayB[j + 1].Y - arrayB[j].Y ) /
                            ( arrayB[j + 1].X - arrayB[j].X  ) +
                            arrayB[j].Y;
                        continue;
                    }
                    // Covers right-to-left pairs, so strokes drawn in either direction are
                    // sampled.
                    if ( ( arrayA[i].X <= arrayB[j].X ) &&
                        ( arrayA[i].X > arrayB[j + 1].X) )
                    {
                        arrayA[i].Y = ( arrayA[i].X - arrayB[j + 1].X )*
                            ( arrayB[j].Y - arrayB[j + 1].Y ) /
                            ( arrayB[j].X - arrayB[j + 1].X  ) +
                            arrayB[j + 1].Y;
                    }

                }
            }
        }

        #endregion

        private void InkcvsBands_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
             UpdateEqualizerCanvas();
        }
        private bool IsBandValueValid(double AValue)
        {
            return AValue <= EQBandMaxValue && AValue >= EQBandMinValue ? true : false;
        }

        /// <summary>
        /// The offset depends on where sldrBand1 sits relative to the canvas, so it is recomputed
        /// whenever the canvas size changes.
        /// </summary>
        private void inkcvsBands_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Logger.Debug("inkcanvas size changed");

            inkCanvasOffsetY = sldrBand1.TranslatePoint(new Point(0,15), inkcvsBands).Y;

            // Before Loaded the drawing is skipped; the first Loaded draws with the offset
            // computed here.
            if (!isFirstLaunch)
                UpdateEqualizerCanvas();
        }

        /// <summary>
        /// Runs on each Loaded event; isFirstLaunch is cleared first so that value changes during
        /// the calls below already redraw.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirstLaunch)
            {
                isFirstLaunch = false;
            }
            // Reads the range from sldrBand1 before drawing so the first curve uses the sliders'
            // actual bounds.
            InitializeEqualizerBands();
            UpdateEqualizerCanvas();
            // Copies sldrBand1's bounds and step to the other sliders and the pre-amp slider after
            // the first draw.
            SetSliderMaxMiniValue();
            // Draws the non-active curve again after the slider bounds have been set.
            UpdateNonActiveCanvas();
        }

        /// <summary>
        /// A finished thumb drag commits the value through the band's command; a sender that is not
        /// in the list (index −1) is ignored.
        /// </summary>
        private void OnDragCompleted(object sender, RoutedEventArgs e)
        {
            Logger.Debug("DragCompleted");
            var dataContext = DataContext as EqControlViewModel;
            var bandIndex = BandSliderList.IndexOf((Slider)sender);
            if (bandIndex != -1 && dataContext != null && dataContext.BandViewModels.Count > bandIndex)
            {
                dataContext.BandViewModels[bandIndex].EffectValueCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Only arrow-key releases commit, matching the keys that move a slider.
        /// </summary>
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up ||
                e.Key == Key.Down ||
                e.Key == Key.Left ||
                e.Key == Key.Right)
            {
                var dataContext = DataContext as EqControlViewModel;
                var bandIndex = BandSliderList.IndexOf((Slider)sender);
                if (bandIndex != -1 && dataContext != null && dataContext.BandViewModels.Count > bandIndex)
                {
                    dataContext.BandViewModels[bandIndex].EffectValueCommand?.Execute(null);
                }
            }
        }
        
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("PreviewMouseUp");
            var dataContext = DataContext as EqControlViewModel;
            if (dataContext == null)
            {
                return;
            }

            // The sender must be a Slider, because the cast throws for any other element.
            var bandIndex = BandSliderList.IndexOf((Slider)sender);
            if (bandIndex != -1 && dataContext.BandViewModels.Count > bandIndex)
            {
                dataContext.BandViewModels[bandIndex].EffectValueCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Redraws so the curve's opacity follows the enabled state.
        /// </summary>
        private void inkcvs_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateEqualizerCanvas();
        }

        /// <summary>
        /// WPF coerces a slider's Value into its new Minimum–Maximum range, so narrowing the bounds
        /// here can change values and raise value-change events.
        /// </summary>
        private void SetSliderMaxMiniValue()
        {
            sldrBand1.Maximum = EQBandMaxValue;
            sldrBand2.Maximum = EQBandMaxValue;
            sldrBand3.Maximum = EQBandMaxValue;
            sldrBand4.Maximum = EQBandMaxValue;
            sldrBand5.Maximum = EQBandMaxValue;
            sldrBand6.Maximum = EQBandMaxValue;
            sldrBand7.Maximum = EQBandMaxValue;
            sldrBand8.Maximum = EQBandMaxValue;
            sldrBand9.Maximum = EQBandMaxValue;
            sldrBand10.Maximum = EQBandMaxValue;

            sldrBand1.Minimum = EQBandMinValue;
            sldrBand2.Minimum = EQBandMinValue;
            sldrBand3.Minimum = EQBandMinValue;
            sldrBand4.Minimum = EQBandMinValue;
            sldrBand5.Minimum = EQBandMinValue;
            sldrBand6.Minimum = EQBandMinValue;
            sldrBand7.Minimum = EQBandMinValue;
            sldrBand8.Minimum = EQBandMinValue;
            sldrBand9.Minimum = EQBandMinValue;
            sldrBand10.Minimum = EQBandMinValue;

            sldrBand1.TickFrequency = EQBandStepValue;
            sldrBand2.TickFrequency = EQBandStepValue;
            sldrBand3.TickFrequency = EQBandStepValue;
            sldrBand4.TickFrequency = EQBandStepValue;
            sldrBand5.TickFrequency = EQBandStepValue;
            sldrBand6.TickFrequency = EQBandStepValue;
            sldrBand7.TickFrequency = EQBandStepValue;
            sldrBand8.TickFrequency = EQBandStepValue;
            sldrBand9.TickFrequency = EQBandStepValue;
            sldrBand10.TickFrequency = EQBandStepValue;

            preAmpslider.Maximum = EQBandMaxValue;
            preAmpslider.Minimum = EQBandMinValue;
            preAmpslider.TickFrequency = EQBandStepValue;
        }

        private void OnPreviewKeyUpPreAmp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up ||
                e.Key == Key.Down ||
                e.Key == Key.Left ||
                e.Key == Key.Right)
            {
                var dataContext = DataContext as EqControlViewModel;
                // Each step is null-checked, so a missing data context, pre-amp view model or
                // command does nothing.
                dataContext?.PreAmpViewModel?.EffectValueCommand?.Execute(null);
            }
        }

        private void OnPreviewMouseUpPreAmp(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("PreviewMouseUp");
            var dataContext = DataContext as EqControlViewModel;
            if (dataContext == null)
            {
                return;
            }
            dataContext.PreAmpViewModel?.EffectValueCommand?.Execute(null);
        }

        /// <summary>
        /// Draws the non-active curve from the view model on its own canvas, with the same spline,
        /// clamping and segment steps as the active curve. Point positions are taken from
        /// inkcvsBands' size while clamping uses this canvas's height, so both canvases need the
        /// same size for the curves to line up.
        /// </summary>
        private void UpdateNonActiveCanvas()
        {
            // A non-null DataContext must be an EqControlViewModel, since
            // CreateNonActiveBandPoints dereferences the cast result without a check.
            if (DataContext == null)
            {
                return;
            }
            if (EQBandMaxValue != sldrBand1.Maximum || EQBandMinValue != sldrBand1.Minimum)
            {
                InitializeEqualizerBands();
            }

            inkcvsNonActiveBands.Strokes.Clear();
            inkcvsNonActiveBands.Children.Clear();

            // Step 3: calculate the curve connecting points
            var bandPoints = CreateNonActiveBandPoints();
            BezierSpline.GetCurveControlPoints(bandPoints, out var firstControlPoints, out var secondControlPoints);
            double canvasWidth = inkcvsNonActiveBands.ActualWidth;

            // Adjust coordinates so path is within drawing area
            for (var index = 0; index < firstControlPoints.Length; index++)
            {
                if (firstControlPoints[index].Y < 0)
                    firstControlPoints[index].Y = 0;
                else if (firstControlPoints[index].Y > inkcvsNonActiveBands.ActualHeight)
                    firstControlPoints[index].Y = inkcvsNonActiveBands.ActualHeight;
                if (secondControlPoints[index].Y < 0)
                    secondControlPoints[index].Y = 0;
                else if (secondControlPoints[index].Y > inkcvsNonActiveBands.ActualHeight)
                    secondControlPoints[index].Y = inkcvsNonActiveBands.ActualHeight;
            }

            var pathSegmentCollection = new PathSegmentCollection();
            for (var index = 0; index < firstControlPoints.Length; index++)
            {
                pathSegmentCollection.Add(new BezierSegment(firstControlPoints[index],
                                                            secondControlPoints[index],
                                                            bandPoints[index + 1],
                                                            true));
            }

            // Step 4: create eq drawing with points
            var curveFigure = new PathFigure(bandPoints[0], pathSegmentCollection, false);
            var curveGeometry = new PathGeometry(new[] { curveFigure });

            var converter = new BrushConverter();
            // The brushes are swapped relative to the active curve, so the two curves always
            // differ in colour.
            if (IsHeadphoneMode)
            {
                lineBrush = (Brush)converter.ConvertFromString("#dd99dd");
            }
            else
            {
                lineBrush = (Brush)converter.ConvertFromString("#88aaff");
            }

            // Step 5: set eq value line style
            var equalizerLine = new Path
            {
                Stroke = lineBrush,
                StrokeThickness = 2,
                Data = curveGeometry,
                Opacity = 0.3
            };

            // The 0.3 opacity applies whether or not the control is enabled.
            if (!IsEnabled)
            {
                equalizerLine = new Path
                {
                    Stroke = lineBrush,
                    StrokeThickness = 2,
                    Data = curveGeometry,
                    Opacity = 0.3
                };
            }
            // Step 6: add to equalizer.
            inkcvsNonActiveBands.Children.Add(equalizerLine);

        }
        /// <summary>
        /// Same geometry as CreateBandPoints, but band values come from the view model's
        /// NonActiveBands. That collection needs at least BandCount entries, and BandCount must be
        /// at least 10 because index 9 is read.
        /// </summary>
        private Point[] CreateNonActiveBandPoints()
        {
            // Step 1: calculate the canvas information
            var viewModel = DataContext as EqControlViewModel;
            var points = new Point[12];  // 2 for the start and end points
            var nonActiveBandValues = new double[BandCount];
            for(var index = 0; index < BandCount; index++)
            {
                nonActiveBandValues[index] = viewModel.NonActiveBands[index].Value;
            }
            // Uses the active canvas's size and the shared offset so both curves map values to the
            // same positions.
            var canvasWidth = inkcvsBands.ActualWidth;
            var canvasHeight = inkcvsBands.ActualHeight - (inkCanvasOffsetY * 2);
            var bandRange = EQBandMaxValue - EQBandMinValue;

            // Step 2: calculate the points of EQ control
            points[0].X = 0;  // EQ display's start X
            points[0].Y = GetPositionCanvasY(nonActiveBandValues[0] - EQBandMinValue, bandRange, canvasHeight) + inkCanvasOffsetY;
            points[1].X = canvasWidth * (30 - 10) / 598; 
            points[1].Y = points[0].Y;
            points[10].X = canvasWidth * (588 - 10) / 598; 
            points[10].Y = GetPositionCanvasY(nonActiveBandValues[9] - EQBandMinValue, bandRange, canvasHeight) + inkCanvasOffsetY;
            points[11].X = canvasWidth;  // EQ drawing's end of X
            points[11].Y = points[10].Y;
            for (int index = 1; index < 9; index++)
            {
                points[index + 1].X = canvasWidth * (20 + (62 * index)) / 598;
                points[index + 1].Y = GetPositionCanvasY(nonActiveBandValues[index] - EQBandMinValue, bandRange, canvasHeight) + inkCanvasOffsetY;
            }

            return points;
        }

    }
}
