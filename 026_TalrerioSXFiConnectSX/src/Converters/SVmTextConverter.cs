/*
 * Turns three bound values (an on/off flag, a level and an SVMMode) into one localized label. When
 * the flag is false, the off text wins whatever the mode is. LOUD and NIGHT map to fixed labels,
 * while DEFAULT sorts the level into low, medium or high.
 */
using Talrerio.Platform.Devices.Features;
using ZalnoBex.UI.Framework.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Talrerio.SXFiConnect.SX.Converters
{
    public class SVMTextConverter : IMultiValueConverter
    {
        public Object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input still unset yields null, so nothing is shown; otherwise the values must be
            // a bool, an int and an SVMMode in that order, or the casts below throw.
            if (value[0].Equals(DependencyProperty.UnsetValue) ||
                value[1].Equals(DependencyProperty.UnsetValue) ||
                value[2].Equals(DependencyProperty.UnsetValue))
            {
                return null;
            }

            bool state = (bool)value[0];
            int level = (int)value[1];
            SVMMode mode = (SVMMode)value[2];

            if (!state)
            {
                return Utility.GetLocalizedValue<string>("resFeatureOff");
            }

            switch (mode)
            {
                case SVMMode.LOUD:
                    return Utility.GetLocalizedValue<string>("resSmartVolLoud");
                case SVMMode.NIGHT:
                    return Utility.GetLocalizedValue<string>("resSmartVolNight");
                case SVMMode.DEFAULT:
                    // Buckets include their upper bound: 33 gives low, 34 through 67 medium, and
                    // 68 or more high.
                    if (level <= 33)
                    {
                        return Utility.GetLocalizedValue<string>("resDashboardLow");
                    }
                    else if (level <= 67)
                    {
                        return Utility.GetLocalizedValue<string>("resDashboardMedium");
                    }
                    else
                    {
                        return Utility.GetLocalizedValue<string>("resDashboardHigh");
                    }
                default:
                    // Any other mode returns the raw level int, not a localized string.
                    return value[1];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
