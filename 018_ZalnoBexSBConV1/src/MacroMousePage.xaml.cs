/*
 * Shows and edits what each control on the mouse does on the device: factory behaviour, disabled,
 * a macro recording, a keystroke or another mouse function. Unless a firmware update is needed,
 * the constructor reads the macro on/off state, loads the recordings from a shared documents
 * folder and paints every control's assignment. Clicking a control on the picture or its radio
 * button runs SelectMouseCtrl, which stores it in crrMouseCtrl and fills the panel from the
 * device. The handlers then write to that control through hidCtrl and macrosMgr. Before changing
 * an assignment they check that some control would still show a left click.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using Talrerio.Platform.Devices;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using CTMacroMgr;
using Forms = System.Windows.Forms;
using ZalnoBex.SBConV1.ViewModels;
using GalaSoft.MvvmLight.Command;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroMousePage.xaml
    /// </summary>
    public partial class MacroMousePage : UserControl
    {
        /// <summary>
        /// Device access for the whole page: every read or write of an assignment, a macro buffer
        /// or the on/off state goes through it. The constructor keeps the instance it is given and
        /// does not create one.
        /// </summary>
        private HIDControl hidCtrl;
        /// <summary>
        /// Assigned only in InitMacroRecordings, so it stays null when the constructor skips
        /// loading because of a firmware update. It reads names, execution modes and loop counts
        /// out of the macro byte buffers that come from hidCtrl, and edits those buffers in place
        /// through ref parameters.
        /// </summary>
        private MacrosMgr macrosMgr;

        #region Variables for macro recordings
        /// <summary>
        /// The control the assignment panel acts on; -1 means none is selected. For -1 the enum's
        /// ToString gives "-1", so names such as "rb_-1" or "pBtn_-1" find no element, and the null
        /// checks in the highlight helpers absorb that.
        /// </summary>
        private CTMOUSE_ButtonIndex crrMouseCtrl = (CTMOUSE_ButtonIndex)(-1);
        /// <summary>
        /// Recordings shown in comboxMacroList, which is bound to it as ItemsSource. MacroRecorder
        /// receives it by ref, so the dialog works on this same collection, and the index the
        /// dialog hands back is used as an index into it.
        /// </summary>
        private ObservableCollection<MacRecords> MacrosList = new ObservableCollection<MacRecords>();
        /// <summary>
        /// Passed to GetMacrosMgr, to MacroRecorder and to the MacrosUtil calls that format key
        /// sequences and convert between virtual keys and display characters.
        /// </summary>
        private uint uiPID = 0x3127;
        /// <summary>
        /// Filled in by InitMacroRecordings and handed to MacroRecorder; it stays empty when the
        /// constructor skips loading.
        /// </summary>
        public String UserMacrosPath = "";                                      // Place to save and load mac files
        /// <summary>
        /// False while the code itself sets the macro combo or the repeat controls from device
        /// state. sel_comboxMacroList and click_btnRepetition then return early, so showing an
        /// assignment does not write it back to the device.
        /// </summary>
        private bool bManualSelection = true;
        /// <summary>
        /// Combo indexes of the previous and current recording. sel_comboxMacroList moves the
        /// current one into the previous one before applying a choice, so that a declined empty
        /// recording can put the earlier selection back.
        /// </summary>
        private int iPrevMacro = -1;
        private int iCurrMacro = -1;
        /// <summary>
        /// Cleared by OnAppShuttingDown when the application exits; click_OpenRecorder checks it
        /// after the modal recorder closes, before touching the combo.
        /// </summary>
        private bool bAppRunning = true;

        /// <summary>
        /// Range for the repetition count typed by the user. The device stores the count minus one
        /// as the loop number, so 1 to 255 plays become 0 to 254 loops.
        /// </summary>
        public const uint MIN_PLAY_TIME = 1;
        public const uint MAX_PLAY_TIME = 255;

        #endregion

        #region Constructor, Destructor
        /// <summary>
        /// InitializeComponent has to run first, because every later step reads or sets a named
        /// element from the XAML.
        /// </summary>
        public MacroMousePage(HIDControl hidCtrlTemp)
        {
            InitializeComponent();
            hidCtrl = hidCtrlTemp;
            if (hidCtrl != null) { }

            // Subscribes to the application's Exit event so bAppRunning turns false during
            // shutdown.
            Application.Current.Exit += new ExitEventHandler(
                (sender, args) => { OnAppShuttingDown(sender, args); }
            );

            // The two titles are shown in capitals whatever case their XAML content uses.
            lblTitle.Content = lblTitle.Content.ToString().ToUpper();
            lbAssignment.Content = lbAssignment.Content.ToString().ToUpper();

            // The tooltip is built from the constants and reads "[1~255]", so changing the
            // constants updates the hint.
            textbox_Repetition.ToolTip = "[" + MIN_PLAY_TIME + "~" + MAX_PLAY_TIME + "]";

            // When the device needs a firmware update nothing is read from it: the controls are
            // disabled, recordings and assignments are not loaded, and macrosMgr stays null.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                EnableAllControls(false);
            }
            else
            {
                // Get Macro on/off initial state
                bool macroOnOff = hidCtrl.GetMacroOnOff();
                // The checkbox caption follows the device state with the same On/Off resource
                // strings that click_cbMacroOnOff uses.
                cbMacroOnOff.IsChecked = macroOnOff;
                cbMacroOnOff.Content = macroOnOff ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
                // Publishes the state to the view model under the same key that click_cbMacroOnOff
                // uses. InitMacroRecordings has to run before LoadButtonAssignments, because it
                // creates macrosMgr, which LoadButtonAssignments needs for macro names.
                SBConV1ViewModel.UpdateMaroState("Cody", macroOnOff);

                // Find user's macros
                InitMacroRecordings();

                // Load Button Assignments
                LoadButtonAssignments();
            }

        }

        ~MacroMousePage()
        {
            this.CleanUp();
        }
        #endregion

        public void CleanUp()
        {
        }

        #region Customed Functions

        /// <summary>
        /// Called by the constructor with false when a firmware update is needed. It greys out the
        /// on/off switch, every mode button, both repeat buttons and the recorder button.
        /// </summary>
        private void EnableAllControls(bool bEnable)
        {
            cbMacroOnOff.IsEnabled = bEnable;
            btnNone.IsEnabled = bEnable;
            btnRecordings.IsEnabled = bEnable;
            btnKeyboard.IsEnabled = bEnable;
            btnMouse.IsEnabled = bEnable;
            btnDisable.IsEnabled = bEnable;
            btnOpenRecorder.IsEnabled = bEnable;
            btnRepeatNx.IsEnabled = bEnable;
            btnRepeatForever.IsEnabled = bEnable;
        }

        /// <summary>
        /// Paints the label and fill of every mouse control from the device. For each control it
        /// reads the function id with its four data words and finds the label named "tb_" plus the
        /// enum name. It writes text for that function and colours the "pBtn_" path as disabled or
        /// assigned.
        /// </summary>
        public void LoadButtonAssignments()
        {
            // Iterates enum values from Left to WheelUp inclusive. The left-click checks in the
            // handlers walk the same range, so the range has to cover every control that has a tb_
            // label.
            for (CTMOUSE_ButtonIndex curMouseCtrl = CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left; curMouseCtrl <= CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp; curMouseCtrl++)
            {
                // Get Mouse Control Key assignment settings 
                CTKEYANDBUTTON_FunctionId func = (CTKEYANDBUTTON_FunctionId)(-1);
                uint    uiData1 = 0, uiData2 = 0, uiData3 = 0, uiData4 = 0;
                // The meaning of the data words depends on func. For a keystroke they are the
                // modifier bitmask and key index written by KeyAssignment_tbPreviewKeyUp; for a
                // mouse function the first word is a button bit; for the wheel it is a direction.
                hidCtrl.GetMacroKeyAssignment((uint)curMouseCtrl, ref func, ref uiData1, ref uiData2, ref uiData3, ref uiData4); 
                bool assigned = false;
                TextBlock tbAssignment = (TextBlock)this.FindName("tb_" + curMouseCtrl.ToString());			//ex: ToString(): "CTMOUSE_ButtonIndex_WheelDown"

                switch (func)
                {
                    // A disabled control gets the KeyDisabled fill here and is not counted as
                    // assigned, so the assigned fill below is not laid over it.
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Disabled:
                        tbAssignment.Text = MalcolmUtil.GetResourceString("resStrDisabled");
                        Path pBtn_disabled = (Path)this.FindName("pBtn_" + curMouseCtrl.ToString());
                        if (pBtn_disabled != null)
                        {
                            pBtn_disabled.Fill = this.FindResource("KeyDisabled") as SolidColorBrush;
                        }
                        break;

                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Macro:
                        // The macro's name comes from the buffer held for this control, not from
                        // the recordings folder, so the label does not depend on which files are
                        // on disk.
                        byte[] aucMacroBufferTemp = hidCtrl.GetMacroBuffer((uint)curMouseCtrl);
                        string strMacroNameTemp = macrosMgr.GetMacroName(aucMacroBufferTemp);
                        string strFinalTemp = MalcolmUtil.GetResourceString("resStrMacroRecording") + ": " + strMacroNameTemp;
                        tbAssignment.Text = strFinalTemp;
                        assigned = true;
                        break;

                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Keystroke:
                        // Turns the stored modifier bitmask and key index back into display text.
                        // When the keystroke handler on this page wrote the assignment, uiData3
                        // and uiData4 hold 0xFFFFFFFF.
                        string strKeySequence = MacrosUtil.FormatKeySequence(uiData1, uiData2, uiData3, uiData4, uiPID);
                        tbAssignment.Text = strKeySequence;
                        assigned = true;
                        break;

                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Mouse:
                        // The bits match GetMouseBitmaskFromMouseCtrl: 0x01 left, 0x02 right, 0x04
                        // middle, 0x08 back, 0x10 forward. Any other value leaves the existing
                        // text in place, but the control is still coloured as assigned.
                        if (uiData1 == 0x01)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrLeftClick");
                        else if (uiData1 == 0x02)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrRightClick");
                        else if (uiData1 == 0x04)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrMiddleClick");
                        else if (uiData1 == 0x08)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrBack");
                        else if (uiData1 == 0x10)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrForward");
                        assigned = true;
                        break;

                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_MouseWheel:
                        // The wheel direction is a value, not a bit: 0 scrolls up and 1 scrolls
                        // down, as GetMouseBitmaskFromMouseCtrl writes them.
                        if (uiData1 == 0)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrScrollUp");
                        else if (uiData1 == 1)
                            tbAssignment.Text = MalcolmUtil.GetResourceString("resStrScrollDown");
                        assigned = true;
                        break;

                    // All four ids show the same DPI cycle label.
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_DPI:
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_DPIP:
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_DPIM:
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Reserved6:
                        tbAssignment.Text = MalcolmUtil.GetResourceString("resStrDpiCycle");
                        assigned = true;
                        break;

                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_MouseLimit:
                        tbAssignment.Text = MalcolmUtil.GetResourceString("resStrSniper");
                        assigned = true;
                        break;
                }

                // Function ids with no case above, Factory among them, leave both the label text
                // and the fill as the XAML or an earlier call set them.
                if (assigned)
                {
                    Path pBtn_assigned = (Path)this.FindName("pBtn_" + curMouseCtrl.ToString());
                    if (pBtn_assigned != null)
                    {
                        pBtn_assigned.Fill = this.FindResource("KeyAssigned") as SolidColorBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the recordings folder path and creates the folder if needed. It then gets
        /// macrosMgr for the device and lists every .mac file in the folder as a MacRecords entry
        /// for the combo.
        /// </summary>
        private void InitMacroRecordings()
        {
            // We use the same API as MacroKeyboardPage, who only has a keyboard
            String path = "Talrerio\\" + ZalnoBex.SBConV1.Library.ProductInfo.GetAppDataFolderName() + "\\macros\\USB_VID_041E_PID_3127";

            // The Create option makes GetFolderPath create the shared documents folder if it is
            // missing; the subfolder itself is created just below.
            UserMacrosPath = System.IO.Path.Combine(System.Environment.GetFolderPath(
                                            System.Environment.SpecialFolder.CommonDocuments,
                                            System.Environment.SpecialFolderOption.Create), path);

            if (System.IO.Directory.Exists(UserMacrosPath) == false)
            {
                System.IO.Directory.CreateDirectory(UserMacrosPath);
            }

            // Obtained from the HIDDeviceManager singleton with the device handle held by hidCtrl.
            // Every later call for a macro name, mode or loop count on this page uses this
            // instance.
            macrosMgr = HIDDeviceManager.Instance.GetMacrosMgr(0x041E, uiPID, hidCtrl.HIDCtrl, false);

            try
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(UserMacrosPath);

                // Only the top level of the folder is searched, and each file is read for the name
                // stored in it.
                foreach (System.IO.FileInfo fileInfo in di.GetFiles("*.mac"))
                {
                    // Get the recording name
                    string strRecordingName = macrosMgr.GetMacroName(fileInfo.FullName);
                    // A file whose stored name is null or empty is listed under its file name
                    // without extension; for example, a file "Combo.mac" with no stored name is
                    // listed as "Combo".
                    if (string.IsNullOrEmpty(strRecordingName))
                    {
                        strRecordingName = System.IO.Path.GetFileNameWithoutExtension(fileInfo.FullName);
                    }
                    MacrosList.Add(new MacRecords(strRecordingName, fileInfo.FullName));
                }

                // The source is set only after the loop, so an exception while reading the folder
                // or any file leaves the combo without items; the catch below discards the
                // exception.
                comboxMacroList.ItemsSource = MacrosList;
            }
            catch (Exception exception) { }
        }

        private void MacroMousePg_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Marks a control as selected: checks its radio button and strokes its button and leg
        /// paths with KeySelected. Elements that do not exist, as for the -1 sentinel, are skipped.
        /// </summary>
        void HiglightButton(CTMOUSE_ButtonIndex nButtonID)
        {
            String strCaption = nButtonID.ToString();
            RadioButton rb = (RadioButton)this.FindName("rb_" + strCaption);
            if (rb != null)
                rb.IsChecked = true;

            Path pBtn = (Path)this.FindName("pBtn_" + strCaption);
            Path pLeg = (Path)this.FindName("pLeg_" + strCaption);
            if (pBtn != null) pBtn.Stroke = this.FindResource("KeySelected") as SolidColorBrush;
            if (pLeg != null) pLeg.Stroke = this.FindResource("KeySelected") as SolidColorBrush;
        }

        /// <summary>
        /// Reverses HiglightButton: unchecks the radio button, removes the button outline and gives
        /// the leg its KeyBorderLine colour back. Called with -1 when nothing was selected, it
        /// changes nothing.
        /// </summary>
        void UnHiglightButton(CTMOUSE_ButtonIndex nButtonID)
        {
            String strCaption = nButtonID.ToString();
            RadioButton rb = (RadioButton)this.FindName("rb_" + strCaption);
            if (rb != null)
                rb.IsChecked = false;

            Path pBtn = (Path)this.FindName("pBtn_" + strCaption);
            Path pLeg = (Path)this.FindName("pLeg_" + strCaption);
            if (pBtn != null) pBtn.Stroke       = Brushes.Transparent;             // No division line
            if (pLeg != null) pLeg.Stroke       = this.FindResource("KeyBorderLine") as SolidColorBrush;
        }

        /// <summary>
        /// Get me the bitmask for a mouse control
        /// </summary>
        private uint GetMouseBitmaskFromMouseCtrl(CTMOUSE_ButtonIndex mb)
        {
            // Gives the data word for SetMacroKeyAssignment. The five buttons are single bits for
            // the Mouse function, and the two wheel values are directions for the MouseWheel
            // function. WheelDown and Left both give 0x01, so only the function id tells them
            // apart. Dpi, Sniper and -1 give 0.
            switch (mb)
            {
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left:
                    return 0x01;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Right:
                    return 0x02;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Middle:
                    return 0x04;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Back:
                    return 0x08;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Forward:
                    return 0x10;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp:
                    return 0x00;        // Refer to Interface Definition.doc
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelDown:
                    return 0x01;        // Refer to Interface Definition.doc
                default:
                    return 0;
            }
        }

        private string GetMouseFunctionFromMouseCtrl(CTMOUSE_ButtonIndex mb)
        {
            // Gives the label for a combo choice in sel_comboxMouseButton. Each control maps to
            // the same text RestoreMouseControl puts on it, and values outside the listed ones
            // give an empty string.
            switch (mb)
            {
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left:
                    return MalcolmUtil.GetResourceString("resStrLeftClick");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Right:
                    return MalcolmUtil.GetResourceString("resStrRightClick");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Middle:
                    return MalcolmUtil.GetResourceString("resStrMiddleClick");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Back:
                    return MalcolmUtil.GetResourceString("resStrBack");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Forward:
                    return MalcolmUtil.GetResourceString("resStrForward");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Dpi:
                    return MalcolmUtil.GetResourceString("resStrDpiCycle");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Sniper:
                    return MalcolmUtil.GetResourceString("resStrSniper");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp:
                    return MalcolmUtil.GetResourceString("resStrScrollUp");
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelDown:
                    return MalcolmUtil.GetResourceString("resStrScrollDown");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Get me the CTMOUSE_ButtonIndex enum value from a bitmask
        /// </summary>
        private CTMOUSE_ButtonIndex GetMouseCtrlFromBitmask(uint dwMask)
        {
            // Reverses GetMouseBitmaskFromMouseCtrl for the five button bits, and SelectMouseCtrl
            // uses the result directly as a combo index. Any other value, including a combination
            // such as 0x03, gives Left.
            switch (dwMask)
            {
                case 0x01:
                    return CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left;
                case 0x02:
                    return CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Right;
                case 0x04:
                    return CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Middle;
                case 0x08:
                    return CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Back;
                case 0x10:
                    return CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Forward;
                default:
                    return CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left;
            }
        }

        private void RestoreMouseControl(CTMOUSE_ButtonIndex mb)
        {
            // Shows a control's default label, the text of its own function, and clears the fill
            // so it looks unassigned. The -1 sentinel, or any other unlisted value, returns before
            // the fill is touched.
            switch (mb)
            {
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left:
                    tb_CTMOUSE_ButtonIndex_Left.Text        = MalcolmUtil.GetResourceString("resStrLeftClick");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Right:
                    tb_CTMOUSE_ButtonIndex_Right.Text       = MalcolmUtil.GetResourceString("resStrRightClick");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Middle:
                    tb_CTMOUSE_ButtonIndex_Middle.Text      = MalcolmUtil.GetResourceString("resStrMiddleClick");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Back:
                    tb_CTMOUSE_ButtonIndex_Back.Text        = MalcolmUtil.GetResourceString("resStrBack");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Forward:
                    tb_CTMOUSE_ButtonIndex_Forward.Text     = MalcolmUtil.GetResourceString("resStrForward");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Dpi:
                    tb_CTMOUSE_ButtonIndex_Dpi.Text         = MalcolmUtil.GetResourceString("resStrDpiCycle");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Sniper:
                    tb_CTMOUSE_ButtonIndex_Sniper.Text      = MalcolmUtil.GetResourceString("resStrSniper");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelDown:
                    tb_CTMOUSE_ButtonIndex_WheelDown.Text   = MalcolmUtil.GetResourceString("resStrScrollDown");
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp:
                    tb_CTMOUSE_ButtonIndex_WheelUp.Text     = MalcolmUtil.GetResourceString("resStrScrollUp");
                    break;
                default:
                    return;
            }

            // Clearing the fill to Transparent is what makes a restored control look unassigned
            // next to the KeyAssigned and KeyDisabled colours.
            Path pBtn = (Path)this.FindName("pBtn_" + mb.ToString());
            if (pBtn != null) pBtn.Fill = System.Windows.Media.Brushes.Transparent;

        }

        private void DisableMouseControl(CTMOUSE_ButtonIndex mb)
        {
            // Shows the disabled label and a gray fill. Both elements are looked up by name, so an
            // unknown control changes nothing.
            TextBlock tb = (TextBlock)this.FindName("tb_" + mb.ToString());
            if (tb != null) tb.Text = MalcolmUtil.GetResourceString("resStrDisabled");

            Path pBtn = (Path)this.FindName("pBtn_" + mb.ToString());
            if (pBtn != null) pBtn.Fill = System.Windows.Media.Brushes.Gray;
        }

        private void AssignMouseControl(CTMOUSE_ButtonIndex mb, bool fDefault, string strAssignment)
        {
            // With fDefault the control is shown as unassigned even though a function was written
            // to the device. sel_comboxMouseButton passes true when a control is given its own
            // function, for example Right set to right click.
            if (fDefault)
            {
                RestoreMouseControl(mb);
                return;
            }
            
            switch (mb)
            {
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left:
                    tb_CTMOUSE_ButtonIndex_Left.Text    = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Right:
                    tb_CTMOUSE_ButtonIndex_Right.Text   = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Middle:
                    tb_CTMOUSE_ButtonIndex_Middle.Text  = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Back:
                    tb_CTMOUSE_ButtonIndex_Back.Text    = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Forward:
                    tb_CTMOUSE_ButtonIndex_Forward.Text = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Dpi:
                    tb_CTMOUSE_ButtonIndex_Dpi.Text     = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Sniper:
                    tb_CTMOUSE_ButtonIndex_Sniper.Text  = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelDown:
                    tb_CTMOUSE_ButtonIndex_WheelDown.Text = strAssignment;
                    break;
                case CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp:
                    tb_CTMOUSE_ButtonIndex_WheelUp.Text = strAssignment;
                    break;
                default:
                    return;
            }

            // This is reached only for the listed controls, because the default case returns
            // first.
            Path pBtn = (Path)this.FindName("pBtn_" + mb.ToString());
            if (pBtn != null) pBtn.Fill = this.FindResource("KeyAssigned") as SolidColorBrush;

        }
        #endregion

        #region Event Functions

        #region Button event handling

        
        /// <summary>
        /// Resets the selected control to its factory function on the device and restores its
        /// default look, unless that would leave no control showing left click.
        /// </summary>
        private void click_btnNone(object sender, RoutedEventArgs e)
        {
            // The check is skipped for the Left control, because restoring it puts the left-click
            // text back on its label.
            if (crrMouseCtrl != CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left)
            {
                TextBlock tb = (TextBlock)this.FindName("tb_" + crrMouseCtrl.ToString());
                
                bool fFound = false;
                // Labels are compared by text. If this control shows left click and no other
                // control's label does, the change is refused. The other assignment handlers
                // repeat the same guard.
                if (tb.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
                {
                    for (CTMOUSE_ButtonIndex mb = CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left; mb <= CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp; mb++)
                    {
                        if (mb == crrMouseCtrl) continue;
                        TextBlock tbCompare = (TextBlock)this.FindName("tb_" + mb.ToString());
                        if (tbCompare.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
                        {
                            fFound = true;
                            break;
                        }
                    }

                    if (!fFound)
                    {
                        // Otherwise, the button can not be clicked
                        MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrErrNoOtherLeftClick"), MalcolmUtil.AppName, MessageBoxButton.OK, MessageBoxResult.None);
                        // On refusal the panel switches back to Mouse with the first entry, left
                        // click, matching what the control's label still shows.
                        btnMouse.IsChecked = true;
                        comboxMouseButton.SelectedIndex = 0;            // Left click, but no OnChange will be triggered by this virtual click
                        return;
                    }
                }
            }
            
            // Factory with zero data hands the control back to its built-in behaviour.
            hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Factory, 0, 0, 0, 0);
            RestoreMouseControl(crrMouseCtrl);
            // The other inputs are cleared so the panel shows only the None mode; at index -1 both
            // combo handlers return at once.
            comboxMacroList.SelectedIndex = -1;
            tboxHotkey.Text = "";
            comboxMouseButton.SelectedIndex = -1;
        }

        private void click_btnRecordings(object sender, RoutedEventArgs e)
        {
        }

        private void click_btnKeyboard(object sender, RoutedEventArgs e)
        {
            // Focus the hotkey text box
            this.tboxHotkey.Focus();
        }

        private void click_btnMouse(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Writes Disabled for the selected control. Unlike in click_btnNone, the left-click check
        /// also runs for the Left control, because disabling it would replace its left-click label.
        /// </summary>
        private void click_btnDisable(object sender, RoutedEventArgs e)
        {
            TextBlock tb = (TextBlock)this.FindName("tb_" + crrMouseCtrl.ToString());

            bool fFound = false;
            if (tb.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0) {
                for (CTMOUSE_ButtonIndex mb = CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left; mb <= CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp; mb++) {
                    if (mb == crrMouseCtrl) continue;
                    TextBlock tbCompare = (TextBlock)this.FindName("tb_" + mb.ToString());
                    if (tbCompare.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0) {
                        fFound = true;
                        break;
                    }
                }

                if (!fFound) {
                    // Otherwise, the button can not be clicked
                    MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrErrNoOtherLeftClick"), MalcolmUtil.AppName, MessageBoxButton.OK, MessageBoxResult.None);
                    btnMouse.IsChecked = true;
                    comboxMouseButton.SelectedIndex = 0;            // Left click, but no OnChange will be triggered by this virtual click
                    tboxHotkey.Text = "";
                    // Also resets fProcessing, which KeyAssignment_tbPreviewKeyUp uses to ignore
                    // key-up events that arrive while it runs.
                    fProcessing = false;
                    return;
                }
            }

            // The control is then shown as disabled, and every other input is cleared as it is for
            // None.
            hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Disabled, 0, 0, 0, 0);
            DisableMouseControl(crrMouseCtrl);
            comboxMacroList.SelectedIndex = -1;
            tboxHotkey.Text = "";		                                            //pass an empty textbox!
            comboxMouseButton.SelectedIndex = -1;
        }

        #region Functions for managing hotkey assignment

        // These variables are used to guarantee that only once 
        // assignment is made for hotkey text box. 
        // Otherwise, hotkey could be set twice, due to the 
        // complex events in text box.
        private bool fProcessing = false;
        #endregion

        /// <summary>
        /// Turns the keys being pressed into display text in tboxHotkey without writing to the
        /// device. KeyAssignment_tbPreviewKeyUp later parses this text back and writes it.
        /// </summary>
        private void KeyAssignment_tbPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox)) return;

            // Marking the event handled keeps the pressed key from being typed into the box, so
            // the box holds only the text this method sets.
            e.Handled = true;

            // Follow MSDN on how to get right Key character
            Key keyObj = e.Key;
            if (e.Key == Key.System)
                keyObj = e.SystemKey;

            if (e.Key == Key.DeadCharProcessed)
                keyObj = e.DeadCharProcessedKey;


            // These flags only order the text: Alt 0x01, Ctrl 0x02, Shift 0x04, Win 0x08. The
            // device bitmask built in the key-up handler uses different bits.
            uint dwVirKeyBitmask = 0;
            uint dwVirKeyIdx = 0;

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                dwVirKeyBitmask |= 0x02;

            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                dwVirKeyBitmask |= 0x04;

            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                dwVirKeyBitmask |= 0x01;

            // Either Windows key counts, tested by its current state.
            if (Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin))
                dwVirKeyBitmask |= 0x08;

            // A modifier key pressed on its own gives no key index, so holding only Ctrl, for
            // example, shows just the Ctrl text. Any other key uses its WPF Key value.
            if (keyObj != Key.LeftShift && keyObj != Key.RightShift &&
                keyObj != Key.LeftCtrl && keyObj != Key.RightCtrl &&
                keyObj != Key.LeftAlt && keyObj != Key.RightAlt &&
                keyObj != Key.LWin && keyObj != Key.RWin)
            {
                dwVirKeyIdx = (uint)keyObj;
            }
            else
            {
                dwVirKeyIdx = 0;
            }

            // With no key and no modifier, the box is emptied.
            if (dwVirKeyIdx == 0 && dwVirKeyBitmask == 0)
            {
                tboxHotkey.Text = "";
                return;
            }

            // Parts are joined with " + " in a fixed order: Ctrl, Shift, Alt, Win, then the key.
            // For example, Shift and Alt with A give the Shift text + " + " + the Alt text + " + "
            // + the character for A.
            String strHotkeyString = "";

            if ((dwVirKeyBitmask & 0x02) != 0)
            {
                strHotkeyString = MalcolmUtil.GetResourceString("resStrKeyCtrl");
            }

            if ((dwVirKeyBitmask & 0x04) != 0)
            {
                if (string.IsNullOrEmpty(strHotkeyString))
                {
                    strHotkeyString = MalcolmUtil.GetResourceString("resStrKeyShift");
                }
                else
                {
                    strHotkeyString = strHotkeyString + " + " + MalcolmUtil.GetResourceString("resStrKeyShift");
                }
            }

            if ((dwVirKeyBitmask & 0x01) != 0)
            {
                // False if string is null or empty. true if it contains at least one character.
                if (string.IsNullOrEmpty(strHotkeyString))
                {
                    strHotkeyString = MalcolmUtil.GetResourceString("resStrKeyAlt");
                }
                else
                {
                    strHotkeyString = strHotkeyString + " + " + MalcolmUtil.GetResourceString("resStrKeyAlt");
                }
            }

            if ((dwVirKeyBitmask & 0x08) != 0)
            {
                // False if string is null or empty. true if it contains at least one character.
                if (string.IsNullOrEmpty(strHotkeyString))
                {
                    strHotkeyString = "Win";
                }
                else
                {
                    strHotkeyString = strHotkeyString + " + " + "Win";
                }
            }

            if (dwVirKeyIdx != 0)
            { 
                if (string.IsNullOrEmpty(strHotkeyString))
                {
                    // The character shown for the key depends on the current input language, so
                    // the same key can show different text under another keyboard layout.
                    strHotkeyString = MacrosUtil.GetCharFromVirtualKey(keyObj, uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name);
                }
                else
                {
                    strHotkeyString = strHotkeyString + " + " + MacrosUtil.GetCharFromVirtualKey(keyObj, uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name);
                }
            }

            tboxHotkey.Text = strHotkeyString;
        }

        /// <summary>
        /// When a key is released, it passes the left-click guard, parses tboxHotkey back into a
        /// modifier bitmask and key index, and writes a Keystroke assignment for the selected
        /// control.
        /// </summary>
        private void KeyAssignment_tbPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox)) return;

            // fProcessing stays true while this method runs, so a key-up that arrives during the
            // modal message box below returns at once instead of assigning a second time.
            if (fProcessing)
                return;

            fProcessing = true;

            // Same left-click guard as the other assignment handlers.
            TextBlock tb = (TextBlock)this.FindName("tb_" + crrMouseCtrl.ToString());

            bool fFound = false;
            if (tb.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
            {
                for (CTMOUSE_ButtonIndex mb = CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left; mb <= CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp; mb++)
                {
                    if (mb == crrMouseCtrl) continue;
                    TextBlock tbCompare = (TextBlock)this.FindName("tb_" + mb.ToString());
                    if (tbCompare.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
                    {
                        fFound = true;
                        break;
                    }
                }

                if (!fFound)
                {
                    // Otherwise, the button can not be clicked
                    MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrErrNoOtherLeftClick"), MalcolmUtil.AppName, MessageBoxButton.OK, MessageBoxResult.None);
                    btnMouse.IsChecked = true;
                    comboxMouseButton.SelectedIndex = 0;            // Left click, but no OnChange will be triggered by this virtual click
                    tboxHotkey.Text = "";
					fProcessing = false;
                    return;
                }
            }

            // The text is taken apart by removing each known part. For example, the Ctrl text + "
            // + " + the Shift text + " + " + "A" gives bitmask 1 | 2 = 3 and leaves " +  + A",
            // which the " + " removal below turns into "A".
            String strHotkeyString = tboxHotkey.Text;
            uint dwBitmask = 0;

            // The device bits are Ctrl 1, Shift 2, Alt 4, Win 8, unlike the display bits in the
            // key-down handler. Matching is done on resource text, so these strings have to be the
            // same ones that handler inserted.
            if (strHotkeyString.Contains(MalcolmUtil.GetResourceString("resStrKeyCtrl")))
            {
                dwBitmask |= 1;
                strHotkeyString = strHotkeyString.Replace(MalcolmUtil.GetResourceString("resStrKeyCtrl"), "");


            }
            if (strHotkeyString.Contains(MalcolmUtil.GetResourceString("resStrKeyShift")))
            {
				//bitmask is  "Shift" which is bit1 = 0x02 for CTKeyBoard MACRO, Bit0 is CTRL and Bit2 is ALT		   
                dwBitmask |= 2;
                strHotkeyString = strHotkeyString.Replace(MalcolmUtil.GetResourceString("resStrKeyShift"), "");
            }
            if (strHotkeyString.Contains(MalcolmUtil.GetResourceString("resStrKeyAlt")))
            {
                dwBitmask |= 4;
                strHotkeyString = strHotkeyString.Replace(MalcolmUtil.GetResourceString("resStrKeyAlt"), "");
            }
            if (strHotkeyString.Contains("Win"))
            {
                dwBitmask |= 8;
                strHotkeyString = strHotkeyString.Replace("Win", "");
            }

            // Remove the spaces
            strHotkeyString = strHotkeyString.Replace(" + ", "");

            // Maps the remaining display character back to a key name for the current input
            // language, the reverse of GetCharFromVirtualKey.
            strHotkeyString = MacrosUtil.GetKeyNameFromDisplayChar(strHotkeyString, uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name);

            try
            {
                CTKEYBOARD_KeyIndex keyIdx = (CTKEYBOARD_KeyIndex)(-1);
                // When only modifiers were held, the key index comes from the modifier bitmask
                // alone.
                if (!string.IsNullOrEmpty(strHotkeyString.Trim()))
                {
                    // A name with no matching CTKEYBOARD_KeyIndex member makes Enum.Parse throw;
                    // the empty catch then skips both the device write and the label update.
                    keyIdx = (CTKEYBOARD_KeyIndex)Enum.Parse(typeof(CTKEYBOARD_KeyIndex), "CTKEYBOARD_KeyIndex_" + strHotkeyString.Trim());
                }
                else
                {
                    keyIdx = MacrosUtil.GetKeyIndexFromBitmask(dwBitmask);
                }
                
                
                // A keystroke assignment carries the bitmask and the key index; the last two words
                // are 0xFFFFFFFF.
                hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Keystroke, dwBitmask, (uint)keyIdx, 0xFFFFFFFF, 0xFFFFFFFF);
                // The label shows the display text from the box, not the parsed key name.
                AssignMouseControl(crrMouseCtrl, false, tboxHotkey.Text);
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not parsing succeeded, and clears the other two inputs.
                comboxMacroList.SelectedIndex = -1;
                comboxMouseButton.SelectedIndex = -1;
            }
            e.Handled = true;
			fProcessing = false;
        }

        private void KeyAssignment_tbLostFocus(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Functions for Hotkey assignment
        // uses textbox_Repetition
        private void click_btnRepetition(object sender, RoutedEventArgs e)
        {
            uint n = 0;
            // For the count button the typed text is cleaned first. Spaces are removed, anything
            // that is not a number or is 0 becomes 1, and values above 255 become 255; for
            // example, " 300" turns into 255.
            if ((sender as RadioButton) == btnRepeatNx)
            {
                textbox_Repetition.Text = textbox_Repetition.Text.Replace(" ", "");//Empty;
                
                if (!uint.TryParse(textbox_Repetition.Text, out n))
                {
                    textbox_Repetition.Text = 1.ToString();
                    n = 1;
                }
                if (n < 1)
                {
                    textbox_Repetition.Text = 1.ToString();
                    n = 1;
                }
                if (n > MAX_PLAY_TIME)
                {
                    textbox_Repetition.Text = MAX_PLAY_TIME.ToString();
                    n = MAX_PLAY_TIME;
                }
            }

            // Nothing is written when no recording is selected or when the code itself is setting
            // the controls. The clean-up above runs first, so the box is corrected either way.
            if ((comboxMacroList.SelectedIndex == -1) || (!bManualSelection))       // Not user defined, equals to View Change
                return;

            try
            {
                // The buffer is read from the device, changed in place by macrosMgr and written
                // back; any exception on the way is swallowed by the empty catch.
                byte[] aucMacroBuffer = hidCtrl.GetMacroBuffer((uint)crrMouseCtrl);

                if ((sender as RadioButton) == btnRepeatForever)
                {
                    macrosMgr.SetExecutionMode(ref aucMacroBuffer, CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_INFINITE);
                    hidCtrl.SetMacroBuffer((uint)crrMouseCtrl, aucMacroBuffer);
                }
                else if ((sender as RadioButton) == btnRepeatNx)
                {
                    macrosMgr.SetExecutionMode(ref aucMacroBuffer, CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_LOOP);
                    // The loop count is plays minus one, so 3 plays store 2, and SelectMouseCtrl
                    // adds the one back for display. For the forever button n stays 0 and is not
                    // used.
                    macrosMgr.SetNumLoop(ref aucMacroBuffer, n - 1);      // Original variable is bMacroPlayCount
                    hidCtrl.SetMacroBuffer((uint)crrMouseCtrl, aucMacroBuffer);
                }
            }
            catch { }

        }

        // uses textbox_Repetition
        private void lostfoc_texboxRepetition(object sender, RoutedEventArgs e)
        {
            // Runs on focus loss and, with null args, on Return. It clears keyboard focus first,
            // cleans the count the same way click_btnRepetition does, and stores it as the loop
            // count of the selected control's macro.
            System.Windows.Input.Keyboard.ClearFocus();

            uint n = 0;
            textbox_Repetition.Text = textbox_Repetition.Text.Replace(" ", ""); //Empty;//Remove blank space  
            if (!uint.TryParse(textbox_Repetition.Text, out n))
            {
                textbox_Repetition.Text = 1.ToString();
                n = 1;
            }
            if (n < 1)
            {
                textbox_Repetition.Text = 1.ToString();
                n = 1;
            }
            if (n > MAX_PLAY_TIME)
            {
                textbox_Repetition.Text = MAX_PLAY_TIME.ToString();
                n = MAX_PLAY_TIME;
            }

            // Without a selected recording, only the text is corrected.
            if (comboxMacroList.SelectedIndex == -1)
                return;

            try
            {
                byte[] aucMacroBuffer = hidCtrl.GetMacroBuffer((uint)crrMouseCtrl);
                // Only the loop count changes here; the execution mode chosen with the repeat
                // buttons is kept.
                macrosMgr.SetNumLoop(ref aucMacroBuffer, n - 1);      // Original variable is bMacroPlayCount
                hidCtrl.SetMacroBuffer((uint)crrMouseCtrl, aucMacroBuffer);
            }
            catch { }
        }

        private void keydown_texboxRepetition(object sender, KeyEventArgs e)
        {
            if (e == null) return;
            
            // Return applies the count at once through the focus-loss handler, which also takes
            // focus away from the box.
            if (e.Key == Key.Return)
            {
                lostfoc_texboxRepetition(sender, null);
            }
        }

        #endregion

        #region Function for opening macro recorder
        private void click_OpenRecorder(object sender, RoutedEventArgs e)
        {
            // The recorder gets the shared macrosMgr, the folder path and the recordings list. It
            // opens over the main window and is set up for a mouse device.
            MacroRecorder dlgRecorder = new MacroRecorder(macrosMgr, uiPID, UserMacrosPath, ref MacrosList);

			dlgRecorder.Owner = Application.Current.MainWindow;
			
			dlgRecorder.SetDeviceType(DeviceType.Mouse);

            // When a recording is selected, its index and name are handed to the dialog as the
            // starting selection.
            if (comboxMacroList.SelectedIndex != -1)
            {
                dlgRecorder.iSelectedMacro = comboxMacroList.SelectedIndex;
                dlgRecorder.strLastSelectedMacros = MacrosList[comboxMacroList.SelectedIndex].recName;
            }

            dlgRecorder.ShowDialog();


            // Setting -1 first means that restoring the same index still counts as a change, so
            // sel_comboxMacroList runs and applies that recording to the selected control. The -1
            // step itself returns early in that handler.
            comboxMacroList.SelectedIndex = -1;

            // Skipped once the application is exiting, so no recording is applied during shutdown.
            if (bAppRunning)
                comboxMacroList.SelectedIndex = dlgRecorder.iSelectedMacro;
        }
        #endregion

        private void OnAppShuttingDown(object sender, EventArgs args)
        {
            Util.PrintDebug("MacroKeyboard OnAppShuttingDown");
            // Read by click_OpenRecorder after its modal dialog returns.
            bAppRunning = false;
        }

        #region Mouse Control click/chagned handlers

        /// <summary>
        /// A button is clicked on the mouse picture. Each button is represented by one Path element.
        /// </summary>
        private void click_MouseControls(object sender, MouseButtonEventArgs e)
        {
            // Enables the assignment panel before the selection; SelectMouseCtrl disables it again
            // if the click deselects the current control.
            grdButtonAssignment.IsEnabled = true;
            string strCurCtrlName = ((string)((Path)sender).Tag);
            // The Path's Tag has to hold an exact CTMOUSE_ButtonIndex member name, or Enum.Parse
            // throws.
            CTMOUSE_ButtonIndex selMouseCtrl = (CTMOUSE_ButtonIndex)Enum.Parse(typeof(CTMOUSE_ButtonIndex), strCurCtrlName);
            SelectMouseCtrl(selMouseCtrl);
        }
        
        /// <summary>
        /// A radio button is selected in button controller. Each radio button is mapped to one button by that tag.
        /// </summary>
        private void click_MouseControls(object sender, RoutedEventArgs e)
        {
            // While a firmware update is needed, a radio button click selects nothing.
            if ((hidCtrl != null) && hidCtrl.NeedFWUpdate())
            {
                return;
            }

            grdButtonAssignment.IsEnabled = true;
            CTMOUSE_ButtonIndex selMouseCtrl = (CTMOUSE_ButtonIndex)Enum.Parse(typeof(CTMOUSE_ButtonIndex), ((RadioButton)sender).Tag.ToString());
            SelectMouseCtrl(selMouseCtrl);
        }

        /// <summary>
        /// Select a logical mouse control
        /// </summary>
        private void SelectMouseCtrl(CTMOUSE_ButtonIndex selMouseCtrl)
        {
            // Picking the control that is already selected deselects it. The sentinel -1 is
            // stored, the panel is disabled with every mode button unchecked, and the placeholder
            // grid is shown again.
            if (selMouseCtrl == crrMouseCtrl)
            {
                UnHiglightButton(crrMouseCtrl);
                crrMouseCtrl = (CTMOUSE_ButtonIndex)(-1);

                grdButtonAssignment.IsEnabled = false;
                btnNone.IsChecked = false;
                btnRecordings.IsChecked = false;
                btnKeyboard.IsChecked = false;
                btnMouse.IsChecked = false;
                btnDisable.IsChecked = false;

                grdNonSelected.Visibility = Visibility.Visible;

                return;
            }

            // The previous control is unhighlighted first; with -1 this does nothing.
            UnHiglightButton(crrMouseCtrl);

            grdNonSelected.Visibility = Visibility.Collapsed;

            crrMouseCtrl = selMouseCtrl;

            HiglightButton(crrMouseCtrl);

            CTKEYANDBUTTON_FunctionId func = (CTKEYANDBUTTON_FunctionId)(-1);
            uint uiData1 = 0, uiData2 = 0, uiData3 = 0, uiData4 = 0;

            // Here we get the profile contents connected with a mouse button
            hidCtrl.GetMacroKeyAssignment((uint)crrMouseCtrl, ref func, ref uiData1, ref uiData2, ref uiData3, ref uiData4);


            {
                // Reset to let combo box initiate all strings
                comboxMacroList.SelectedIndex = -1;
                // The inputs are cleared before the device state is shown; at index -1 the combo
                // handlers return without writing.
                iCurrMacro = -1;
                tboxHotkey.Text = "";
                comboxMouseButton.SelectedIndex = -1;

                // Each function id checks one mode button and fills its input; ids with no case
                // leave the inputs empty.
                switch (func)
                {
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_MouseWheel:
                        btnMouse.IsChecked = true;
                        // Combo indexes are treated as CTMOUSE_ButtonIndex values: direction 0
                        // selects the scroll-up entry at 8, direction 1 the scroll-down entry at
                        // 7. Setting the index raises sel_comboxMouseButton, which writes the
                        // chosen function for this control.
                        if (uiData1 == 0)
                        {
                            comboxMouseButton.SelectedIndex = 8;
                        }
                        else if (uiData1 == 1)
                        {
                            comboxMouseButton.SelectedIndex = 7;
                        }
                        break;
					case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Mouse:
                        btnMouse.IsChecked = true;
                        // The button bit is turned into an enum value and used as the combo index;
                        // an unknown bit shows the first entry, left click.
                        comboxMouseButton.SelectedIndex = (int)GetMouseCtrlFromBitmask(uiData1);
                        break;
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_DPI:
                        btnMouse.IsChecked = true;
                        // The DPI and Sniper entries sit at indexes 5 and 6.
                        comboxMouseButton.SelectedIndex = 5;
                        break;
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_MouseLimit:
                        btnMouse.IsChecked = true;
                        comboxMouseButton.SelectedIndex = 6;
                        break;
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Macro:
                        btnRecordings.IsChecked = true;
                        // bManualSelection is cleared below, before the recording is looked up, so
                        // setting the combo item and the repeat controls does not make
                        // sel_comboxMacroList or click_btnRepetition write anything.
                        byte[] aucMacroBuffer = hidCtrl.GetMacroBuffer((uint)crrMouseCtrl);
                        string strMacroName = macrosMgr.GetMacroName(aucMacroBuffer);
                        // Get the user recordings path from combo box
                        bManualSelection = false;
                        // Recordings are matched by name only. No match gives null and an index of
                        // -1, which leaves the combo empty. Two recordings with the same name
                        // select the first of them.
                        MacRecords recording = MacrosList.FirstOrDefault(r => r.recName == strMacroName);
                        comboxMacroList.SelectedItem = recording;
                        iCurrMacro = MacrosList.IndexOf(recording);
                        // Mode and loop count come from the device buffer, not from the recording
                        // file.
                        CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE macroExecMode = macrosMgr.GetExecutionMode(aucMacroBuffer);
                        uint numLoop = macrosMgr.GetNumLoop(aucMacroBuffer);

                        if (macroExecMode == CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_INFINITE)
                        {
                            btnRepeatForever.IsChecked = true;
                        }
                        else
                        {
                            btnRepeatNx.IsChecked = true;
                            // The box shows plays, which is the stored loop count plus one; for
                            // example, 0 shows "1".
                            textbox_Repetition.Text = Convert.ToString(numLoop + 1);
                        }
                        // Restored once every programmatic change is done, so user changes write
                        // again.
                        bManualSelection = true;
                        break;
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Keystroke:
                        btnKeyboard.IsChecked = true;
                        tboxHotkey.Text = MacrosUtil.FormatKeySequence(uiData1, uiData2, uiData3, uiData4, uiPID);
                        break;
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Disabled:
                        btnDisable.IsChecked = true;
                        break;
                    case CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Factory:
                        btnNone.IsChecked = true;
                        break;
                }
            }
            
        }

        /// <summary>
        /// Selected macro recording
        /// </summary>
        private void sel_comboxMacroList(object sender, SelectionChangedEventArgs e)
        {
            // Applies the chosen recording to the selected control. It loads the file into the
            // control's macro buffer, then sets the execution mode and loop count from the repeat
            // controls and writes the buffer back.
            var o = sender as ComboBox;

            // Index -1 comes from the code clearing the combo, and programmatic selections arrive
            // with bManualSelection false; neither writes anything.
            if (o.SelectedIndex == -1)
                return;

            if (bManualSelection == false)
                return;

            // Same left-click guard as the other assignment handlers.
            TextBlock tb = (TextBlock)this.FindName("tb_" + crrMouseCtrl.ToString());
            bool fFound = false;

            if (tb.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
            {
                for (CTMOUSE_ButtonIndex mb = CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left; mb <= CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp; mb++)
                {
                    if (mb == crrMouseCtrl) continue;
                    TextBlock tbCompare = (TextBlock)this.FindName("tb_" + mb.ToString());
                    if (tbCompare.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
                    {
                        fFound = true;
                        break;
                    }
                }

                if (!fFound)
                {
                    // Otherwise, the button can not be clicked
                    MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrErrNoOtherLeftClick"), MalcolmUtil.AppName, MessageBoxButton.OK, MessageBoxResult.None);
                    btnMouse.IsChecked = true;
                    comboxMouseButton.SelectedIndex = 0;            // Left click, but no OnChange will be triggered by this virtual click
                    // Clearing the combo raises this handler again, and that run returns at index
                    // -1.
                    comboxMacroList.SelectedIndex = -1;
					fProcessing = false;
                    return;
                }
            }

            // The path comes from the selected MacRecords entry that InitMacroRecordings or the
            // recorder put in MacrosList.
            string recordingPath = (((MacRecords)comboxMacroList.SelectedItem).recPath);

            // A recording whose file is no longer on disk is ignored: the combo keeps showing it
            // and iCurrMacro is not moved.
            if (System.IO.File.Exists(recordingPath) == false)
            {
                return;
            }

            // Remembered before the import so that a declined empty recording can restore the
            // earlier choice.
            iPrevMacro = iCurrMacro;
            iCurrMacro = o.SelectedIndex;

            // The file is imported here only to check it. If it has no macro keys the user must
            // confirm, and the message names the recording.
            CTMacroMgr.CTMACROMGRMACRODATA data = macrosMgr.ImportFromFile((comboxMacroList.SelectedItem as MacRecords).recPath);
            if (data.dwNumMacroKeys < 1)
            {
                var res = MalcolmUtil.ShowMessageBox(string.Format(MalcolmUtil.GetResourceString("resStrAssignEmptyMacroConfirmation"), data.szMacroName)
                    , MalcolmUtil.AppName, MessageBoxButton.YesNo, MessageBoxResult.Yes);
                if (res != MessageBoxResult.Yes)
                {
                    // The earlier index is restored with bManualSelection off, so this handler
                    // does not run the assignment again.
                    bManualSelection = false;
                    comboxMacroList.SelectedIndex = iPrevMacro;
                    iCurrMacro = iPrevMacro;
                    bManualSelection = true;
                    return;
                }
            }

            // Loads the file into this control's macro slot. The buffer read back next supplies
            // the name, and the mode and count are written into it.
            macrosMgr.SetFromFile((uint)crrMouseCtrl, recordingPath);

            try
            {
                byte[] aucMacroBuffer = hidCtrl.GetMacroBuffer((uint)crrMouseCtrl);

                string strFinalTemp = MalcolmUtil.GetResourceString("resStrMacroRecording") + ": " + macrosMgr.GetMacroName(aucMacroBuffer);
                
                AssignMouseControl(crrMouseCtrl, false, strFinalTemp);

                // The mode follows the repeat buttons: forever gives INFINITE, anything else LOOP.
                CTMACROMGRCFGEXECUTIONTYPE macroExecMode = (btnRepeatForever.IsChecked.Value) ? CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_INFINITE : CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_LOOP;
                macrosMgr.SetExecutionMode(ref aucMacroBuffer, macroExecMode);

                uint n = 0;
                textbox_Repetition.Text = textbox_Repetition.Text.Replace(" ", "");//Empty;//Remove blank space  
                // Same clean-up as in the repeat handlers: non-numbers and 0 become 1, and values
                // over 255 become 255.
                if (!uint.TryParse(textbox_Repetition.Text, out n))
                {
                    textbox_Repetition.Text = 1.ToString();
                    n = 1;
                }
                if (n < 1)
                {
                    textbox_Repetition.Text = 1.ToString();
                    n = 1;
                }
                if (n > MAX_PLAY_TIME)
                {
                    textbox_Repetition.Text = MAX_PLAY_TIME.ToString();
                    n = MAX_PLAY_TIME;
                }
                // Stored as plays minus one; for example, 5 in the box stores 4.
                macrosMgr.SetNumLoop(ref aucMacroBuffer, n - 1);      // Original variable is bMacroPlayCount

                hidCtrl.SetMacroBuffer((uint)crrMouseCtrl, aucMacroBuffer);
            }
            catch { }

            // The keystroke and mouse inputs are cleared whether or not the buffer write
            // succeeded.
            tboxHotkey.Text = "";
            comboxMouseButton.SelectedIndex = -1;
        }

        /// <summary>
        /// Writes the mouse function chosen in the combo to the selected control. The combo index
        /// is treated as a CTMOUSE_ButtonIndex: below Dpi it is a button click, Dpi is the DPI
        /// function, Sniper is the movement limit, and above Sniper it is a wheel direction.
        /// </summary>
        private void sel_comboxMouseButton(object sender, SelectionChangedEventArgs e)
        {
            var o = sender as ComboBox;

            // With a firmware update pending the selection is cleared; that raises this handler
            // again, and both runs stop at the -1 check.
            if ((hidCtrl != null) && hidCtrl.NeedFWUpdate())
            {
                o.SelectedIndex = -1;
            }

            if (o.SelectedIndex == -1)
                return;

            TextBlock tb = (TextBlock)this.FindName("tb_" + crrMouseCtrl.ToString());
            bool fFound = false;

            // Choosing index 0, left click, cannot lose the last left click, so the guard runs
            // only for other choices.
            if (tb.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0 && o.SelectedIndex != 0)
            {
                for (CTMOUSE_ButtonIndex mb = CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left; mb <= CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_WheelUp; mb++)
                {
                    if (mb == crrMouseCtrl) continue;
                    TextBlock tbCompare = (TextBlock)this.FindName("tb_" + mb.ToString());
                    if (tbCompare.Text.CompareTo(MalcolmUtil.GetResourceString("resStrLeftClick")) == 0)
                    {
                        fFound = true;
                        break;
                    }
                }

                if (!fFound)
                {
                    // Otherwise, the button can not be clicked
                    MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrErrNoOtherLeftClick"), MalcolmUtil.AppName, MessageBoxButton.OK, MessageBoxResult.None);
                    // The combo is put back to left click, or emptied when the selected control is
                    // Left itself; an empty combo makes this handler return at once.
                    o.SelectedIndex = crrMouseCtrl == CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Left ? -1 : 0;            // Left click, but no OnChange will be triggered by this virtual click
                    return;
                }
            }

            // Entries below Dpi are buttons; for example, the middle-click entry writes the Mouse
            // function with bit 0x04. Unused data words are 0xFFFFFFFF.
            if (o.SelectedIndex < (int)CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Dpi)
            {
                hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Mouse, GetMouseBitmaskFromMouseCtrl((CTMOUSE_ButtonIndex)o.SelectedIndex), 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF);
            }
            else if ((o.SelectedIndex == (int)CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Dpi))
            {
                hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_DPI, 0x00, 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF);
            }
            else if (o.SelectedIndex == (int)CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Sniper)
            {
                hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_MouseLimit, 0x00, 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF);
            }
            else if (o.SelectedIndex > (int)CTMOUSE_ButtonIndex.CTMOUSE_ButtonIndex_Sniper)
            {
                // Entries above Sniper are the wheel; GetMouseBitmaskFromMouseCtrl gives direction
                // 0 for up and 1 for down.
                hidCtrl.SetMacroKeyAssignment((uint)crrMouseCtrl, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_MouseWheel, GetMouseBitmaskFromMouseCtrl((CTMOUSE_ButtonIndex)o.SelectedIndex), 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF);
            }

            // When the entry equals the control itself, for example the Back button set to Back,
            // fDefault shows the control as unassigned. Otherwise the label takes the chosen
            // function's text and the assigned fill.
            AssignMouseControl(crrMouseCtrl, o.SelectedIndex == (int)crrMouseCtrl, GetMouseFunctionFromMouseCtrl((CTMOUSE_ButtonIndex)o.SelectedIndex));
            comboxMacroList.SelectedIndex = -1;
            tboxHotkey.Text = "";
        }
        #endregion
        
        #region Major control click/chagned handlers
        /// <summary>
        /// Event handler when macro is turned on/off
        /// </summary>
        private void click_cbMacroOnOff(object sender, RoutedEventArgs e)
        {
            // Switches macro handling on or off on the device and in the view model. Turning it
            // off also deselects the current control, as a second click on that control does.
            bool fOn = (sender as CheckBox).IsChecked.Value;

            if (fOn)
            {
                cbMacroOnOff.Content = MalcolmUtil.GetResourceString("resStrOn");
            }
            else
            {
                cbMacroOnOff.Content = MalcolmUtil.GetResourceString("resStrOff");
                UnHiglightButton(crrMouseCtrl);
                crrMouseCtrl = (CTMOUSE_ButtonIndex)(-1);

                grdButtonAssignment.IsEnabled = false;
                btnNone.IsChecked = false;
                btnRecordings.IsChecked = false;
                btnKeyboard.IsChecked = false;
                btnMouse.IsChecked = false;
                btnDisable.IsChecked = false;

                grdNonSelected.Visibility = Visibility.Visible;
            }
            
            // The device and the shared view model are updated for both states, after the UI.
            hidCtrl.SetMacroOnOff(fOn);
            SBConV1ViewModel.UpdateMaroState("Cody", fOn);
        }
        #endregion 

        private void PreviewTextInput_Repetition(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a non-digit, so the box takes only 0 to 9; the
            // range limits are applied later by the clean-up code.
            e.Handled = !IsTextAllowed(e.Text);
        }


        private static bool IsTextAllowed(string text)
        {
            // Matches any character outside 0-9. For example, "12" is allowed, "1a" or "-" is not,
            // and an empty string is allowed.
            Regex regEx = new Regex("[^0-9]");
            return !regEx.IsMatch(text);
        }
        #endregion

    }
}
