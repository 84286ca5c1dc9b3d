/*
 * Shows a calibration distance as text: meters with one decimal, feet and inches, or "-" when the
 * channel mask is 3. Changing the unit or the mask reruns the value-change handler with the
 * current value, which rebuilds the text without moving the value. A mask change also refreshes
 * the repeat-button visibility.
 */
using ZalnoBex.UI.Framework.ViewModels.Calibration;
using ZalnoBex.UI.Framework.Converters;
using DistanceUnit = ZalnoBex.UI.Framework.Utils.DistanceUnit;
using ZalnoBex.MB.Converters;
using System.Windows;

namespace ZalnoBex.MB.ViewModels.Calibration
{
    public class CalibDistanceSlider : FormattedStringValueSlider
    {
        private CalibrationEffectParameterValueConvertor converter = new CalibrationEffectParameterValueConvertor();
        private static readonly DependencyProperty DistUnitProperty = DependencyProperty.Register("DistUnit", typeof(DistanceUnit), typeof(FormattedStringValueSlider), new UIPropertyMetadata(new PropertyChangedCallback(OnDistUnitChanged)));
        private static readonly DependencyProperty TalrerioChannelMaskProperty = DependencyProperty.Register("TalrerioChannelMask", typeof(int), typeof(FormattedStringValueSlider), new UIPropertyMetadata(new PropertyChangedCallback(OnTalrerioChannelMaskChanged)));
        public CalibDistanceSlider()
        {
            // Sets the starting text from the initial Value in the meter format, before any
            // unit-based formatting runs.
            FormattedValue = string.Format("{0:0.0}", this.Value);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {            
            // The mask check comes first, so a mask of 3 hides the number whatever the unit.
            if (TalrerioChannelMask == 3)
            {
                FormattedValue = "-";
                return;
            }

            if (DistUnit == DistanceUnit.Meter)
            {
                FormattedValue = string.Format("{0:0.0}",newValue);
            }
            else
            {
                //convert meter to foot and inches   
                float foot = converter.ConvertMeterToFeet((float)newValue);
                // The whole feet and the leftover fraction times twelve are both truncated, not
                // rounded. For example, 6.75 feet gives 6 and 9, shown as 6'9", and 5.99 feet
                // gives 5'11".
                int f = (int)foot;
                int inches = (int)((foot - f) * 12);

                FormattedValue = string.Format("{0}'{1}\"", f, inches);
            }
        }

        private static void OnDistUnitChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Passing the current Value as both old and new rebuilds the text for the new unit
            // without changing the value.
            var egObj = obj as CalibDistanceSlider;
            if (egObj != null)
                egObj.OnValueChanged(egObj.Value, egObj.Value);
        }

        public DistanceUnit DistUnit
        {
            get { return (DistanceUnit)this.GetValue(DistUnitProperty); }
            set { this.SetValue(DistUnitProperty, value); }
        }

        public int TalrerioChannelMask
        {
            get { return (int)this.GetValue(TalrerioChannelMaskProperty); }
            set { this.SetValue(TalrerioChannelMaskProperty, value); }
        }

        private static void OnTalrerioChannelMaskChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var egObj = obj as CalibDistanceSlider;
            if (egObj != null)
                egObj.OnValueChanged(egObj.Value, egObj.Value);

            // Only the mask affects button visibility here, so only this callback refreshes it.
            if (egObj != null) egObj.UpdateRepeatButtonVisibility();
        }

        public override void UpdateRepeatButtonVisibility()
        {
            // A mask of 3 hides the repeat buttons outright, and any other mask falls back to the
            // base class's rule.
            if (TalrerioChannelMask == 3)
            {
                RepeatButtonVisibility = Visibility.Hidden;
            }
            else
            {
                base.UpdateRepeatButtonVisibility();
            }
        }
    }
}
