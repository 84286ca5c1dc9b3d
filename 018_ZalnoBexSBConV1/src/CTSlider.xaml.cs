/*
 * Wraps a WPF Slider named MainSlider in a user control whose setters write straight into the
 * slider or into its ValueLabel, with a button that resets the value to a stored default. The
 * label shows on focus or mouse hover and hides on leaving, as long as its configured visibility
 * is Hidden. StepSize reads Maximum at the moment it is set, so MaxValue must be assigned first.
 * The inner slider's value changes are forwarded as this control's ValueChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ZalnoBex.SBConV1
{
    public partial class CTSlider : UserControl
    {

        /// <summary>
        /// Kept apart from the button's Tag; the click handler resets from this field.
        /// </summary>
        private double _defaultval = 0;

        public double DefaultValue
        {
            get { return _defaultval; }

            set
            {
                _defaultval = value;
                // Before InitializeComponent runs, DefaultButton is null and only the field is
                // stored.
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
                // A zero step is skipped so the slider keeps its previous steps.
                if (value == 0)
                {
                    return;
                }

                // Ranges up to 1 floor the tick at Maximum / 100: Maximum 0.5 with step 0.001
                // gives 0.005.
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

                // Large change becomes one tick when a hundred ticks exceed Maximum, else ten
                // ticks: Maximum 10 with step 0.5 gives 50 > 10, so LargeChange is 0.5.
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
        /// While this is Hidden, ShowLabel toggles the label; any other value fixes the label's
        /// visibility.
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
            // Reports ActualWidth, so it is 0 until the label has been laid out.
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
        /// Forwards the inner slider's change with this control as sender and the original args.
        /// </summary>
        void MainSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        public CTSlider()
        {
            InitializeComponent();
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // The slider clamps the default into its current Minimum and Maximum.
            MainSlider.Value = _defaultval;
        }

        /// <summary>
        /// True shows and false hides the label, but only while ValueLabelVisibility is Hidden.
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
