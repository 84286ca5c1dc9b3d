/*
 * Drives three sliders on the keyboard performance page. Repeat delay and repeat rate are read
 * from Windows through SystemInformation and written back through SystemParametersInfo, while
 * polling rate is read from and written to the device through HIDControl. On the first Loaded the
 * page sets slider ranges and labels, marks itself ready and pulls in current values. Writes
 * happen only in the ValueChangeCompleted handlers, which skip before the page is ready and while
 * bUpdateUI is set, so values pushed in by code never echo back. A test text box lets the user try
 * the repeat settings.
 */
using Talrerio.Platform.HIDMgr;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardPerformanceMenuPage.xaml
    /// </summary>
    public partial class KeyboardPerformanceMenuPage
    {
        /// <summary>
        /// Set once by InitializePage and never cleared; until then the completion handlers write
        /// nothing.
        /// </summary>
        private bool bPageReady = false;
        /// <summary>
        /// True while code is setting slider values; the completion handlers treat that as a
        /// programmatic change and skip the write.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// Loaded can fire again each time the page re-enters the visual tree; this flag limits
        /// InitializePage to the first time.
        /// </summary>
        private bool bFirstLaunch = true;

        /// <summary>
        /// May be null; then the polling slider is neither read nor written and the firmware-update
        /// check is skipped.
        /// </summary>
        Talrerio.Platform.HIDMgr.HIDControl hidCtrl;

        #region Windows API

        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SystemParametersInfo", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool SystemParametersInfo(uint uiAction, uint uiParam, int lpvParam, uint fWinIni);

        /// <summary>
        /// Standard Win32 SPI action codes for setting the keyboard repeat delay and repeat speed;
        /// uiParam carries the new value.
        /// </summary>
        const uint SPI_SETKEYBOARDDELAY = 23;
        const uint SPI_SETKEYBOARDSPEED = 11;

        #endregion


        /// <summary>
        /// Uppercases the title and label texts in place. When the device reports it needs a
        /// firmware update, all three sliders are disabled, including the two that change Windows
        /// settings rather than the device.
        /// </summary>
        public KeyboardPerformanceMenuPage(HIDControl hidCtrlTemp)
        {
            this.InitializeComponent();

            this.hidCtrl = hidCtrlTemp;

            this.lblTitle.Content = this.lblTitle.Content.ToString().ToUpper();
            this.txtRepeatDelay.Text = this.txtRepeatDelay.Text.ToUpper();
            this.txtRepeatRate.Text = this.txtRepeatRate.Text.ToUpper();
            this.txtPolling.Text = this.txtPolling.Text.ToUpper();

            if (this.hidCtrl != null)
            {
                if (this.hidCtrl.NeedFWUpdate() == true)
                {
                    this.EnableAllControls(false);
                }
            }
        }

        private void EnableAllControls(bool bEnable)
        {
            this.csldrRepeatDelay.IsEnabled = bEnable;
            this.csldrRepeatRate.IsEnabled = bEnable;
            this.csldrPolling.IsEnabled = bEnable;
        }

        /// <summary>
        /// Re-reads the repeat delay and rate from Windows and resets the test box; the polling
        /// slider is left as it is. bUpdateUI is held around the calls so the pushed values aren't
        /// written back.
        /// </summary>
        public void ForceUpdatePageUI()
        {
            Util.PrintDebug("KeyboardPerformanceMenuPage:ForceUpdatePageUI()");

            this.bUpdateUI = true;

            this.UpdateRepeatDelay();
            this.UpdateRepeatRate();
            this.InitTBoxRepeatDelayNRatetest();

            this.bUpdateUI = false;
        }

        #region Page Event

        private void KeyboardPerformanceMenuPg_Initialized(object sender, EventArgs e)
        {
        }
        private void KeyboardPerformanceMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.bFirstLaunch)
            {
                this.bFirstLaunch = false;
                this.InitializePage();
            }
        }
        private void KeyboardPerformanceMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        public void CleanUp()
        {
            Util.PrintDebug("KeyboardPerformanceMenuPg UnloadPage!");
        }
        #endregion


        #region Initialization

        /// <summary>
        /// Sets bPageReady before filling the controls while bUpdateUI stays true, so the initial
        /// values pass the ready check yet are not written out. The polling grid's height is then
        /// copied from the repeat grid's ActualHeight, which has been measured by the time Loaded
        /// runs.
        /// </summary>
        private void InitializePage()
        {
            this.bUpdateUI = true;
            this.bPageReady = true;

            this.InitializeControls();
            this.UpdateControls();

            // restore after csldrPolling has been fully initialized.
            this.gridPollingContents.Height = this.gridRepeatDelayNRateContents.ActualHeight;

            this.bUpdateUI = false;
        }

        /// <summary>
        /// Slider positions run from 0 rather than from the range minimum, so each Maximum equals
        /// the width of its range; the update and completion methods add or subtract the range ends
        /// when converting.
        /// </summary>
        private void InitializeControls()
        {
            this.bUpdateUI = true;

            // font size in external slider dial
            const double kSliderValueFontSize = 18;

            // Initialize the slider
            this.csldrRepeatDelay.Minimum = 0;
            this.csldrRepeatDelay.Maximum =
                                ((int)KeyboardDelayRange.MAXIMUM - (int)KeyboardDelayRange.MINIMUM);
            this.csldrRepeatDelay.Step = 1;
            // The delay dial's minimum end is labelled long and its maximum end short, because the
            // position is inverted against the Windows delay value.
            this.csldrRepeatDelay.MinValueText = MalcolmUtil.GetResourceString("resStrRepeatDelayLong");
            this.csldrRepeatDelay.MidValueText = "";
            this.csldrRepeatDelay.MaxValueText = MalcolmUtil.GetResourceString("resStrRepeatDelayShort");
            this.csldrRepeatDelay.SetValueTextFontSize(kSliderValueFontSize);
            this.csldrRepeatDelay.bAlwaysShowValueText = false;

            // Initialize the slider
            this.csldrRepeatRate.Minimum = 0;
            this.csldrRepeatRate.Maximum = ((int)KeyboardRepeatRange.MAXIMUM - (int)KeyboardRepeatRange.MINIMUM);
            this.csldrRepeatRate.Step = 1;
            this.csldrRepeatRate.MinValueText = MalcolmUtil.GetResourceString("resStrRepeatRateSlow");
            this.csldrRepeatRate.MidValueText = "";
            this.csldrRepeatRate.MaxValueText = MalcolmUtil.GetResourceString("resStrRepeatRateFast");
            this.csldrRepeatRate.SetValueTextFontSize(kSliderValueFontSize);
            this.csldrRepeatRate.bAlwaysShowValueText = false;

            this.InitTBoxRepeatDelayNRatetest();

            // polling rate during UpdateUI
            this.csldrPolling.Minimum = 0;
            // Four positions, 0 to 3, one per supported polling rate; the end and side labels show
            // each rate as returned by PollingRateMapDialUIToActualRate.
            this.csldrPolling.Maximum = 3;
            this.csldrPolling.Step = 1;
            this.csldrPolling.ModeOrLevel = 1;
            this.csldrPolling.MinValueText = this.PollingRateMapDialUIToActualRate(0).ToString();
            this.csldrPolling.LeftSideValueText = this.PollingRateMapDialUIToActualRate(1).ToString();
            this.csldrPolling.RightSideValueText = this.PollingRateMapDialUIToActualRate(2).ToString();
            this.csldrPolling.MaxValueText = this.PollingRateMapDialUIToActualRate(3).ToString();
            this.csldrPolling.SetValueTextFontSize(kSliderValueFontSize);
            // Unlike the repeat sliders, the polling dial always shows its value text, which holds
            // the actual rate rather than the position.
            this.csldrPolling.bAlwaysShowValueText = true;

            this.bUpdateUI = false;
        }

        #endregion Initialization


        #region UI State Handling

        private void UpdateControls()
        {
            this.bUpdateUI = true;

            this.UpdateRepeatDelay();
            this.UpdateRepeatRate();
            this.UpdatePollingRate();

            this.bUpdateUI = false;
        }

        private void RestoreAutoSize(Grid AGrid)
        {
            if (AGrid.Visibility == Visibility.Visible)
            {
                AGrid.Width = 166;
            }
        }

        private void ExpandSize(Grid AGrid, double ANewSize)
        {
            if (AGrid.Visibility == Visibility.Visible)
            {
                AGrid.Width = ANewSize;
            }
        }

        /// <summary>
        /// Saves and restores bUpdateUI instead of clearing it, so a call nested inside
        /// UpdateControls or ForceUpdatePageUI doesn't drop the outer suppression early.
        /// </summary>
        public void UpdateRepeatDelay()
        {
            bool savedState = this.bUpdateUI;
            this.bUpdateUI = true;

            // Inverts the Windows delay onto the dial: a delay of d puts the knob at (MAXIMUM -
            // MINIMUM) - d, so a delay of 0 sits at the right end and larger delays move left. The
            // value text is then cleared.
            this.csldrRepeatDelay.Value = ((int)KeyboardDelayRange.MAXIMUM - (int)KeyboardDelayRange.MINIMUM) - System.Windows.Forms.SystemInformation.KeyboardDelay;
            this.csldrRepeatDelay.ValueText = "";

            this.bUpdateUI = savedState;
        }

        public void UpdateRepeatRate()
        {
            bool savedState = this.bUpdateUI;
            this.bUpdateUI = true;

            // Offsets the Windows speed by the range minimum so the slider starts at 0;
            // csldrRepeatRate_ValueChangeCompleted adds MINIMUM back, so a speed read and written
            // unchanged round-trips exactly.
            this.csldrRepeatRate.Value = System.Windows.Forms.SystemInformation.KeyboardSpeed - (int)KeyboardRepeatRange.MINIMUM;
            this.csldrRepeatRate.ValueText = "";

            this.bUpdateUI = savedState;
        }

        /// <summary>
        /// On a failed read, or with no hidCtrl, the slider keeps its previous position. Otherwise
        /// the dial goes to the first step whose rate is at least the reading, while ValueText
        /// shows the raw reading.
        /// </summary>
        public void UpdatePollingRate()
        {
            bool savedState = this.bUpdateUI;
            this.bUpdateUI = true;

            if (this.hidCtrl != null)
            {
                UInt32 nPollingRate = 0;
                if (hidCtrl.GetKeyboardMousePerformance(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GetKeyboard_PollingRate, ref nPollingRate))
                {
                    this.csldrPolling.Value = this.PollingRateMapActualRateToDialUI(nPollingRate);
                    this.csldrPolling.ValueText = nPollingRate.ToString();
                }
            }

            this.bUpdateUI = savedState;
        }

        #endregion UI state handling

        #region Static "Delay Repeat and Rate Set" Functions

        // Restore the default Delay Repeat and Rate Settings
        public static void RestoreRepeatDelayAndRate()
        {
            // Static so it can run without a page instance; both values pass through the clamping
            // setters, so they end up within the KeyboardDelayRange and KeyboardRepeatRange
            // bounds.
            SetRepeatDelay(1);
            SetRepeatRate(31);
        }

        /// <summary>
        /// Clamps into [MINIMUM, MAXIMUM] of KeyboardDelayRange before the call; UPDATEINIFILE |
        /// SENDCHANGE stores the setting in the user profile and broadcasts the change to other
        /// windows.
        /// </summary>
        private static void SetRepeatDelay(UInt32 nNewValue)
        {
            if (nNewValue < (uint)KeyboardDelayRange.MINIMUM)
            {
                nNewValue = (uint)KeyboardDelayRange.MINIMUM;
            }
            else if (nNewValue > (uint)KeyboardDelayRange.MAXIMUM)
            {
                nNewValue = (uint)KeyboardDelayRange.MAXIMUM;
            }
            SystemParametersInfo(KeyboardPerformanceMenuPage.SPI_SETKEYBOARDDELAY, nNewValue, 0, (uint)(SPIF.UPDATEINIFILE | SPIF.SENDCHANGE));
        }

        private static void SetRepeatRate(UInt32 nNewValue)
        {
            if (nNewValue < (uint)KeyboardRepeatRange.MINIMUM)
            {
                nNewValue = (uint)KeyboardRepeatRange.MINIMUM;
            }
            else if (nNewValue > (uint)KeyboardRepeatRange.MAXIMUM)
            {
                nNewValue = (uint)KeyboardRepeatRange.MAXIMUM;
            }
            SystemParametersInfo(KeyboardPerformanceMenuPage.SPI_SETKEYBOARDSPEED, nNewValue, 0, (uint)(SPIF.UPDATEINIFILE | SPIF.SENDCHANGE));
        }

        #endregion

        #region Non-Static "Firmware Set" Functions

        /// <summary>
        /// Sends the rate as its actual value, not the dial position; does nothing when hidCtrl is
        /// null.
        /// </summary>
        private void SetPollingRate(UInt32 nNewValue)
        {
            if (this.hidCtrl != null)
            {
                this.hidCtrl.SetKeyboardMousePerformance(CTHIDRpALibrary.SETGENERALCONTROL_Msg.SetKeyboard_PollingRate, nNewValue);
            }
        }

        #endregion

        #region Control Event

        private void csldrPolling_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Keeps ValueText holding the rate for the current position, e.g. position 2 gives the
            // POLL_500_HZ value; the completion handler parses this text to get what it sends.
            this.csldrPolling.ValueText = this.PollingRateMapDialUIToActualRate((int)this.csldrPolling.Value).ToString();

            // Avoid function call from harware, prevent miss update of last cursor/ last control status
            if (this.bPageReady==false)
            {
                return;
            }
        }
        private void csldrPolling_ValueChangeCompleted(object sender, EventArgs e)
        {
            Util.PrintDebug("***** csldrPolling_ValueChangeCompleted, bUpdateUI=" + this.bUpdateUI.ToString() + ", bPageReady=" + this.bPageReady.ToString());
            // Avoid function call from harware, prevent miss update of last cursor/ last control status
            if (this.bPageReady == false)
            {
                return;
            }
            if ((this.bUpdateUI == true))
            {
                return;
            }

            // Parses the text set by csldrPolling_ValueChanged, so the device receives the mapped
            // rate rather than the 0-3 position.
            UInt32 nNewValue = Convert.ToUInt32(this.csldrPolling.ValueText);
            this.SetPollingRate(nNewValue);
        }

        // mapping of the slider UI (value 0-3 to actual polling rate)
        private UInt32 PollingRateMapDialUIToActualRate(int nUIValue)
        {
            UInt32 nActualRate = 0;
            // Positions outside 0 to 3 fall through every case and return 0.
            switch (nUIValue)
            {
                case 0:
                    nActualRate = (UInt32)PollingRate.POLL_125_HZ;
                    break;
                case 1:
                    nActualRate = (UInt32)PollingRate.POLL_250_HZ;
                    break;
                case 2:
                    nActualRate = (UInt32)PollingRate.POLL_500_HZ;
                    break;
                case 3:
                    nActualRate = (UInt32)PollingRate.POLL_1000_HZ;
                    break;
            }

            return nActualRate;
        }

        // mapping of the actual polling rate to slider UI scale (value 0-3)
        private int PollingRateMapActualRateToDialUI(UInt32 nActualRate)
        {
            int nUIValue = 0;

            // Thresholds map any reading to a step: a rate between POLL_125_HZ and POLL_250_HZ
            // goes to 1, and anything above POLL_500_HZ, including values above POLL_1000_HZ, goes
            // to 3.
            if (nActualRate <= (UInt32)PollingRate.POLL_125_HZ)
            {
                nUIValue = 0;
            }
            else if (nActualRate <= (UInt32)PollingRate.POLL_250_HZ)
            {
                nUIValue = 1;
            }
            else if (nActualRate <= (UInt32)PollingRate.POLL_500_HZ)
            {
                nUIValue = 2;
            }
            else
            {
                nUIValue = 3;
            }

            return nUIValue;
        }

        private void csldrRepeatDelay_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // The text holds the slider position, not the Windows delay; the completion handler
            // inverts it.
            this.csldrRepeatDelay.ValueText = this.csldrRepeatDelay.Value.ToString();

            // Avoid function call from harware, prevent miss update of last cursor/ last control status
            if (this.bPageReady == false)
            {
                return;
            }
        }
        private void csldrRepeatDelay_ValueChangeCompleted(object sender, EventArgs e)
        {
            Util.PrintDebug("***** csldrRepeatDelay_ValueChangeCompleted, bUpdateUI=" + this.bUpdateUI.ToString() + ", bPageReady=" + this.bPageReady.ToString());
            // Avoid function call from harware, prevent miss update of last cursor/ last control status
            if (this.bPageReady == false)
            {
                return;
            }
            if ((this.bUpdateUI == true))
            {
                return;
            }

            // HorizontalContentAlignment doubles as the test box's state: Left means the user has
            // clicked into it, Center means the prompt is showing.
            if (this.tboxRepeatDelayNRatetest.HorizontalContentAlignment == HorizontalAlignment.Left)
            {
                // user accidentally touched the text
                // restore the initial message on txtRepeatDelayNRatetest
                this.InitTBoxRepeatDelayNRatetest();
            }
            UInt32 nNewValue = Convert.ToUInt32(this.csldrRepeatDelay.ValueText);
            // Inverts the position back to a Windows delay: the right end, position (MAXIMUM -
            // MINIMUM), writes MINIMUM, the shortest delay, and position 0 writes MAXIMUM.
            SetRepeatDelay((uint)KeyboardDelayRange.MAXIMUM - nNewValue);
        }

        private void csldrRepeatRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            this.csldrRepeatRate.ValueText = this.csldrRepeatRate.Value.ToString();

            // Avoid function call from harware, prevent miss update of last cursor/ last control status
            if (this.bPageReady == false)
            {
                return;
            }
        }
        private void csldrRepeatRate_ValueChangeCompleted(object sender, EventArgs e)
        {
            Util.PrintDebug("***** csldrRepeatRate_ValueChangeCompleted, bUpdateUI=" + this.bUpdateUI.ToString() + ", bPageReady=" + this.bPageReady.ToString());
            // Avoid function call from harware, prevent miss update of last cursor/ last control status
            if (this.bPageReady == false)
            {
                return;
            }
            if ((this.bUpdateUI == true))
            {
                return;
            }

            if (this.tboxRepeatDelayNRatetest.HorizontalContentAlignment == HorizontalAlignment.Left)
            {
                // user accidentally touched the text
                // restore the initial message on txtRepeatDelayNRatetest
                this.InitTBoxRepeatDelayNRatetest();
            }
            // Position p writes MINIMUM + p, so position 0 is the slowest rate and the slider's
            // Maximum writes KeyboardRepeatRange.MAXIMUM.
            SetRepeatRate((UInt32)KeyboardRepeatRange.MINIMUM + Convert.ToUInt32(this.csldrRepeatRate.ValueText));
        }
  
        // inform to click
        private void InitTBoxRepeatDelayNRatetest()
        {
            this.tboxRepeatDelayNRatetest.Text = MalcolmUtil.GetResourceString("resStrRepeatDelayNRateTest");
            this.tboxRepeatDelayNRatetest.HorizontalContentAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// On the first click after the prompt was shown, clears the prompt and switches to Left so
        /// the user can type to try the repeat settings; later clicks leave typed text alone.
        /// </summary>
        private void tboxRepeatDelayNRatetest_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.tboxRepeatDelayNRatetest.HorizontalContentAlignment != HorizontalAlignment.Left)
            {
                this.tboxRepeatDelayNRatetest.HorizontalContentAlignment = HorizontalAlignment.Left;
                this.tboxRepeatDelayNRatetest.Text = "";
            }
        }

        #endregion
    }
}
