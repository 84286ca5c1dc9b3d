/*
 * Picks the localized dashboard label for a feature from two bound values: an on/off flag and a
 * numeric level. When the flag is false the "off" text is returned whatever the level; otherwise
 * the level falls into one of three bands. Either value still unset yields null, and converting
 * back returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZalnoBex.UI.Framework.Utils;

namespace Talrerio.SXFiConnect.SX.Converters
{
    public class LevelToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value[0].Equals(DependencyProperty.UnsetValue) || value[1].Equals(DependencyProperty.UnsetValue))
            {
                return null;
            }

            bool isEnabled = (bool)value[0];
            int level = (int)value[1];

            if (isEnabled)
            {
                // Bands are inclusive at the top: 33 and below is low, 34 to 67 is medium, and 68
                // and up is high. Negative levels also read as low.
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
            }
            else
            {
                return Utility.GetLocalizedValue<string>("resFeatureOff");
            }            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
