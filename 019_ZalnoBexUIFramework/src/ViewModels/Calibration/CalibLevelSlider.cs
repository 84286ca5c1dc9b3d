/*
 * Slider that shows its value as a signed whole number: 2.6 gives "+3", -3 gives "-3" and zero
 * gives "0".
 */
using System.Windows;

namespace ZalnoBex.UI.Framework.ViewModels.Calibration
{
    public class CalibLevelSlider : FormattedStringValueSlider
    {
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            FormattedValue = string.Format("{0:+#;-#;0}", newValue);
        }
    }
}
