/*
 * Slider whose text shows its value either in meters with one decimal or in feet and inches,
 * depending on its DistUnit property. When TalrerioChannelMask equals 3, the text is "-" and the
 * repeat buttons are hidden. A change to either property re-runs the value-changed formatting with
 * the current value. As a result, the text follows the unit and the mask as well as the slider
 * position.
 */
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Utils;
using System.Windows;

namespace ZalnoBex.UI.Framework.ViewModels.Calibration
{
    public class CalibDistanceSlider : FormattedStringValueSlider
    {
        /// <summary>
        /// One converter per slider, used only for the meter-to-feet step of feet formatting.
        /// </summary>
        private CalibrationEffectParameterValueConvertor converter = new CalibrationEffectParameterValueConvertor();
        public CalibDistanceSlider()
        {
            // Seeds the text from the initial Value in meter format. The unit and mask rules apply
            // only once one of them or the value changes.
            FormattedValue = string.Format("{0:0.0}", Value);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (this.TalrerioChannelMask == 3) {
                FormattedValue = "-";
                return;
            }
      
            if (this.DistUnit == DistanceUnit.Meter) {
                FormattedValue = string.Format("{0:0.0}", newValue);
            } else {
                float fFeet = converter.ConvertMeterToFeet((float)newValue);
                int nFeet = (int)fFeet;
                // Inches are the fractional foot times 12, truncated rather than rounded. For
                // example, 5.75 ft gives 5 and 9, shown as 5'9".
                int nFeetFraction = (int)((fFeet - nFeet) * 12);
                FormattedValue = string.Format("{0}'{1}\"", nFeet, nFeetFraction);
            }

        }

        private static readonly DependencyProperty DistUnitProperty = DependencyProperty.Register("DistUnit", typeof(DistanceUnit), typeof(FormattedStringValueSlider), new UIPropertyMetadata(new PropertyChangedCallback(OnDistUnitChanged)));
        private static void OnDistUnitChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = obj as CalibDistanceSlider;
            // Passing the current value as both old and new forces a re-format after a unit switch
            // without moving the slider.
            slider?.OnValueChanged(slider.Value, slider.Value);
        }

        public DistanceUnit DistUnit
        {
            get => (DistanceUnit)GetValue(DistUnitProperty);
            set => SetValue(DistUnitProperty, value);
        }


        private static readonly DependencyProperty TalrerioChannelMaskProperty = DependencyProperty.Register("TalrerioChannelMask", typeof(int), typeof(FormattedStringValueSlider), new UIPropertyMetadata(new PropertyChangedCallback(OnTalrerioChannelMaskChanged)));
        private static void OnTalrerioChannelMaskChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = obj as CalibDistanceSlider;
            slider?.OnValueChanged(slider.Value, slider.Value);
            // The mask also decides repeat-button visibility, so that state is re-evaluated here
            // too.
            slider?.UpdateRepeatButtonVisibility();
        }

        public int TalrerioChannelMask
        {
            get => (int)GetValue(TalrerioChannelMaskProperty);
            set => SetValue(TalrerioChannelMaskProperty, value);
        }  

        public override void UpdateRepeatButtonVisibility()
        {
            // Mask 3 hides the buttons whatever the selection is. Otherwise the base rule driven
            // by IsSelected applies.
            if (this.TalrerioChannelMask == 3) {
                this.RepeatButtonVisibility = Visibility.Hidden;
                return;
            }

            base.UpdateRepeatButtonVisibility();
        }
    }
}
