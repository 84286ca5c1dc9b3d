/*
 * Picks a label for the SVM feature from three bound values: the on flag, an integer level and the
 * mode. The mode is checked first, so Loud and Night show their own text even when the flag is
 * off. Only the NA mode looks at the flag and level, and it uses the same low, medium and high
 * bands as the plain level label.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Talrerio.Platform.Devices.Features;

namespace ZalnoBex.MB.Converters
{
    public class SVMTextConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // All three values must be set; otherwise null is returned before any cast.
            if (value[0].Equals(DependencyProperty.UnsetValue) || value[1].Equals(DependencyProperty.UnsetValue) || value[2].Equals(DependencyProperty.UnsetValue)) return null;

            bool isOn = (bool)value[0];
            int level = (int)value[1];
            SVMMode mode = (SVMMode)value[2];

            switch (mode)
            {
                case SVMMode.Loud:
                    return Application.Current.TryFindResource("resSmartVolLoud");
                case SVMMode.Night:
                    return Application.Current.TryFindResource("resSmartVolNight");
                case SVMMode.NA:
                    if (isOn)
                    {
                        // Example: level 50 with the flag on is above 33 and no more than 67, so
                        // it gives the medium text.
                        if(level <= 33)
                            return Application.Current.TryFindResource("resDashboardLow");
                        else if (level <= 67)
                            return Application.Current.TryFindResource("resDashboardMedium");
                        else
                            return Application.Current.TryFindResource("resDashboardHigh");
                    }
                    else
                        return Application.Current.TryFindResource("resFeatureOff");
                default:
                    // An unlisted mode returns value[1], which is the level integer and not the
                    // mode.
                    return value[1];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
