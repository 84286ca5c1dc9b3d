/*
 * Turns a mouse button enum value into its localized description string for WPF data binding,
 * looking up one resource key per button through MalcolmUtil.GetResourceString. Unlisted buttons,
 * null and values that cannot be cast all yield an empty string, and conversion back to a button
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CTHIDRpALibrary;

namespace ZalnoBex.SBConV1
{
    /// <summary>
	/// We define a value converter to map from the mouse button constants to description string resources in our app.
	/// This converter will take the constants from enum and will return the corresponding string resource.
	/// </summary>
    public class MouseButtonEnumDescConverter : IValueConverter
    {

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws for null or an incompatible type, and the catch below turns that
            // into an empty string instead of breaking the binding.
            try
            {
                switch ((CTMOUSE_ButtonIndex)value)
                {
                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left:
                        return MalcolmUtil.GetResourceString("resStrLeftClick");

                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Right:
                        return MalcolmUtil.GetResourceString("resStrRightClick");

                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Middle:
                        return MalcolmUtil.GetResourceString("resStrMiddleClick");

                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_BACKWARD:
                        return MalcolmUtil.GetResourceString("resStrBack");

                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_FORWARD:
                        return MalcolmUtil.GetResourceString("resStrForward");
                    
                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_DPICYCLE:
                        return MalcolmUtil.GetResourceString("resStrDpiCycle");

                    // FIRE is shown with the sniper text, so its label follows the resource key,
                    // not the enum name.
                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_FIRE:
                        return MalcolmUtil.GetResourceString("resStrSniper");

                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WHEELDOWN:
                        return MalcolmUtil.GetResourceString("resStrScrollDown");

                    case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WHEELUP:
                        return MalcolmUtil.GetResourceString("resStrScrollUp");

                    // Any other button value gets a blank label rather than an error.
                    default:
                        return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Returns an empty string instead of an enum, so a two-way binding can never turn a label
        /// back into a button.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

        #endregion
    }
}
