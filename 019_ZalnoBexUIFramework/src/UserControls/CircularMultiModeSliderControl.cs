/*
 * Implements a WPF slider drawn as a circular arc with a gap at the bottom, whose marker snaps to
 * evenly spaced step angles. Minimum, Maximum, Step and SymmetryOpenAngle feed
 * UpdateProgressBarParas, which derives the arc span, the angle offset and two parallel lists of
 * step angles and step values; each size change builds a list of marker points along the arc.
 * Drags, clicks, the wheel and arrow keys change either CurrentAngle or Value, and each drives the
 * other: the CurrentAngle setter moves the marker and derives Value from currentAngleIndex, while
 * a Value change outside a drag snaps CurrentAngle to its step. When a drag ends, the marker
 * animates to its step on a 10 ms DispatcherTimer, and completed changes execute Command.
 * ModeOrLevel fills public Visibility fields that record which of the min, mid, max, side and
 * value labels are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZalnoBex.UI.Framework.UserControls
{
    public class CircularMultiModeSliderControl : Slider
    {
        static CircularMultiModeSliderControl()
        {
            // Points DefaultStyleKey at this type, so WPF looks up a style keyed by this class
            // instead of Slider's; PART_Marker is looked up in that style's template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularMultiModeSliderControl),
                                                                      new FrameworkPropertyMetadata(typeof(CircularMultiModeSliderControl)));
        }

        // text block value visibility
        public Visibility tblkValueVisibility = Visibility.Hidden;
        /// <summary>
        /// These flags and the value flag above start Hidden and are rewritten only by
        /// ModeOrLevel's setter and, for the value label, by bAlwaysShowValueText.
        /// </summary>
        public Visibility tblkMinValueVisibility = Visibility.Hidden;
        public Visibility tblkMidValueVisibility = Visibility.Hidden;
        public Visibility tblkMaxValueVisibility = Visibility.Hidden;
        public Visibility tblkLeftSideValueVisibility = Visibility.Hidden;
        public Visibility tblkRightSideValueVisibility = Visibility.Hidden;

        // property : text block always show value
        private bool _bAlwaysShowValueText = false;
        /// <summary>
        /// Setting true makes tblkValueVisibility Visible at once; setting false leaves it
        /// unchanged until ModeOrLevel is next assigned, which recomputes it from this flag.
        /// </summary>
        public bool bAlwaysShowValueText
        {
            get { return _bAlwaysShowValueText; }
            set
            {
                _bAlwaysShowValueText = value;
                if (_bAlwaysShowValueText)
                {
                    tblkValueVisibility = Visibility.Visible;
                }
            }
        }

        // property : fan dial mode or level
        private static readonly DependencyProperty ModeOrLevelProperty =
               DependencyProperty.Register("ModeOrLevel", typeof(int), typeof(CircularMultiModeSliderControl),
              new UIPropertyMetadata(0));
        /// <summary>
        /// 0 shows the min, mid and max labels. 1 picks labels by position count, Maximum - Minimum
        /// + 1: with 4 (e.g. Minimum 1, Maximum 4) it shows min, max and both side labels and hides
        /// mid; with 3 it matches mode 0. Any other value or count leaves the flags as they were.
        /// The count is read only here, so assign this after Minimum and Maximum.
        /// </summary>
        public int ModeOrLevel
        {
            get { return (int)GetValue(ModeOrLevelProperty); }
            set
            {
                SetValue(ModeOrLevelProperty, value);

                if (value == 0) // Mode
                {
                    tblkMinValueVisibility      = Visibility.Visible;
                    tblkMidValueVisibility      = Visibility.Visible;
                    tblkMaxValueVisibility      = Visibility.Visible;
                    tblkValueVisibility         = (bAlwaysShowValueText ? Visibility.Visible : Visibility.Hidden);
                    tblkLeftSideValueVisibility = Visibility.Hidden;
                    tblkRightSideValueVisibility= Visibility.Hidden;
                }
                else if (value == 1) // Level
                {
                    if (Maximum - Minimum + 1 == 4)
                    {
                        tblkMinValueVisibility      = Visibility.Visible;
                        tblkMidValueVisibility      = Visibility.Hidden;
                        tblkMaxValueVisibility      = Visibility.Visible;
                        tblkValueVisibility         = (bAlwaysShowValueText ? Visibility.Visible : Visibility.Hidden);
                        tblkLeftSideValueVisibility = Visibility.Visible;
                        tblkRightSideValueVisibility= Visibility.Visible;
                    }
                    else if (Maximum - Minimum + 1 == 3)
                    {
                        tblkMinValueVisibility      = Visibility.Visible;
                        tblkMidValueVisibility      = Visibility.Visible;
                        tblkMaxValueVisibility      = Visibility.Visible;
                        tblkValueVisibility         = (bAlwaysShowValueText ? Visibility.Visible : Visibility.Hidden);
                        tblkLeftSideValueVisibility = Visibility.Hidden;
                        tblkRightSideValueVisibility= Visibility.Hidden;
                    }
                }
            }
        }

        // text block's text
        private string _MinValueText = "";
        /// <summary>
        /// Label strings in plain backing fields; assigning them touches neither the visibility
        /// flags nor the step layout.
        /// </summary>
        public string MinValueText
        {
            get { return _MinValueText; }
            set { _MinValueText = value; }
        }
        private string _MidValueText = "";
        public string MidValueText
        {
            get { return _MidValueText; }
            set { _MidValueText = value; }
        }
        private string _MaxValueText = "";
        public string MaxValueText
        {
            get { return _MaxValueText; }
            set { _MaxValueText = value; }
        }
        private string _LeftSideValueText = "";
        public string LeftSideValueText
        {
            get { return _LeftSideValueText; }
            set { _LeftSideValueText = value; }
        }
        private string _RightSideValueText = "";
        public string RightSideValueText
        {
            get { return _RightSideValueText; }
            set { _RightSideValueText = value; }
        }

        #region Dependency property

        // Step property
        public static readonly DependencyProperty StepProperty =
              DependencyProperty.Register("Step", typeof(int), typeof(CircularMultiModeSliderControl),
              new UIPropertyMetadata(1, RangePropertyChanged));
        /// <summary>
        /// The setter rebuilds the step lists, and the change callback runs UpdateProgressBarParas,
        /// which forces Step to at least 1; a Step of 0 therefore re-enters the callback once
        /// before settling on 1.
        /// </summary>
        public int Step
        {
            get { return (int)GetValue(StepProperty); }
            set
            {
                SetValue(StepProperty, value);
                CalculateProgressAndValueAngles();
            }
        }

        // current angle property
        public static readonly DependencyProperty CurrentAngleProperty =
              DependencyProperty.Register("CurrentAngle", typeof(int), typeof(CircularMultiModeSliderControl),
              new UIPropertyMetadata(0));
        /// <summary>
        /// CurrentAngle + angleOffset indexes allowedWheelMarkerPositions. With the default open
        /// angle of 30 the range is -60 to 240, where 0 is the leftmost point and 90 the top. Every
        /// assignment in this class goes through this setter, so the marker and Value follow.
        /// </summary>
        public int CurrentAngle
        {
            get { return (int)GetValue(CurrentAngleProperty); }
            set
            {
                SetValue(CurrentAngleProperty, value);
                UpdateCurrentAngleValue(value);
            }
        }

        // Symmetry open angle
        public static readonly DependencyProperty SymmetryOpenAngleProperty =
              DependencyProperty.Register("SymmetryOpenAngle", typeof(int), typeof(CircularMultiModeSliderControl),
              new UIPropertyMetadata(30, OnSymmetryOpenAngleChanged));
        /// <summary>
        /// Half the width of the bottom gap: the default 30 leaves a 60-degree gap, a 300-degree
        /// arc (fullBarAngle) and angleOffset 60.
        /// </summary>
        public int SymmetryOpenAngle
        {
            get 
            { 
                return (int)GetValue(SymmetryOpenAngleProperty); 
            }
            set 
            { 
                SetValue(SymmetryOpenAngleProperty, value); 
            }
        }

        // Marker show/hide
        public static readonly DependencyProperty IsMarkerVisibleProperty =
               DependencyProperty.Register("IsMarkerVisible", typeof(bool), typeof(CircularMultiModeSliderControl),
               new UIPropertyMetadata(true));
        /// <summary>
        /// Read only in OnApplyTemplate, where it shows or collapses PART_Marker.
        /// </summary>
        public bool IsMarkerVisible
        {
            get 
            { 
                return (bool)GetValue(IsMarkerVisibleProperty); 
            }
            set 
            { 
                SetValue(IsMarkerVisibleProperty, value); 
            }
        }

        // command
        public static readonly DependencyProperty CommandProperty =
                DependencyProperty.Register("Command", typeof(ICommand), typeof(CircularMultiModeSliderControl),
                new UIPropertyMetadata(null, RangePropertyChanged));
        /// <summary>
        /// Executed with a null parameter by HandleValueChangeCompleted; because it shares
        /// RangePropertyChanged, assigning it also rebuilds the step angles and re-snaps the
        /// marker.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        #endregion

        /// <summary>
        /// Drives the snap animation after a drag: each tick moves CurrentAngle by timerAngleInc
        /// until it reaches timerFinalAngle.
        /// </summary>
        private DispatcherTimer SliderTimer;

 
        public CircularMultiModeSliderControl()
        {
            SliderTimer = new DispatcherTimer();
            SliderTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            SliderTimer.Tick += OnSliderTimerTick;

            CalculateProgressAndValueAngles();
            CalculateFullArcAngle();
            // angleOffset is the arc-point index of the leftmost point, so CurrentAngle 0 lands on
            // index angleOffset.
            angleOffset = 90 - SymmetryOpenAngle;
        }

        /// <summary>
        /// Marker points along the arc, built on each size change; null until the first
        /// SizeChanged, which UpdateCurrentAngleValue and UpdateProgressBarParas treat as not yet
        /// sized.
        /// </summary>
        private List<Point> allowedWheelMarkerPositions;
        /// <summary>
        /// True from a left-button press until release, mouse leave or a gap jump in
        /// MoveWheelMarkerPosition; while true, Value changes do not snap the marker.
        /// </summary>
        protected bool isDraggingMarker = false;
        private Border marker;
        private int fullBarAngle;
        private int angleOffset;
        /// <summary>
        /// Parallel lists: valuePieAngles[i] is the CurrentAngle at which the marker sits for
        /// valueList[i].
        /// </summary>
        List<int> valuePieAngles;
        List<int> valueList;
        /// <summary>
        /// Signed; its sign tells OnSliderTimerTick on which side to clamp against timerFinalAngle.
        /// </summary>
        private int timerAngleInc;
        private int timerFinalAngle;
        /// <summary>
        /// Index of the step the marker last snapped to; UpdateCurrentAngleValue derives Value from
        /// it, and -1 means not yet known.
        /// </summary>
        private int currentAngleIndex = -1;

        /// <summary>
        /// Input handlers are attached here, so the control reacts to input only after its template
        /// is applied. PreviewKeyDown lets arrow keys reach OnKeyDown before template elements can
        /// handle them.
        /// </summary>
        public override void OnApplyTemplate()
        {
          base.OnApplyTemplate();

          // marker is null if the template has no Border named PART_Marker; SetMarkerPosition then
          // does nothing.
          marker = GetTemplateChild("PART_Marker") as Border;
          if (marker != null)
          {
            marker.Visibility = (IsMarkerVisible ? Visibility.Visible : Visibility.Collapsed);
          }

          MouseWheel += OnMouseWheel;
          PreviewKeyDown += OnKeyDown;
          SizeChanged += OnSizeChanged;
          MouseMove += OnMouseMove;
          MouseLeave += OnMouseLeave;
          PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
          MouseLeftButtonUp += OnMouseLeftButtonUp;

          // Needed for the Focus() call in OnMouseLeftButtonDown to succeed, so the arrow keys
          // arrive.
          Focusable = true;
        }

        private static void RangePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CircularMultiModeSliderControl s = obj as CircularMultiModeSliderControl;
            s.UpdateProgressBarParas();
        }

        /// <summary>
        /// Same rebuild as RangePropertyChanged; both the arc span and the offset depend on the
        /// open angle.
        /// </summary>
        private static void OnSymmetryOpenAngleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CircularMultiModeSliderControl s = obj as CircularMultiModeSliderControl;
            s.UpdateProgressBarParas();
        }

        /// <summary>
        /// valueList spans Minimum to Maximum, so a change to either bound rebuilds the steps.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            UpdateProgressBarParas();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            UpdateProgressBarParas();
        }

        protected void UpdateProgressBarParas()
        {
            Step = Math.Max(1, Step);
            // The arc span and angleOffset must be set first, because
            // CalculateProgressAndValueAngles reads both.
            CalculateFullArcAngle();
            angleOffset = 90 - SymmetryOpenAngle;
            CalculateProgressAndValueAngles();
            // Rebuilds the point list only after SizeChanged has created it, using ActualWidth and
            // ActualHeight with the same 1.08 radius factor as OnSizeChanged.
            if (allowedWheelMarkerPositions != null)
            {
                Point center = new Point(ActualWidth / 2, ActualHeight / 2);
                allowedWheelMarkerPositions = CreateCirclePath(center, Math.Min(center.X, center.Y) * 1.08);
            }
            // Passing the current Value as both old and new reruns the clamp and, outside a drag,
            // the immediate snap to the rebuilt step angles.
            OnValueChanged(Value, Value);
            if (allowedWheelMarkerPositions != null)
            {
                // Re-derives currentAngleIndex and reassigns CurrentAngle so the marker moves onto
                // the rebuilt point list.
                SetWheelMarkerPosition(CurrentAngle);
            }
        }

        private void CalculateFullArcAngle()
        {
            fullBarAngle = 360 - 2 * SymmetryOpenAngle;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Point center;

            // A null argument falls back to Width and Height.
            if (e == null)
            {
                center = new Point(Width / 2, Height / 2);
            }
            else
            {
                center = new Point(e.NewSize.Width / 2, e.NewSize.Height / 2);
            }
            
            // The radius is 1.08 times the smaller half-size, so the path lies slightly outside
            // the bounds; e.g. 200 x 150 gives centre (100, 75) and radius 81.
            double radius = (center.X < center.Y ? center.X : center.Y) * 1.08;

            allowedWheelMarkerPositions = CreateCirclePath(center, radius);
            SetWheelMarkerPosition(CurrentAngle);
        }

        private List<Point> CreateCirclePath(Point center, double radius)
        {
            // Points run clockwise on screen from the gap's lower-left edge, over the top, to its
            // lower-right edge. With open angle 30 the first loop adds math angles 240 down to 0
            // (241 points) and the second 360 down to 301 (60 points), for 301 in all.
            List<Point> pointsList = new List<Point>();

            // open part of circle, 0 degree has value 270
            for (double angle = 270 - SymmetryOpenAngle; angle >= 0; angle--)
            {
                double angleRad = angle * (Math.PI / 180);
                double x = center.X + Math.Cos(angleRad) * radius;
                // Y is subtracted because screen Y grows downward, so positive math angles point
                // up.
                double y = center.Y - Math.Sin(angleRad) * radius;
                pointsList.Add(new Point(x, y));
            }

            // open part of circle, 0 degree has value 90
            for (double angle = 360; angle > 270 + SymmetryOpenAngle; angle--)
            {
                double angleRad = angle * (Math.PI / 180);
                double x = center.X + Math.Cos(angleRad) * radius;
                double y = center.Y - Math.Sin(angleRad) * radius;
                pointsList.Add(new Point(x, y));
            }

            return pointsList;
        }

        private void CalculateProgressAndValueAngles()
        {
            valuePieAngles = CreateValuePieAnglesAndValues(ref valueList);
        }

        /// <summary>
        /// Pins the first and last entries to Minimum and Maximum at the arc ends and spaces the
        /// interior steps fullBarAngle / anglesCount apart. With arc 300 and offset 60, Minimum 0,
        /// Maximum 4, Step 1 gives angles -60, 15, 90, 165, 240 for values 0 to 4. With Maximum 10
        /// and Step 4, anglesCount is 2.5, giving values 0, 4, 8, 10 at -60, 60, 180, 240, so the
        /// last step is shorter.
        /// </summary>
        private List<int> CreateValuePieAnglesAndValues(ref List<int> valueList)
        {
            valueList = new List<int>();
            List<int> pieAngles = new List<int>();
            int range = Math.Max(1, Step);
            double anglesCount = (Maximum - Minimum) / range;

            pieAngles.Add(0 - angleOffset);
            valueList.Add((int)Minimum);
            // Runs while i < anglesCount, so a fractional count keeps its last whole step; Maximum
            // equal to Minimum yields only the two end entries.
            for (int i = 1; i < anglesCount; ++i)
            {
                // The cast truncates: with arc 300 and 7 steps, i = 1 gives 42.86, which becomes
                // 42, so the angle is -18.
                int pieAngle = (int)(i * fullBarAngle / anglesCount) - angleOffset;
                valueList.Add((int)(i * range + Minimum));
                pieAngles.Add(pieAngle);
            }
            pieAngles.Add(fullBarAngle - angleOffset);
            valueList.Add((int)Maximum);

            return pieAngles;
        }

        /// <summary>
        /// Works only during a drag: a linear search finds the arc point nearest the mouse, and
        /// strict &lt; keeps the first of equally near points.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!isDraggingMarker)
            {
                return;
            }

            Point position = e.GetPosition(this);
            double[] distances = new double[allowedWheelMarkerPositions.Count];
            int distanceIndex = 0;

            for (int i = 0; i < allowedWheelMarkerPositions.Count; ++i)
            {
                distances[i] = GetDistance(position, allowedWheelMarkerPositions[i]);
            }

            for (int i = 0; i < distances.Length; ++i)
            {
                if (distances[i] < distances[distanceIndex])
                {
                    distanceIndex = i;
                }
            }

            Point closestPoint = allowedWheelMarkerPositions[distanceIndex];
            MoveWheelMarkerPosition(closestPoint, distanceIndex);
        }

        private double GetDistance(Point a, Point b)
        {
            double xDiff = a.X - b.X;
            double yDiff = a.Y - b.Y;
            return Math.Sqrt(Math.Pow(xDiff, 2) + Math.Pow(yDiff, 2));
        }

        private void SetMarkerPosition(Point closest)
        {
            if (marker != null)
            {
                // Offsets the top-left margin by half the marker's Width and Height so its centre
                // sits on the point.
                marker.Margin = new Thickness(closest.X - marker.Width / 2, closest.Y - marker.Height / 2, 0, 0);
            }
        }

        /// <summary>
        /// Records the step index before assigning CurrentAngle, because the CurrentAngle setter
        /// derives Value from currentAngleIndex.
        /// </summary>
        private void SetWheelMarkerPosition(int AMarkerPos)
        {
            currentAngleIndex = FindClosestAngleIndex(AMarkerPos);
            CurrentAngle = AMarkerPos;
        }

        /// <summary>
        /// Moves the marker to the angle of the step nearest Value, either animated or at once, and
        /// returns true only if the angle had to change.
        /// </summary>
        protected bool MoveCurrentAngleValue(bool AAnimated)
        {
            bool Result = false;
            int valueIndex = FindClosestValueIndex((int)Value);
            if ((valueIndex >= 0) && (valueIndex < valuePieAngles.Count))
            {
                int angle = valuePieAngles[valueIndex];
                if (CurrentAngle != angle)
                {
                    Result = true;
                    if (AAnimated)
                    {
                        SliderTimer.Stop();

                        this.timerFinalAngle = angle;

                        // Gaps under 10 degrees move 1 degree per tick. Larger gaps use a tenth of
                        // the gap with integer division, so the increment is never 0: 15 to 165
                        // moves 15 per tick, and a 25-degree gap moves 2 per tick.
                        if (Math.Abs(angle - CurrentAngle) < 10)
                        {
                            this.timerAngleInc = (angle - CurrentAngle > 0 ? 1 : -1);
                        }
                        else
                        {
                            this.timerAngleInc = (angle - CurrentAngle) / 10;
                        }

                        SliderTimer.Start();
                    }
                    else
                    {
                        // Sets the index before CurrentAngle for the same reason as
                        // SetWheelMarkerPosition, then reports completion.
                        currentAngleIndex = valueIndex;
                        CurrentAngle = angle;
                        HandleValueChangeCompleted();
                    }
                }
            }

            return Result;
          }

        /// <summary>
        /// Clamps the value into the list's range and returns its exact index, or else the nearest
        /// step, preferring the lower one on a tie, and writes that step back into Value. With
        /// values 0, 4, 8, 10: 5 gives 4, 6 gives 4 (a tie), and 7 gives 8.
        /// </summary>
        private int FindClosestValueIndex(int value)
        {
            if (this.valueList == null || !this.valueList.Any())
            {
                return -1;
            }

            // ensure it's in the correct range
            value = Math.Max(value, this.valueList.First());
            value = Math.Min(value, this.valueList.Last());

            int currentValueIndex = this.valueList.IndexOf(value);
            if (currentValueIndex != -1)
            {
                // exact angle found
                return currentValueIndex;
            }

            int upperAngle = this.valueList.Any(c => c >= value) ? this.valueList.Where(c => c >= value).Min() : -1;
            int lowerAngle = this.valueList.Any(c => c <= value) ? this.valueList.Where(c => c <= value).Max() : int.MaxValue;
            int closestAngle = upperAngle - value >= value - lowerAngle ? lowerAngle : upperAngle;
            currentValueIndex = this.valueList.IndexOf(closestAngle);
            // Assigning Value re-enters OnValueChanged, which snaps again outside a drag.
            this.Value = closestAngle;

            return currentValueIndex;
        }

        private void OnSliderTimerTick(object sender, EventArgs e)
        {
            int newAngle = CurrentAngle + timerAngleInc;
            bool finalStepDone = false;

            // A tick that would pass the target lands on it and stops the timer, but a tick
            // landing exactly on it does not; so 15 to 165 by 15 reaches 165 on tick 10 and stops
            // on tick 11, reporting completion once.
            if (timerAngleInc > 0)
            {
              if (newAngle > timerFinalAngle)
              {
                newAngle = timerFinalAngle;
                SliderTimer.Stop();
                finalStepDone = true;
              }
            }
            else
            {
              if (newAngle < timerFinalAngle)
              {
                newAngle = timerFinalAngle;
                SliderTimer.Stop();
                finalStepDone = true;
              }
            }

            CurrentAngle = newAngle;

            if (finalStepDone)
            { // timer completed
                HandleValueChangeCompleted();
            }
        }

        /// <summary>
        /// Places the marker on the arc point for the angle and derives Value from the step index,
        /// not from the angle.
        /// </summary>
        private void UpdateCurrentAngleValue(int AAngle)
        {
          if (allowedWheelMarkerPositions == null)
          {
            return;
          }

          // Angles whose index falls outside the point list leave both the marker and Value
          // unchanged.
          int index = AAngle + angleOffset;
          if ((index < 0) || (index >= allowedWheelMarkerPositions.Count))
          {
            return;
          }

          Point pointMarkerPos = allowedWheelMarkerPositions[index];
          SetMarkerPosition(pointMarkerPos);

          double value = 0;
          if (currentAngleIndex == -1)
          {
            currentAngleIndex = FindClosestAngleIndex(AAngle);
          }

          // Value = index × Step + Minimum; with values 0, 4, 8, 10 and Step 4, index 3 gives 12,
          // which is clamped to Maximum 10.
          value = currentAngleIndex * Step;
          Value = value + Minimum;
        }

        /// <summary>
        /// Uses the same nearest-with-lower-on-tie search as FindClosestValueIndex, over the step
        /// angles: with -60, 15, 90, 165, 240, 52 gives 15 (37 against 38) and 53 gives 90.
        /// </summary>
        private int FindClosestAngleIndex(int angle)
        {
          if (valuePieAngles == null)
          {
            return -1;
          }

          int index = valuePieAngles.IndexOf(angle);
          if (index != -1)
          {
            // exact angle found
            return index;
          }

          int upperAngle = valuePieAngles.Any(c => c >= angle) ? valuePieAngles.Where(c => c >= angle).Min() : -1;
          int lowerAngle = valuePieAngles.Any(c => c <= angle) ? valuePieAngles.Where(c => c <= angle).Max() : int.MaxValue;
          int closestAngle = upperAngle - angle >= angle - lowerAngle ? lowerAngle : upperAngle;
          index = valuePieAngles.IndexOf(closestAngle);
          return index;
        }

        /// <summary>
        /// Stops a drag from jumping across the gap. With open angle 30, the point-index thresholds
        /// are 60 and 240, and their halves 30 and 270. From below 60, a nearest point above 240
        /// pins the marker to index 0; from above 240, a nearest point below 60 pins it to
        /// fullBarAngle.
        /// </summary>
        private void MoveWheelMarkerPosition(Point closest, int closestPointIndex)
        {
            int angleIndex = closestPointIndex;

            int upperGapSize = (90 - SymmetryOpenAngle);
            int loweGapSize = (270 - SymmetryOpenAngle);
            int upperGapHalf = upperGapSize / 2;
            int loweGapHalf = upperGapHalf + loweGapSize;
       
           
            // If the dragging is still ongoing - keep the dragging active till its in the proper area
            if ((CurrentAngle + angleOffset < upperGapSize) && (angleIndex > loweGapSize))
            {   // Need to adjust this so the angle doesn't flip across the 0 degree angle, prevents jerky transitioning
                // A jump landing at 241 to 269 ends the drag; a jump landing at 270 or more keeps
                // it going, pinned at the start.
                if (angleIndex < loweGapHalf)
                {  // Still dragging, prevent the 0 angle hand flipping
                   ActivateDraggingMarker(false);
                }
                angleIndex = 0;
            }
            else if ((CurrentAngle + angleOffset > loweGapSize) && (angleIndex < upperGapSize))
            {   // Need to adjust this so the angle doesn't flip across the 0 degree angle, prevents jerky transitioning
                // A jump landing at 31 to 59 ends the drag; a jump landing at 30 or less keeps it
                // going, pinned at the end.
                if (angleIndex > upperGapHalf)
                { // Still dragging, prevent the 0 angle hand flipping
                  ActivateDraggingMarker(false);
                }
                angleIndex = fullBarAngle; // lower gap fully reached
            }

            // Turns the point index back into an angle; e.g. index 300 becomes CurrentAngle 240.
            SetWheelMarkerPosition(angleIndex - angleOffset);
        
            // A gap jump that ended the drag reports the change at once.
            if (!isDraggingMarker)
            {
                HandleValueChangeCompleted();
            }
        }

        private void HandleDraggingMarkerFinish()
        {
            // make hand move if current orientation is not on a step
            bool wasDraggingMarker = isDraggingMarker;
            ActivateDraggingMarker(false);
            MoveCurrentAngleValue(true);

            // MoveCurrentAngleValue returns false when the marker already sits on its step, so no
            // timer tick will report completion; a drag that ended there reports it here.
            if (!MoveCurrentAngleValue(true) && wasDraggingMarker)
            { // no value change: still report the completed change
                HandleValueChangeCompleted();
            }
        }

        private void ActivateDraggingMarker(bool AEnable)
        {
            isDraggingMarker = AEnable;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            HandleDraggingMarkerFinish();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HandleDraggingMarkerFinish();

            ReleaseMouseCapture();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            // Capture routes later mouse events to this control until OnMouseLeftButtonUp releases
            // it.
            CaptureMouse();

            ActivateDraggingMarker(true);

            Point position = e.GetPosition(this);
            Point center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            double dragAngle = 0;

            // Each quadrant converts the click with one Atan2 into degrees of arc clockwise from
            // the gap's lower-left edge; with open angle 30, left gives 60, top 150, right 240,
            // and the gap edges 0 and 300.
            if (position.X < center.X)
            {
                if (position.Y < center.Y)
                {   // 180 to 270 degrees
                    double xDiff = center.X - position.X;
                    double yDiff = center.Y - position.Y;
                    dragAngle = Math.Atan2(yDiff, xDiff) * (180 / Math.PI) + (90 - SymmetryOpenAngle);
                }
                else
                {   // 90 to 180 degrees
                    double xDiff = center.X - position.X;
                    double yDiff = position.Y - center.Y;
                    dragAngle = (90 - SymmetryOpenAngle) - Math.Atan2(yDiff, xDiff) * (180 / Math.PI);
                }
            }
            else
            {
                if (position.Y < center.Y)
                {   // 270 to 360 degrees
                    double xDiff = position.X - center.X;
                    double yDiff = center.Y - position.Y;
                    dragAngle = (270 - SymmetryOpenAngle) - Math.Atan2(yDiff, xDiff) * (180 / Math.PI);
                }
                else
                {   // 0 to 90 dregress
                    double xDiff = position.X - center.X;
                    double yDiff = position.Y - center.Y;
                    dragAngle = Math.Atan2(yDiff, xDiff) * (180 / Math.PI) + (270 - SymmetryOpenAngle);
                }
            }

            // Clicks inside the gap are ignored here, but the drag started above stays on, so a
            // later move still drags the marker.
            if ((dragAngle > (360 - angleOffset)) || (dragAngle < 0))
            {
                e.Handled = true;
                return;
            }

            // The step lookup truncates dragAngle while CurrentAngle rounds it: 100.6 looks up the
            // step for 40 and sets CurrentAngle to 41.
            currentAngleIndex = FindClosestAngleIndex((int)dragAngle - angleOffset);
            CurrentAngle = Convert.ToInt32(dragAngle - angleOffset);

            e.Handled = true;
        }

        /// <summary>
        /// Each wheel notch moves Value one Step; OnValueChanged clamps it and, outside a drag,
        /// snaps the marker and may execute Command.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                Value += Step;
            }
            else
            {
                Value -= Step;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Tab is left unhandled so focus navigation continues; any other unlisted key is marked
        /// handled and stops here.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Down)
            {
                Value -= Step;
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Up)
            {
                Value += Step;
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // don't handle
            }
            else
            {
                // not a valid key -- halt further processing along the route
                e.Handled = true;
            }
        }

        #region Control events

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // The base raises ValueChanged before the clamp below runs.
            base.OnValueChanged(oldValue, newValue);

            // ensure it's in the correct range
            if (newValue < Minimum)
            {
                // Assigning Value re-enters this override with the clamped value.
                Value = Minimum;
            }
            else if (newValue > Maximum)
            {
                Value = Maximum;
            }

            // During a drag the marker follows the mouse and snaps only when the drag finishes.
            if (!isDraggingMarker)
            {
                MoveCurrentAngleValue(false);
            }
        }

        protected virtual void HandleValueChangeCompleted()
        {
          if (Command != null)
          {
            Command.Execute(null);
          }
        }

        #endregion
    }
}
