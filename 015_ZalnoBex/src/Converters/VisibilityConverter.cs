/*
 * Maps a bool binding to Visible for true and to Collapsed for false or null. ConvertBack hands
 * its input back unchanged rather than turning it into a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalnoBex.Converters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
