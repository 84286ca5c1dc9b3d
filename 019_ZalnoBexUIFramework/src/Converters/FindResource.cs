using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalnoBex.UI.Framework.Converters
{
    /// <summary>
    /// Turns a resource key into the application resource of that key; a missing key throws.
    /// </summary>
    public class FindResource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.FindResource(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
