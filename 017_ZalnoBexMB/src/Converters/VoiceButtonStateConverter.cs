/*
 * Turns a voice button's state into its localized status text for a one-value binding. Listening,
 * Recognizing and NothingHeard each map to a resource string, and any other state gives an empty
 * string.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using ZalnoBex.UI.Framework.UserControls;
using System.Resources;
using ZalnoBex.MB.Utilities;

namespace ZalnoBex.MB.Converters
{
    public class VoiceButtonStateConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a VoiceButtonState; the unboxing cast throws otherwise.
            VoiceButtonState State = (VoiceButtonState)value;

            // Because the result starts empty, a state with no case below returns an empty string
            // rather than null.
            string Value = string.Empty;
            switch (State)
            {
                case VoiceButtonState.Listening:
                    Value = Utility.GetResourceString("resVoiceListening", "");
                    break;
                case VoiceButtonState.Recognizing:
                    Value = Utility.GetResourceString("resVoiceRecognizing", "");
                    break;
                case VoiceButtonState.NothingHeard:
                    Value = Utility.GetResourceString("resNothingHeard", "");
                    break;
            }

            return Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
