/*
 * Holds the fields of a WPF user control: references to a HID control, a macro manager and a
 * device, a 32-bit unsigned ID, and public play-time constants and speed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Storage;
using System.Windows.Interop;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroKeyboardPage.xaml
    /// </summary>
    public partial class MacroKeyboardPage : UserControl
    {
        private HIDControl hidCtrl;
        /// <summary>
        /// These bounds are public constants, so other code can read the 1-to-255 range without an
        /// instance of the page.
        /// </summary>
        public const uint MIN_PLAY_TIME = 1;
        public const uint MAX_PLAY_TIME = 255;
        /// <summary>
        /// TimeSpeed is a public, writable field that starts at 0.
        /// </summary>
        public uint TimeSpeed = 0;

        private Talrerio.Platform.HIDMgr.MacrosMgr macrosMgr;
        private Device device;
        private UInt32 uiPID;

    }
}
