/*
 * Wraps a WPF Slider named MainSlider in a user control whose setters write directly into the
 * inner slider or its ValueLabel, with a button that resets the value to a stored default. Setting
 * MaxValue to exactly 1 also fixes the step sizes, and StepSize changes only the tick spacing. A
 * later StepSize can therefore override the tick set by MaxValue. The value label appears on focus
 * or hover while its configured visibility is Hidden, and inner value changes are re-raised as
 * ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ZalnoBex.UI.Framework.Converters;

namespace ZalnoBex.SBConV1
{
    public partial class CTVSlider : UserControl
    {
        /// <summary>
        /// The click handler resets from this field rather than from the button's Tag.
        /// </summary>
        private double _defaultval = 0;
        public double DefaultValue
        {
            get { return _defaultval; }

            set
            {
                _defaultval = value;
                // Skips the Tag when DefaultButton has not been created yet, as before
                // InitializeComponent.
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

            set
            {
                MainSlider.Maximum = value;
                // Only an exact maximum of 1 sets these: ticks and small steps of 0.01 and large
                // steps of 0.1. Other maxima keep the existing steps.
                if (value == 1)
                {
                    MainSlider.LargeChange = 0.1;
                    MainSlider.SmallChange = 0.01;
                    MainSlider.TickFrequency = 0.01;
                }
            }
        }

        public double StepSize
        {

            get { return MainSlider.TickFrequency; }

            // Changes tick spacing only; SmallChange and LargeChange stay as they were.
            set { MainSlider.TickFrequency = value; }
        }

        public System.Windows.Controls.Orientation Orientation
        {
            get { return MainSlider.Orientation; }

            set { MainSlider.Orientation = value; }
        }

        /// <summary>
        /// Only copied into ValueLabel.Tag; nothing else in this class reads it.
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
        /// Hidden lets ShowLabel toggle the label; any other value leaves it fixed.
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
            // Returns the laid-out ActualWidth, 0 before the first layout pass.
            get { return ValueLabel.ActualWidth; }
            set { ValueLabel.Width = value; }
        }

        public Visibility DefaultButtonVisibility
        {
            get { return DefaultButton.Visibility; }
            set { DefaultButton.Visibility = value; }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        /// <summary>
        /// Passes the inner change on with this control as sender.
        /// </summary>
        void MainSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        public CTVSlider()
        {
            InitializeComponent();
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            MainSlider.Value = _defaultval;
        }

        /// <summary>
        /// Toggles the label only while ValueLabelVisibility is Hidden.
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
}
