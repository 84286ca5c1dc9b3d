/*
 * Extends the circular slider with two end zones of EndModeLength beyond the normal range, giving
 * three modes. Maximum and Minimum are widened past the mid range, whose bounds are kept in
 * midModeMaximum and midModeMinimum. OnValueChanged snaps each new value either into the mid range
 * (mode 0), to the bottom end (mode 2) or to the top end (mode 1), and publishes the clamped
 * mid-range value in ControlValue. Changing EndModeLength re-widens both bounds around the stored
 * mid range.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.UserControls
{
    public class CircularThreeModeSliderControl : CircularSliderControl
    {
        public double EndModeLength
        {
            get { return (double)GetValue(EndModeLengthProperty); }
            set { SetValue(EndModeLengthProperty, value); }
        }

        public int ControlMode
        {
            get { return (int)GetValue(ControlModeProperty); }
            set { SetValue(ControlModeProperty, value); }
        }

        public double ControlValue
        {
            get { return (double)GetValue(ControlValueProperty); }
            set { SetValue(ControlValueProperty, value); }
        }

        public double MidModeMaximum
        {
            get { return midModeMaximum; }
        }

        public double MidModeMinimum
        {
            get { return midModeMinimum; }
        }
        public static readonly DependencyProperty ControlValueProperty;
        public static readonly DependencyProperty EndModeLengthProperty;
        public static readonly DependencyProperty ControlModeProperty;

        /// <summary>
        /// The unwidened range the user configured; Maximum and Minimum hold these plus and minus
        /// EndModeLength.
        /// </summary>
        private double midModeMaximum;
        private double midModeMinimum;
        /// <summary>
        /// Record whether widening has run; OnValueChanged widens on first use if no bound change
        /// happened yet.
        /// </summary>
        private bool IsMaxInitialized = false;
        private bool IsMinInitialized = false;

        static CircularThreeModeSliderControl()
        {
            // ControlValue and ControlMode bind two-way by default so the snapped value and mode
            // flow back to bound sources.
            ControlValueProperty = DependencyProperty.Register("ControlValue", typeof(double), typeof(CircularThreeModeSliderControl),new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
            EndModeLengthProperty = DependencyProperty.Register("EndModeLength", typeof(double), typeof(CircularThreeModeSliderControl), new FrameworkPropertyMetadata(12.0, OnEndNodeLengthChanged));
            ControlModeProperty = DependencyProperty.Register("ControlMode", typeof(int), typeof(CircularThreeModeSliderControl),new FrameworkPropertyMetadata { BindsTwoWayByDefault = true});
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularThreeModeSliderControl),
                new FrameworkPropertyMetadata(typeof(CircularThreeModeSliderControl)));
        }

        /// <summary>
        /// Seeds the mid range from the current default bounds before any widening.
        /// </summary>
        public CircularThreeModeSliderControl()
        {
            midModeMaximum = this.Maximum;
            midModeMinimum = this.Minimum;
        }

        /// <summary>
        /// Passes the stored mid bounds as the new bounds, so the mid range is kept and only the
        /// end zones resize to the new length.
        /// </summary>
        private static void OnEndNodeLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = obj as CircularThreeModeSliderControl;
            slider.OnMaximumChanged(slider.Maximum, slider.MidModeMaximum);
            slider.OnMinimumChanged(slider.Minimum, slider.MidModeMinimum);
        }
        /// <summary>
        /// The incoming value is treated as the mid-range maximum, and Maximum is set to it plus
        /// EndModeLength, e.g. 100 with length 12 gives Maximum 112.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            IsMaxInitialized = true;
            // When Maximum already holds the widened value, the method leaves it alone instead of
            // adding EndModeLength again.
            if (this.Maximum == midModeMaximum + EndModeLength) return;
            
            midModeMaximum = newMaximum;
            this.Maximum = midModeMaximum + EndModeLength;
            UpdateProgressBarParas();
        }

        /// <summary>
        /// Mirrors OnMaximumChanged downward, e.g. a minimum of 0 with length 12 gives Minimum -12.
        /// </summary>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            IsMinInitialized = true;
            if (this.Minimum == midModeMinimum - EndModeLength) return;
            
            midModeMinimum = newMinimum;
            this.Minimum = midModeMinimum - EndModeLength;
            UpdateProgressBarParas();
        }
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // The base method is skipped, so the slider's ValueChanged event is raised here.
            RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangedEvent));

            // Widens the range now if no bound change has done it yet, so the end zones exist
            // before the value is classified.
            if(false == IsMaxInitialized)
            {
                OnMaximumChanged(this.Maximum, midModeMaximum);
            }
            if(false == IsMinInitialized)
            {
                OnMinimumChanged(this.Minimum, midModeMinimum);
            }
           
            // Half the end zone is the snap threshold. With mid range 0..100 and length 12: -7
            // snaps to -12 (mode 2), -3 snaps to 0 (mode 0), 107 snaps to 112 (mode 1), 103 snaps
            // to 100 (mode 0).
            double endModeLength = EndModeLength / 2;
            if (newValue < midModeMinimum)
            {
                // ControlValue never leaves the mid range; in either end zone it holds the nearest
                // mid bound.
                ControlValue = midModeMinimum;
                if (newValue < midModeMinimum - endModeLength)
                {
                    this.Value = this.Minimum;
                    if (ControlMode != 2)
                    {
                        ControlMode = 2;
                    }
                }
                else
                {
                    this.Value = midModeMinimum;
                    if (ControlMode != 0)
                    {
                        ControlMode = 0;
                    }
                }
            }
            else if (newValue > midModeMaximum)
            {
                ControlValue = midModeMaximum;
                // Past the threshold the thumb jumps to the widened Maximum and mode 1 is
                // selected.
                if (newValue > midModeMaximum + endModeLength)
                {
                    ControlValue = midModeMaximum;
                    this.Value = this.Maximum;
                    if (ControlMode != 1)
                    {
                        ControlMode = 1;
                    }
                }
                else
                {
                    this.Value = midModeMaximum;
                    if (ControlMode != 0)
                    {
                        ControlMode = 0;
                    }
                }
            }
            else
            {
                // Inside the mid range the value passes through unchanged and mode 0 is selected.
                ControlValue = this.Value;
                if (ControlMode != 0)
                {
                    ControlMode = 0;
                }
            }
            // Skips moving the marker while it is being dragged.
            if (false == isDraggingMarker)
            {
                MoveCurrentAngleValue(false);
            }
        }
    }
}
