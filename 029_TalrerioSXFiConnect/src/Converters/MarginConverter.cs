/*
 * Maps a bool binding to a Thickness. True with a string parameter returns the Thickness resource
 * of that key; anything else, including a missing resource, returns a zero Thickness. A non-bool
 * value fails the cast, and ConvertBack passes the value back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talrerio.SXFiConnect.Converters
{
    public class MarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string resourceKey = parameter as string;
            if (((bool)value) && resourceKey != null)
            {
                object thicknessKey = Application.Current.TryFindResource(resourceKey);
                if (thicknessKey != null)
                {
                    return (Thickness)thicknessKey;
                }
            }
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
