/*
 * Turns a Visibility into a bool for one-way bindings: only Visible gives true; Hidden, Collapsed,
 * null or a non-Visibility value give false, and ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace ZalnoBex.SBConV1
{
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try 
            {
                return (System.Windows.Visibility)value == System.Windows.Visibility.Visible;
            } 
            catch (Exception)
            {
                return false;
            }
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
