/*
 * States of the voice button, from idle through listening and recognizing to nothing heard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.UserControls
{
    public enum VoiceButtonState
    {
        Normal,
        Listening,
        Recognizing,
        NothingHeard
    }
}
