/*
 * Maps a VoiceButtonState to its localized status text. Listening, Recognizing and NothingHeard
 * each get their own resource string, and any other state yields an empty string.
 */
using ZalnoBex.UI.Framework.UserControls;
using ZalnoBex.UI.Framework.Utils;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Talrerio.SXFiConnect.SX.Converters
{
    public class VoiceButtonStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a VoiceButtonState, so only bindings to
            // that enum fit here.
            VoiceButtonState state = (VoiceButtonState)value;
            string statusText = string.Empty;

            switch (state)
            {
                case VoiceButtonState.Listening:
                    statusText = Utility.GetLocalizedValue<string>("resVoiceListening");
                    break;
                case VoiceButtonState.Recognizing:
                    statusText = Utility.GetLocalizedValue<string>("resVoiceRecognizing");
                    break;
                case VoiceButtonState.NothingHeard:
                    statusText = Utility.GetLocalizedValue<string>("resNothingHeard");
                    break;
                default:
                    break;
            }

            return statusText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back passes the value through unchanged, with no mapping from text to
            // state.
            return value;
        }
    }
}
