using System.Windows.Controls;
using Talrerio.Platform.HIDMgr;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// The mouse ("Cody") performance page in its plainest form: an empty page on the mouse's HID
    /// control, as the performance page view model builds and cleans it up.
    /// </summary>
    public class MousePerformanceMenuPage : UserControl
    {
        private HIDControl hidCtrl;

        public MousePerformanceMenuPage(HIDControl hidCtrlTemp)
        {
            this.hidCtrl = hidCtrlTemp;
        }

        public void CleanUp()
        {
            this.hidCtrl = null;
        }
    }
}
