/*
 * Picks a label for a feature in a multi-binding from its on flag and integer level. When the flag
 * is on, the level selects a low, medium or high band; when it is off, the feature-off text is
 * used.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace ZalnoBex.MB.Converters
{
    public class LevelToStringConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null while either bound value is still unset, so the casts below never see
            // UnsetValue.
            if (value[0].Equals(DependencyProperty.UnsetValue) || value[1].Equals(DependencyProperty.UnsetValue)) return null;

            bool isOn = (bool)value[0];
            int level = (int)value[1];

            if (isOn)
            {
                // Each band includes its upper bound: 33 gives low, 34 through 67 give medium, and
                // 68 gives high.
                if (level <= 33)
                    return Application.Current.TryFindResource("resDashboardLow");
                else if (level <= 67)
                    return Application.Current.TryFindResource("resDashboardMedium");
                else
                    return Application.Current.TryFindResource("resDashboardHigh");
            }
            else
                return Application.Current.TryFindResource("resFeatureOff");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
