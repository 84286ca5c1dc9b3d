/*
 * Turns a MouseButtonsForKeyboard value into its localized display text for data binding, looking
 * up one resource string per supported button. Anything it can't map yields an empty string
 * instead of an exception.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZalnoBex.SBConV1
{
    public class MouseBtnForKBEnumDescConverter : IValueConverter
    {
        /// <summary>
        /// Explicit interface implementation, so Convert and ConvertBack are reachable only through
        /// an IValueConverter reference, as WPF bindings use them.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value or one of another type fails the unboxing cast and is caught below;
                // an enum value with no case here reaches default. Both give an empty string.
                switch ((MouseButtonsForKeyboard)value)
                {
                    case MouseButtonsForKeyboard.LeftClick:
                        {
                            return MalcolmUtil.GetResourceString("resStrLeftClick");
                        }
                    case MouseButtonsForKeyboard.RightClick:
                        {
                            return MalcolmUtil.GetResourceString("resStrRightClick");
                        }
                    case MouseButtonsForKeyboard.MiddleClick:
                        {
                            return MalcolmUtil.GetResourceString("resStrMiddleClick");
                        }
                    case MouseButtonsForKeyboard.Back:
                        {
                            return MalcolmUtil.GetResourceString("resStrBack");
                        }
                    case MouseButtonsForKeyboard.Forward:
                        {
                            return MalcolmUtil.GetResourceString("resStrForward");
                        }
                    case MouseButtonsForKeyboard.ScrollDown:
                        {
                            return MalcolmUtil.GetResourceString("resStrScrollDown");
                        }
                    case MouseButtonsForKeyboard.ScrollUp:
                        {
                            return MalcolmUtil.GetResourceString("resStrScrollUp");
                        }
					default:
                        {
                            return "";
                        }
                }
            }
            catch
            {
                return "";
            }
        }

        // This converter doesn't convert back, so just return empty string
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
