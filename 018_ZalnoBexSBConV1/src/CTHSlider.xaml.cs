/*
 * Wraps a WPF Slider named MainSlider in a user control with a reset-to-default button and a value
 * label. Most property setters write straight into the inner slider or label, so they take effect
 * at once. StepSize derives the tick, small and large changes from whatever Maximum is set at that
 * moment, so MaxValue must be assigned first. Changes of the inner slider's value are re-raised as
 * this control's ValueChanged. SliderDefaultBtnPositionConverter turns a value, its range, a track
 * length and a thumb size into a left margin that lines an element up with that value along the
 * track.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Data;
using ZalnoBex.UI.Framework.Converters;

namespace ZalnoBex.SBConV1
{
    public partial class CTHSlider : UserControl
    {
        /// <summary>
        /// Stored apart from the button so the reset click reads this field even when DefaultButton
        /// did not exist yet when the value was assigned.
        /// </summary>
        private double _defaultval = 0;

        public double DefaultValue
        {
            get { return _defaultval; }

            set
            {
                _defaultval = value;
                // The null check covers assignment before InitializeComponent has created the
                // named elements; then only the field is stored and the button's Tag is left as it
                // was.
                if (null != DefaultButton) DefaultButton.Tag = _defaultval;
            }
        }

        public double Value
        {
            get { return MainSlider.Value; }

            set { MainSlider.Value = value; }
        }

        public double MinValue
        {
            get { return MainSlider.Minimum; }

            set { MainSlider.Minimum = value; }
        }

        public double MaxValue
        {
            get { return MainSlider.Maximum; }

            set { MainSlider.Maximum = value; }
        }

        public double StepSize
        {

            get { return MainSlider.TickFrequency; }

            set
            {
                // Zero is ignored and the previous steps stay in place.
                if (value == 0)
                {
                    return;
                }

                // For ranges ending at or below 1, the tick is floored at a hundredth of Maximum:
                // Maximum 1 with step 0.001 gives TickFrequency and SmallChange 0.01.
                if (MainSlider.Maximum <= 1)
                {
                    MainSlider.TickFrequency = Math.Max((MainSlider.Maximum / 100), value);
                    MainSlider.SmallChange = MainSlider.TickFrequency;
                }
                else
                {
                    MainSlider.SmallChange = value;
                    MainSlider.TickFrequency = value;
                }

                // When a hundred ticks would pass Maximum, a large change is one tick, otherwise
                // ten. Maximum 100 with step 5 gives 500 > 100, so LargeChange is 5; step 1 gives
                // 100, not greater, so LargeChange is 10.
                if (MainSlider.TickFrequency * 100 > MainSlider.Maximum)
                {
                    MainSlider.LargeChange = MainSlider.TickFrequency;
                }
                else
                {
                    MainSlider.LargeChange = MainSlider.TickFrequency * 10;
                }
            }
        }

        public System.Windows.Controls.Orientation Orientation
        {
            get { return MainSlider.Orientation; }

            set { MainSlider.Orientation = value; }
        }

        /// <summary>
        /// Nothing in this class reads it beyond copying it into ValueLabel.Tag.
        /// </summary>
        CTSliderValueType _slidervaluetype;
        public CTSliderValueType SliderValueType
        {
            get { return _slidervaluetype; }
            set
            {
                _slidervaluetype = value;
                ValueLabel.Tag = _slidervaluetype;
            }
        }

        /// <summary>
        /// Hidden by default, which lets ShowLabel toggle the label; any other value pins the label
        /// in that state.
        /// </summary>
        Visibility _valuelabelvisibility = Visibility.Hidden;
        public Visibility ValueLabelVisibility
        {
            get { return _valuelabelvisibility; }
            set
            {
                _valuelabelvisibility = value;
                ValueLabel.Visibility = value;
            }
        }

        public double ValueLabelWidth
        {
            // The getter returns the rendered ActualWidth, which is 0 before layout and can differ
            // from the Width last set.
            get { return ValueLabel.ActualWidth; }
            set { ValueLabel.Width = value; }
        }

        public Visibility DefaultButtonVisibility
        {
            get { return DefaultButton.Visibility; }
            set { DefaultButton.Visibility = value; }
        }

        public Thickness ValueLabelMargin
        {
            get { return ValueLabel.Margin; }
            set { ValueLabel.Margin = value; }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        /// <summary>
        /// Re-raises the inner slider's change with this control as sender and the same args, so
        /// subscribers see the slider's old and new values.
        /// </summary>
        void MainSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        public CTHSlider()
        {
            InitializeComponent();
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // The slider coerces the stored default into its Minimum..Maximum range.
            MainSlider.Value = _defaultval;
        }

        /// <summary>
        /// Acts only while ValueLabelVisibility is Hidden; with Visible or Collapsed set, focus and
        /// hover leave the label alone.
        /// </summary>
        private void ShowLabel(Boolean AShow)
        {
            if (_valuelabelvisibility == Visibility.Hidden)
            {
                if (AShow)
                {
                    ValueLabel.Visibility = Visibility.Visible;
                }
                else
                {
                    ValueLabel.Visibility = Visibility.Hidden;
                }

            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            ShowLabel(true);
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            ShowLabel(false);
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowLabel(true);
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            ShowLabel(false);
        }
    }

    public class SliderDefaultBtnPositionConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Expects five values: value, minimum, maximum, a track length and a thumb size. Any other
        /// count or a null first value returns a zero margin.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness marginThickness = new Thickness(0);
            double sliderMargin = 13; // Width of auto-ticks 
            if (values.Length == 5 && null != values[0])
            {
                try
                {
                    // Adds one pixel once the value reaches half of (maximum minus minimum).
                    int isHalf = (System.Convert.ToDouble(values[0]) < (System.Convert.ToDouble(values[2]) - System.Convert.ToDouble(values[1])) / 2 ? 0 : 1);

                    // The 13 is cut from each end of the length and added back as an offset, and
                    // half the thumb is subtracted. Example: value 50, range 0 to 100, length 226,
                    // thumb 10: 0.5 × (226 − 26) − 5 + 13 + 1 = 109.
                    marginThickness.Left = (System.Convert.ToDouble(values[0]) - System.Convert.ToDouble(values[1])) / (System.Convert.ToDouble(values[2]) - System.Convert.ToDouble(values[1]))
                        * (System.Convert.ToDouble(values[3]) - sliderMargin * 2)
                        - System.Convert.ToDouble(values[4]) / 2  // Slider thumb size
                        + sliderMargin
                        + isHalf;
                    marginThickness.Top = 25;   // default value
                    marginThickness.Right = 0;
                    marginThickness.Bottom = 0;
                    return marginThickness;
                }

                catch (Exception)
                {
                    return marginThickness;
                }
            }
            else
            {
                return marginThickness;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way only; a binding that writes back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }

}
