/*
 * Picks one of two double-valued application resources from a bool binding, with the keys passed
 * as the converter parameter separated by '|'. With parameter "Wide|Narrow", true yields the
 * resource Wide and false yields Narrow. A missing resource, or false with only one key, yields 0.
 * ConvertBack returns the value it is given.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talrerio.SXFiConnect.Converters
{
    public class LengthSelector : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a string, and RemoveEmptyEntries drops blanks, so "|B" leaves
            // B as the true key and false gives 0.
            string[] resourceKeys = ((string)parameter).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (resourceKeys == null || resourceKeys.Length == 0)
            {
                return 0;
            }
            if ((bool)value)
            {
                object truthResource = Application.Current.TryFindResource(resourceKeys[0]);
                if (truthResource != null)
                {
                    return (double)truthResource;
                }
            }
            else
            {
                if (resourceKeys.Length > 1)
                {
                    object falseResource = Application.Current.TryFindResource(resourceKeys[1]);
                    if (falseResource != null)
                    {
                        return (double)falseResource;
                    }
                }
            }
            return 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
