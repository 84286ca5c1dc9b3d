/*
 * Shows a level value as a whole number with an explicit sign.
 */
using ZalnoBex.UI.Framework.ViewModels.Calibration;
using System.Windows;

namespace ZalnoBex.MB.ViewModels.Calibration
{
    public class CalibLevelSlider : FormattedStringValueSlider
    {
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // For example, 2.6 becomes "+3", -1.2 becomes "-1", and zero stays "0".
            FormattedValue = string.Format("{0:+#;-#;0}", newValue);
        }
    }
}
