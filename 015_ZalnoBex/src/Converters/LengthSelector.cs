/*
 * Converts a bool binding into a double taken from application resources. The parameter names one
 * or two resource keys separated by '|': the first is used for true and the second for false.
 * Anything missing gives 0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZalnoBex.Converters
{
    public class LengthSelector : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects parameter as: TrueResourceKey | FalseResourceKey or just TrueResourceKey
            var resourceKeys = (parameter as string)?.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (resourceKeys == null || resourceKeys.Length == 0) return 0d;

            // Return true-result or false-result
            if ((bool)value)
            {
                var result = Application.Current.TryFindResource(resourceKeys[0]);
                // The resource must hold a boxed double; any other type makes this cast throw.
                if (result != null) return (double)result;
            }
            else if (resourceKeys.Length > 1)
            {
                var result = Application.Current.TryFindResource(resourceKeys[1]);
                if (result != null) return (double)result;
            }
            // Returns double 0 when no key or resource applies.
            return 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
