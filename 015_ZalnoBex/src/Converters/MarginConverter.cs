/*
 * Turns a bool binding into a Thickness. When value is true and the parameter is a string, the
 * resource with that key is returned; otherwise, or if no resource is found, a zero Thickness is
 * returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalnoBex.Converters
{
    public class MarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = parameter as string;
            if ((bool)value && result != null)
            {
                var resource = Application.Current.TryFindResource(result);
                if (resource != null) return (Thickness)resource;
            }
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
