/*
 * Picks the tooltip for a control that toggles the keymap's visibility: a collapsed keymap gets
 * the resStrShowX text and any other Visibility gets resStrHideX, each formatted with the
 * resStrKeymap text as its argument.
 */
using System;
using System.Windows.Data;

namespace ZalnoBex.SBConV1
{
    public class VisibilityToTooltipConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try 
            {
                if ((System.Windows.Visibility)value == System.Windows.Visibility.Collapsed)
                {
                    return string.Format(MalcolmUtil.GetResourceString("resStrShowX"), MalcolmUtil.GetResourceString("resStrKeymap"));
                }
                else
                {
                    return string.Format(MalcolmUtil.GetResourceString("resStrHideX"), MalcolmUtil.GetResourceString("resStrKeymap"));
                }
            } 
            catch (Exception)
            {
                // A null or non-Visibility value falls back to the show text, the same as
                // Collapsed.
                return string.Format(MalcolmUtil.GetResourceString("resStrShowX"), MalcolmUtil.GetResourceString("resStrKeymap"));
            }
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
