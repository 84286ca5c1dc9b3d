/*
 * Draws a clickable keyboard for one of three layouts, reads each key's assignment from the
 * device, and lets the user pick a key, see its current setting in the assignment controls, and
 * clear or disable it. The constructor chooses the layout from the device name, then fills the
 * recordings combo box from .mac files on disk and the assignment grid from the device. Key shapes
 * are looked up by names built from "B_" or "C_", the layout prefix and the key enum name, so the
 * layout choice, the XAML names and the enum names must agree. KeySelected holds the single
 * selected key, and the None and Disable handlers act on it, so a key must be selected first. Each
 * change is written to the device with hidCtrl.SetMacroKeyAssignment and mirrored in keyAssList
 * and the key's fill colour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.SBConV1.Library;
using Path = System.Windows.Shapes.Path;

namespace ZalnoBex.SBConV1
{
    public partial class MacroKeyboardPage : UserControl
    {   
        List<CTHIDRpALibrary.CTKEYBOARD_KeyIndex> listModifierKey = new List<CTHIDRpALibrary.CTKEYBOARD_KeyIndex>();
        /// <summary>
        /// The key currently selected on the keyboard image; CTKEYBOARD_KEYINDEX_UNKNOWN means no
        /// key is selected, and SelectKey and UnSelectKey do nothing for that value.
        /// </summary>
        CTHIDRpALibrary.CTKEYBOARD_KeyIndex KeySelected = CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN;
        /// <summary>
        /// One row per key that has a shown assignment, bound to dg_KeyAssignment in the
        /// constructor; the None and Disable handlers look rows up by keyIndex and expect at most
        /// one row per key.
        /// </summary>
        ObservableCollection<KeyAssignment> keyAssList = new ObservableCollection<KeyAssignment>(); 
        /// <summary>
        /// Recordings found on disk, each pairing the name read from a .mac file with that file's
        /// full path; used as the combo box source and searched by name when a recorded key is
        /// selected.
        /// </summary>
        ObservableCollection<MacRecords> MacrosList = new ObservableCollection<MacRecords>(); 
        /// <summary>
        /// Folder scanned for .mac files, set by InitMacroRecordings; it stays empty if the
        /// constructor returns early for a firmware update.
        /// </summary>
        public string UserMacrosPath = "";


        /// <summary>
        /// This flag and bManSelKeyAss are set to false only while this code changes a selection
        /// itself, and back to true right after, so they tell a user selection from a programmatic
        /// one.
        /// </summary>
        bool bManSelMacroList = true;
        bool bManSelKeyAss    = true;
        /// <summary>
        /// Combo box index of the recording shown for the selected key; -1 when none is shown.
        /// </summary>
        int  iPrevMacro       = -1;
        int  iCurrMacro       = -1;
        /// <summary>
        /// Hardware id text that becomes the last folder of the recordings path, so each layout
        /// keeps its own recordings.
        /// </summary>
        string  strHWID  = "";
        /// <summary>
        /// Inserted after "B_" or "C_" in key shape names so that the same key enum finds the shape
        /// on the visible layout's grid; empty for the default layout.
        /// </summary>
        string strLangPrefix = "";
        private bool bAppRunning = true;
        /// <summary>
        /// The order of steps matters: the layout values are set before any shape lookup, the page
        /// is locked and left before any device read when firmware needs updating, and the
        /// CollectionChanged handler is attached only after LoadKeyAssignments, so filling the list
        /// at startup does not raise it.
        /// </summary>
        public MacroKeyboardPage( Device deviceTemp, HIDControl hidCtrlTemp)
        {
            this.InitializeComponent();
            hidCtrl=hidCtrlTemp;
            device = deviceTemp;

           Application.Current.Exit += (sender, args) => OnAppShuttingDown(sender, args);

            // An unknown device name leaves strHWID and strLangPrefix empty and uiPID unchanged,
            // so none of the three layout checks below may match.
            switch(device.DeviceName)
            {
            case "Appo"   : strHWID="USB_VID_041E_PID_3126"; uiPID = 0x3126; strLangPrefix = ""; break;
            case "AppoGer": strHWID="USB_VID_041E_PID_3128"; uiPID = 0x3128; strLangPrefix = "DE_"; break;
            case "AppoNor": strHWID="USB_VID_041E_PID_3129"; uiPID = 0x3129; strLangPrefix = "ND_"; break;
            }
            // Only the grid whose id matches uiPID is shown; e.g. uiPID 0x3129 shows
            // grdNordicKeyboard and hides the other two.
            gridKeyboard.Visibility   = uiPID == 0x3126? Visibility.Visible: Visibility.Hidden;
            grdGermanKeyboard.Visibility  = uiPID == 0x3128? Visibility.Visible: Visibility.Hidden;
            grdNordicKeyboard.Visibility  = uiPID == 0x3129? Visibility.Visible: Visibility.Hidden;

            // Upper-cases the label and header texts that are already set, so the displayed
            // captions are capitals whatever the resource text holds.
            lblTitle.Content = lblTitle.Content.ToString().ToUpper();
            lbHotkey.Content = lbHotkey.Content.ToString().ToUpper();
            lbAssignment.Content = lbAssignment.Content.ToString().ToUpper();
            keyHeader.Header = keyHeader.Header.ToString().ToUpper();
            assignmentHeader.Header = assignmentHeader.Header.ToString().ToUpper();

            // 隱藏 keymap, 加大 keyboard 
            gridKeyboardAndKeymap.ColumnDefinitions[5].Width = new GridLength(0);

            // The tooltip shows the allowed repetition range, e.g. "[1~" followed by MAX_PLAY_TIME
            // and "]".
            textbox_Repetition.ToolTip = "[" + 1 + "~" + MAX_PLAY_TIME +"]";
            dg_KeyAssignment.ItemsSource = keyAssList;

            // When a firmware update is needed the recordings, the assignments and the macro
            // switch are never loaded, and the lists stay empty.
            if ( ( hidCtrl != null ) && hidCtrl.NeedFWUpdate())
            {
                // 需要 FW 更新時, 不初始化 Macro, 並且把控制項鎖上
                EnableAllControls(false);
                return;
            }
            // The macro on/off state read from the device sets the check box, its On or Off text,
            // and the shared view model state for this device name.
            bool isMacroOn = hidCtrl.GetMacroOnOff();
            this.cbMacroOnOff.IsChecked = isMacroOn;
            this.cbMacroOnOff.Content = isMacroOn ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
            SBConV1.ViewModels.SBConV1ViewModel.UpdateMaroState(device.DeviceName, isMacroOn);

            InitMacroRecordings();
            LoadKeyAssignments();
            keyAssList.CollectionChanged += keyAssList_CollectionChanged;
        }
        /// <summary>
        /// The finalizer only detaches the collection handler through CleanUp.
        /// </summary>
        ~MacroKeyboardPage()
        {
            CleanUp();
        }
        public void CleanUp()
        {
            keyAssList.CollectionChanged -= keyAssList_CollectionChanged;
        }

        /// <summary>
        /// Turns every assignment button and the macro switch on or off together; the constructor
        /// calls it with false when firmware must be updated.
        /// </summary>
        void EnableAllControls(bool bEnable)
        {
            cbMacroOnOff.IsEnabled = bEnable;
            btnKeymap.IsEnabled = bEnable;
            HotKey1.IsEnabled = bEnable;
            HotKey2.IsEnabled = bEnable;
            HotKey3.IsEnabled = bEnable;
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
        /// Walks the key range from MAC_START up to but not including MAC_END, asks the device for
        /// each key's function and four info values, adds a row to keyAssList for the handled
        /// functions, and colours the key shape to match.
        /// </summary>
        public void LoadKeyAssignments()
        {
            // Load all key assignment
            for (CTHIDRpALibrary.CTKEYBOARD_KeyIndex keyIdx  = CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_MAC_START;
                                                     keyIdx  < CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_MAC_END;
                                                     keyIdx  = CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_MAC_START + ((int)keyIdx + 1))
            {
                // On the German and Nordic layouts a reserved key is still listed when it is also
                // in keysUnusedGN; on other layouts every reserved key is skipped. E.g. a key in
                // both lists is kept on the German layout and skipped on the default one.
                if( uiPID == 0x3128 || uiPID == 0x3129 )
                {
                    if(!MacrosUtil.IsOneOf(MacrosUtil.keysUnusedGN, keyIdx))// for German
                    {
                        if(MacrosUtil.IsOneOf(MacrosUtil.keysReserve,keyIdx))
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    if (MacrosUtil.IsOneOf(MacrosUtil.keysReserve,keyIdx))
                    {
                        continue;
                    }
                }

                // These defaults are passed by ref, so they are what remains for any value the
                // device call does not set.
                CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId Macrofunc     = CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_UNKNOWN;
                uint Macrosinfo1    = 0;
                uint Macrosinfo2    = 0;
                uint Macrosinfo3    = 0;
                uint Macrosinfo4    = 0;
                bool bodyKeyfound   = false;
                string keyFound     = "";
                // Macrosinfo1 to Macrosinfo4 carry the key codes for a keyboard function, the
                // button value for a mouse button, and the direction for a wheel.
                hidCtrl.GetMacroKeyAssignment((uint)keyIdx, ref Macrofunc, ref Macrosinfo1, ref  Macrosinfo2, ref Macrosinfo3, ref Macrosinfo4);
                switch( Macrofunc )
                {
                // The recording name is read from the macro buffer stored on the device for this
                // key, not from a file on disk.
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_SIMPLEMACRO:
                    byte[] macroBuffer = hidCtrl.GetMacroBuffer((uint)keyIdx);
                    string strMacroName = this.macrosMgr.GetMacroName(macroBuffer);
                    string strAssignment = MalcolmUtil.GetResourceString("resStrMacroRecording")+": " + strMacroName;// 錄製: recordName
                    KeyAssignment kaRecordAssignment = new KeyAssignment(keyIdx, MacrosUtil.GetKeyboardCharFromKeyIndex(keyIdx,uiPID), strAssignment);
                    keyAssList.Add(kaRecordAssignment);
                    bodyKeyfound=true;
                    keyFound=strAssignment;
                    break;
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId. CTKEYANDBUTTON_FUNCTION_KEYBOARD:
                    // The four info values are turned into one display string by
                    // MacrosUtil.FormatKeySequence, which also takes uiPID for the layout.
                    string strAssKbd = MacrosUtil.FormatKeySequence(Macrosinfo1, Macrosinfo2, Macrosinfo3, Macrosinfo4,uiPID);
                    KeyAssignment kaKeyboardAssignment = new KeyAssignment(keyIdx, MacrosUtil.GetKeyboardCharFromKeyIndex(keyIdx,uiPID), strAssKbd);
                    keyAssList.Add(kaKeyboardAssignment);
                    bodyKeyfound=true;
                    keyFound=strAssKbd;
                    break; 
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_MOUSE_BUTTON:
                    string strMouseBu="";
                    // Only the values 1, 2, 4, 8 and 16 get a text; any other value adds a row
                    // with an empty assignment text.
                    if( Macrosinfo1 == 1 )
                        strMouseBu = MalcolmUtil.GetResourceString("resStrLeftClick");
                    else if( Macrosinfo1 == 2 )
                        strMouseBu = MalcolmUtil.GetResourceString("resStrRightClick");
                    else if( Macrosinfo1 == 4 )
                        strMouseBu = MalcolmUtil.GetResourceString("resStrMiddleClick");
                    else if( Macrosinfo1 == 8 )
                        strMouseBu = MalcolmUtil.GetResourceString("resStrBack");
                    else if( Macrosinfo1 == 16 )
                        strMouseBu = MalcolmUtil.GetResourceString("resStrForward");
                    KeyAssignment kaMouseAssignment = new KeyAssignment(keyIdx, MacrosUtil.GetKeyboardCharFromKeyIndex(keyIdx,uiPID), strMouseBu);
                    keyAssList.Add(kaMouseAssignment);
                    bodyKeyfound=true;
                    keyFound=strMouseBu;
                    break;    
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_MOUSE_WHEEL:
                    string strMouseWheel="";
                    // Only 0 and 1 get a text; any other value adds a row with an empty text.
                    if( Macrosinfo1 == 0 )// File: CTHIDRpA.h
                        strMouseWheel = MalcolmUtil.GetResourceString("resStrScrollUp");// CT_MOUSE_WHEEL_UP = 0,
                    else if( Macrosinfo1 == 1 )
                        strMouseWheel = MalcolmUtil.GetResourceString("resStrScrollDown");// CT_MOUSE_WHEEL_DOWN= 1,
                    KeyAssignment kaWheelAssignment = new KeyAssignment(keyIdx, MacrosUtil.GetKeyboardCharFromKeyIndex(keyIdx,uiPID), strMouseWheel);
                    keyAssList.Add(kaWheelAssignment);
                    bodyKeyfound=true;
                    keyFound=strMouseWheel;
                    break;
                // A disabled key gets a row and the KeyDisabled fill here; bodyKeyfound stays
                // false, so the KeyAssigned fill below does not replace it.
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_DISABLED:
                    string strKeyDisabled = MalcolmUtil.GetResourceString("resStrDisabled");
                    KeyAssignment kaDisabled = new KeyAssignment(keyIdx, MacrosUtil.GetKeyboardCharFromKeyIndex(keyIdx,uiPID), strKeyDisabled);
                    keyAssList.Add(kaDisabled);
                    // The shape name is "B_" plus the prefix plus the enum name, e.g.
                    // "B_DE_CTKEYBOARD_KEYINDEX_TAB" on the German layout; a key with no shape on
                    // this layout is listed but not coloured.
                    Path bPath = (Path)this.FindName("B_"+strLangPrefix+keyIdx.ToString());
                    if( bPath !=  null )
                    {
                        bPath.Fill      = this.FindResource("KeyDisabled")  as SolidColorBrush;
                        bPath.ToolTip = strKeyDisabled;
                    }
                    break;
                // Turbo, navigate and keyboard-macro functions add no row and leave the key's
                // colour unchanged.
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_TURBO:
                    
                    break;
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_NAVIGATE:
                    
                    break;
                case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_MACRO_KEYBOARD:
                    
                    break;
                }
                // Only recording, keyboard, mouse button and wheel assignments reach this step;
                // their shape gets the KeyAssigned fill and the assignment text as tooltip.
                if( bodyKeyfound )
                {
                    Path bPath = (Path)this.FindName("B_"+strLangPrefix+keyIdx.ToString());
                    if( bPath !=  null )
                    {
                        bPath.Fill      = this.FindResource("KeyAssigned")  as SolidColorBrush;
                        bPath.ToolTip = keyFound;
                    }
                }
            }
        }

        /// <summary>
        /// Recordings live under CommonDocuments\Talrerio\&lt;app data
        /// folder&gt;\macros\&lt;hardware id&gt;. Each layout therefore lists only its own .mac
        /// files.
        /// </summary>
        private void InitMacroRecordings()
        {
            // Collect all *.mac
            String sCurrentUserMemPath = "Talrerio\\" + ProductInfo.GetAppDataFolderName() + "\\macros\\" + strHWID;
            // The Create option makes GetFolderPath create the shared documents folder if it is
            // missing; the subfolders are created below when absent.
            UserMacrosPath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments, System.Environment.SpecialFolderOption.Create), sCurrentUserMemPath);
            
            if (!System.IO.Directory.Exists(UserMacrosPath))
            {
                System.IO.Directory.CreateDirectory(UserMacrosPath);
            }

            // The macro manager must be set before the file scan, since it reads each recording's
            // name; LoadKeyAssignments and the key click also use it afterwards.
            this.macrosMgr = HIDDeviceManager.Instance.GetMacrosMgr(0x041E, 
                                                                    uiPID, hidCtrl.HIDCtrl, false);

            // Any failure while listing or reading files is swallowed; MacrosList keeps the
            // entries added before it, and ItemsSource is left unset if the failure happens before
            // that line.
            try
            {
                DirectoryInfo di = new DirectoryInfo(UserMacrosPath);
                // Only files directly in the folder are read, in the order GetFiles returns them;
                // two files may carry the same recording name.
                foreach (FileInfo fi in di.GetFiles("*.mac") )
                {
                    string strRecordingName = macrosMgr.GetMacroName(fi.FullName);
                    MacrosList.Add(new MacRecords(strRecordingName, fi.FullName));
                }
                comboxMacroList.ItemsSource = MacrosList;
            }
            catch
            {
            }
            var exec = macrosMgr.eExecutionType;

        }
        private void MacroKBPg_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Ignores clicks while a firmware update is needed. Clicking a new key selects it and
        /// loads its current setting from the device into the controls; clicking the selected key
        /// again clears the selection and the controls.
        /// </summary>
        private void click_KeyboardKey(object sender, MouseButtonEventArgs e)
        {
            if ( ( hidCtrl != null ) && hidCtrl.NeedFWUpdate())
            {
                return;
            }
            string nkeyIdx;
            Path xPath = sender as Path;
            // The sender must be a key shape named "B_" plus prefix plus enum name; removing "B_"
            // and the prefix leaves the enum name, e.g. "B_DE_CTKEYBOARD_KEYINDEX_TAB" gives
            // CTKEYBOARD_KEYINDEX_TAB.
            nkeyIdx = xPath.Name;
            nkeyIdx = nkeyIdx.Replace("B_"+strLangPrefix, "");
            if( !String.IsNullOrEmpty(nkeyIdx))
            {
                // Enum.Parse throws if the remaining name is not a member of CTKEYBOARD_KeyIndex,
                // so every clickable shape name must match an enum member.
                CTHIDRpALibrary.CTKEYBOARD_KeyIndex nkeyIdxEnum = (CTHIDRpALibrary.CTKEYBOARD_KeyIndex)Enum.Parse(typeof(CTHIDRpALibrary.CTKEYBOARD_KeyIndex), nkeyIdx);
                Util.PrintDebug("click_KeyboardKey ["+nkeyIdxEnum.ToString()+"]");
                // 1. Click an key, select it
                // 2. Click it key again, deselect it and set to default state 
                if( nkeyIdxEnum != KeySelected )
                {// Select a key
                    grdNonSelected.Visibility = Visibility.Hidden; 


                    // The previous key is drawn unselected before KeySelected changes, because
                    // UnSelectKey finds its shapes from the value passed in.
                    UnSelectKey(KeySelected);
                    KeySelected = nkeyIdxEnum;
                    SelectKey(KeySelected);
                    grdHotKeyAssignment.IsEnabled = true;

                    // Initialize all controls
                    this.comboxMacroList.SelectedIndex = -1;
                    this.iCurrMacro = -1;
                    this.tboxHotkey.Text = "";
                    this.comboxMouseButton.SelectedIndex = -1;


                    CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId kaInit = CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_UNKNOWN;
                    uint k1 = 0;
                    uint k2 = 0;
                    uint k3 = 0;
                    uint k4 = 0;
                    // The device is read again here rather than taken from keyAssList, so keys
                    // without a row, such as turbo or navigate, still get a function value.
                    hidCtrl.GetMacroKeyAssignment((uint)KeySelected, ref kaInit, ref k1, ref k2, ref k3, ref k4);
                    // The grid selection is cleared and, for a known function, the key's row
                    // highlighted while the flag is false, so the change counts as programmatic.
                    bManSelKeyAss = false;
                    this.dg_KeyAssignment.SelectedIndex = -1;
                    if( kaInit != CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_UNKNOWN )
                    {
                        HighlightKeyAss(KeySelected);
                    }
                    bManSelKeyAss = true;

                    // Disable of specific key
                    bool bEnabledisable = MacrosUtil.IsOneOf(MacrosUtil.keysMs, KeySelected) ? false: true; 
                    // Keys listed in MacrosUtil.keysMs cannot be disabled; for all other keys the
                    // Disable button is enabled.
                    this.btnDisable.IsEnabled = bEnabledisable;
                      

                    switch( kaInit )
                    {
                    
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_TURBO: 
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_NAVIGATE:
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_MACRO_KEYBOARD:
                        break;
                    // Restores a recording assignment: the repeat mode and count come from the
                    // device's macro buffer, and the combo box entry is found by the recording
                    // name in that buffer.
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_SIMPLEMACRO:
                        this.btnRecordings.IsChecked = true;
                        byte[] macroBuffer = hidCtrl.GetMacroBuffer((uint)KeySelected);
                        string strMacroName = this.macrosMgr.GetMacroName(macroBuffer);
                        // This is null when no .mac file in the folder carries this name, which
                        // leaves the combo box empty. Of two files with the same name, the
                        // first is used.
                        MacRecords macrec = MacrosList.FirstOrDefault(r => r.recName == strMacroName);
                        
                        CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE cfgExecType = macrosMgr.GetExecutionMode(macroBuffer);
                        // The stored loop count is one less than the number shown; e.g. a stored 2
                        // is shown as 3 repetitions.
                        uint u_PlayN = macrosMgr.GetNumLoop(macroBuffer) + 1;

                        bManSelMacroList = false;
                        if (cfgExecType == CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE.CT_SIMPLEPLAY_INFI)
                        {
                            btnRepeatForever.IsChecked = true;
                        }
                        else
                        {
                            btnRepeatNx.IsChecked = true;
                            this.textbox_Repetition.Text = u_PlayN.ToString();
                        }
                        // A null macrec clears the combo selection, and iCurrMacro then takes its
                        // SelectedIndex of -1.
                        this.comboxMacroList.SelectedItem = macrec;
                        this.iCurrMacro = this.comboxMacroList.SelectedIndex;
                        bManSelMacroList = true;
                        break;
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_KEYBOARD:
                        this.btnKeyboard.IsChecked = true;
                        this.tboxHotkey.Text = MacrosUtil.FormatKeySequence(k1, k2, k3, k4,uiPID);
                        break;  
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_MOUSE_BUTTON:
                        this.btnMouse.IsChecked = true;
                        // Device button values 1, 2, 4, 8 and 16 map to combo indices 0 to 4;
                        // other values leave the combo cleared.
                        if( k1 == 1 )      comboxMouseButton.SelectedIndex = 0;
                        else if( k1 == 2 ) comboxMouseButton.SelectedIndex = 1;
                        else if( k1 == 4 ) comboxMouseButton.SelectedIndex = 2;
                        else if( k1 == 8 ) comboxMouseButton.SelectedIndex = 3;
                        else if( k1 == 16 )comboxMouseButton.SelectedIndex = 4;
                        break;    
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_MOUSE_WHEEL:
                        this.btnMouse.IsChecked = true;
                        // The wheel uses the same combo box: value 0 selects index 6 and value 1
                        // selects index 5.
                        if( k1 == 0 )      comboxMouseButton.SelectedIndex = 6;
                        else if( k1 == 1 ) comboxMouseButton.SelectedIndex = 5;
                        break;
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_DISABLED:
                        this.btnDisable.IsChecked = true;
                        break;
                    case CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_NONE:
                        this.btnNone.IsChecked = true;
                        break;
                    }

                }
                else
                {// Deselect a key
                    // The deselect path draws the key unselected, empties the hotkey display,
                    // clears the grid selection as a programmatic change, disables the assignment
                    // area and unchecks every function button.
                    UnSelectKey(KeySelected);
                    KeySelected = CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN;

                    HotKey1.Style =  MalcolmUtil.GetSBConV1ThemeResourceStyle("MacroHotkeyEmptyStyle");
                    
                    bManSelKeyAss = false;
                    this.dg_KeyAssignment.SelectedIndex = -1;
                    bManSelKeyAss = true;
                    grdHotKeyAssignment.IsEnabled = false;

                    // Refresh hot key 
                    this.btnNone.IsChecked = false;
                    this.btnRecordings.IsChecked = false;
                    this.btnKeyboard.IsChecked = false;
                    this.btnMouse.IsChecked = false;
                    this.btnDisable.IsChecked = false;

                    grdNonSelected.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Returns the hover text for the hotkey display, or null when the key has no special name,
        /// which leaves the tooltip empty. Only uiPID 0x3128 gets the German texts; the Nordic
        /// layout uses the default branch.
        /// </summary>
        private string GetTooltipForKey(CTHIDRpALibrary.CTKEYBOARD_KeyIndex nKeyIdx)
        {
            if(uiPID == 0x3128) //German
            {
                switch (nKeyIdx)
                {
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_BACKSPACE:
                        return "Rücktaste";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_TAB:
                        return MalcolmUtil.GetResourceString("resStrTab");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_ENTER:
                        return MalcolmUtil.GetResourceString("resStrEnter");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTSHIFT:
                        return MalcolmUtil.GetResourceString("Um-schalter");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTSHIFT:
                        return MalcolmUtil.GetResourceString("Um-schalter");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTCTRL:
                        return "Steuerung";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTCTRL:
                        return "Steuerung";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTALT:
                        return MalcolmUtil.GetResourceString("resStrLeftAlt");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTALT:
                        return MalcolmUtil.GetResourceString("resStrRightAlt");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTWINDOWS:
                        return MalcolmUtil.GetResourceString("resStrWindows");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_SPACE:
                        return MalcolmUtil.GetResourceString("resStrSpace");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTMENU:
                        return "Menü";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_DOWNARROW:
                        return MalcolmUtil.GetResourceString("resStrDown");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTARROW:
                        return MalcolmUtil.GetResourceString("resStrRight");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UPARROW:
                        return MalcolmUtil.GetResourceString("resStrUp");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTARROW:
                        return MalcolmUtil.GetResourceString("resStrLeft");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADSLASH:
                        return "Num/";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADASTERISK:
                        return "Num*";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADHYPHEN:
                        return "Num-";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADPLUS:
                        return "Num+";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADDELETE:
                        return "Num.";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADENTER:
                        return "NumEnter";
                    default:
                        return null;
                }
            }
            else//default: English
            {
                switch (nKeyIdx)
                {
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_BACKSPACE:
                        return MalcolmUtil.GetResourceString("resStrBackspace");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_TAB:
                        return MalcolmUtil.GetResourceString("resStrTab");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_ENTER:
                        return MalcolmUtil.GetResourceString("resStrEnter");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTSHIFT:
                        return MalcolmUtil.GetResourceString("resStrLeftShift");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTSHIFT:
                        return MalcolmUtil.GetResourceString("resStrRightShift");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTCTRL:
                        return MalcolmUtil.GetResourceString("resStrLeftCtrl");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTCTRL:
                        return MalcolmUtil.GetResourceString("resStrRightCtrl");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTALT:
                        return MalcolmUtil.GetResourceString("resStrLeftAlt");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTALT:
                        return MalcolmUtil.GetResourceString("resStrRightAlt");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTWINDOWS:
                        return MalcolmUtil.GetResourceString("resStrWindows");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_SPACE:
                        return MalcolmUtil.GetResourceString("resStrSpace");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTMENU:
                        return MalcolmUtil.GetResourceString("resStrMenu");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_DOWNARROW:
                        return MalcolmUtil.GetResourceString("resStrDown");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_RIGHTARROW:
                        return MalcolmUtil.GetResourceString("resStrRight");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UPARROW:
                        return MalcolmUtil.GetResourceString("resStrUp");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_LEFTARROW:
                        return MalcolmUtil.GetResourceString("resStrLeft");
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADSLASH:
                        return "Num/";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADASTERISK:
                        return "Num*";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADHYPHEN:
                        return "Num-";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADPLUS:
                        return "Num+";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADDELETE:
                        return "Num.";
                    case CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_KEYPADENTER:
                        return "NumEnter";
                    default:
                        break;
                }

            }
            
            return null;
        }
        /// <summary>
        /// Gives the key outline the KeySelected brush at thickness 2, fills its character shape
        /// the same way, and copies that character's geometry into the hotkey display with the
        /// key's tooltip.
        /// </summary>
        private void SelectKey(CTHIDRpALibrary.CTKEYBOARD_KeyIndex nKeyIdx)
        {
            if (nKeyIdx == CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN )
            {
                return;
            }
            string nkeyIdx=nKeyIdx.ToString();
            Path bPath = (Path)this.FindName("B_"+strLangPrefix+nkeyIdx);
            // The "C_" shape holds the key's character and is assumed to exist whenever the "B_"
            // outline does.
            Path cPath = (Path)this.FindName("C_"+strLangPrefix+nkeyIdx);
            if( bPath !=  null )
            {
                bPath.Stroke = this.FindResource("KeySelected") as SolidColorBrush;
                bPath.StrokeThickness = 2;
                cPath.Fill = this.FindResource("KeySelected") as SolidColorBrush;

                HotKey1.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("MacroHotkeyAssignedStyle");

                CharPath.Data = cPath.Data;
                HotKey1.ToolTip = GetTooltipForKey(nKeyIdx);
            }
        }

        /// <summary>
        /// Puts the outline and character back to the KeyBorderLine brush at thickness 1; the fill
        /// set for an assignment is left as it is.
        /// </summary>
        private void UnSelectKey(CTHIDRpALibrary.CTKEYBOARD_KeyIndex nKeyIdx)
        {
            if (nKeyIdx == CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN )
            {
                return;
            }
            string nkeyIdx=nKeyIdx.ToString();
            Path bPath = (Path)this.FindName("B_"+strLangPrefix+nkeyIdx);
            Path cPath = (Path)this.FindName("C_"+strLangPrefix+nkeyIdx);
            if( bPath !=  null )
            {
                bPath.Stroke =     this.FindResource("KeyBorderLine") as SolidColorBrush;
                bPath.StrokeThickness = 1;
                cPath.Fill = this.FindResource("KeyBorderLine") as SolidColorBrush;
            }
        }
        private void click_btnHotkey1(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Clears the selected key's assignment on the device and removes its row only when a row
        /// exists; a key without a row is not written. The input controls are reset either way.
        /// </summary>
        private void click_btnNone(object sender, RoutedEventArgs e)
        {
            // SingleOrDefault throws if keyAssList holds more than one row for the key.
            KeyAssignment keyFound = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
            if( keyFound != null)
            {//  remove opr from key assignment list
                hidCtrl.SetMacroKeyAssignment((uint)KeySelected, CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_NONE, 0, 0, 0, 0);
                keyAssList.Remove(keyFound);
                Path bPath = (Path)this.FindName("B_"+strLangPrefix+KeySelected.ToString());
                // A transparent fill and no tooltip mark the key as unassigned, undoing the
                // KeyAssigned or KeyDisabled fill.
                bPath.Fill      = Brushes.Transparent;
                bPath.ToolTip = null;
            }

            // The key map area is hidden once the last row is removed.
            if( keyAssList.Count < 1 ) 
            {
                gridKeyMap.Visibility = Visibility.Hidden;
            }

            this.comboxMacroList.SelectedIndex = -1;
            this.tboxHotkey.Text    = "";
            this.comboxMouseButton.SelectedIndex = -1;
        }
        private void click_btnRecordings(object sender, RoutedEventArgs e)
        {
        }
        private void click_btnKeyboard(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the hotkey text box so the key sequence can be typed at
            // once.
            tboxHotkey.Focus();
        }
        private void click_btnMouse(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the disabled function to the device and updates the list and the key shape,
        /// unless the list already contains an equal record; equality here depends on
        /// KeyAssignment's own comparison.
        /// </summary>
        private void click_btnDisable(object sender, RoutedEventArgs e)
        {
            try
            {
                KeyAssignment keyAsgRecord = new KeyAssignment(KeySelected, MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected,uiPID), MalcolmUtil.GetResourceString("resStrDisabled"));
                if( !keyAssList.Contains(keyAsgRecord) )
                {//  Add opr to key assignment list
                    // An existing row for the key keeps its place and only its text changes;
                    // otherwise a new row is appended.
                    KeyAssignment keyFound = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                    if( keyFound != null)
                    {
                         keyFound.keyAssignment = MalcolmUtil.GetResourceString("resStrDisabled");
                    }
                    else
                        keyAssList.Add(keyAsgRecord);
 
                    hidCtrl.SetMacroKeyAssignment((uint)KeySelected, CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_DISABLED, 0, 0, 0, 0);
                    

                    Path bPath = (Path)this.FindName("B_"+strLangPrefix+KeySelected.ToString());
                    bPath.Fill      = this.FindResource("KeyDisabled")  as SolidColorBrush;
                    bPath.ToolTip = MalcolmUtil.GetResourceString("resStrDisabled");
                }
                
            }
            catch
            {
            }

            this.comboxMacroList.SelectedIndex = -1;
            this.tboxHotkey.Text    = "";
            this.comboxMouseButton.SelectedIndex = -1;

        }

    }

}
