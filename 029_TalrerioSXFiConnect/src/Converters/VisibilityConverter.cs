/*
 * Turns a bool binding into Visible for true and Collapsed for false or null, so a hidden element
 * takes no layout space; ConvertBack returns its input unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talrerio.SXFiConnect.Converters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
