using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZalnoBex.SBConV1
{
    public class MouseBtnForKBEnumDescConverter : IValueConverter
    {
        /// <summary>
        /// Maps each mouse button to its localized label.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null or non-MouseButtonsForKeyboard value makes the cast throw. It is caught
                // below and gives an empty label.
                switch ((MouseButtonsForKeyboard)value)
                {
                    case MouseButtonsForKeyboard.LeftClick:
                        {
                            return MeltazoUtil.GetResourceString("resStrLeftClick");
                        }
                    case MouseButtonsForKeyboard.RightClick:
                        {
                            return MeltazoUtil.GetResourceString("resStrRightClick");
                        }
                    case MouseButtonsForKeyboard.MiddleClick:
                        {
                            return MeltazoUtil.GetResourceString("resStrMiddleClick");
                        }
                    case MouseButtonsForKeyboard.Back:
                        {
                            return MeltazoUtil.GetResourceString("resStrBack");
                        }
                    case MouseButtonsForKeyboard.Forward:
                        {
                            return MeltazoUtil.GetResourceString("resStrForward");
                        }
                    case MouseButtonsForKeyboard.ScrollDown:
                        {
                            return MeltazoUtil.GetResourceString("resStrScrollDown");
                        }
                    case MouseButtonsForKeyboard.ScrollUp:
                        {
                            return MeltazoUtil.GetResourceString("resStrScrollUp");
                        }
					// Members without a case of their own also show an empty label.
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
