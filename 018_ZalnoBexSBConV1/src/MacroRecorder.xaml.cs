/*
 * Provides a WPF window for recording, listing and editing input macros held by a shared macro
 * manager object. The macro list box shows MacrosList, which is shared with the caller. Selecting
 * a macro imports its .mac file into the manager and rebuilds RECStepsList, the step rows that put
 * a delay row between each pair of event rows. The REC toggle starts and stops capture, and the
 * manager reports each captured event through CBMacroHookEvent and state changes through
 * CBMacroStatusEvent. These callbacks are registered in the constructor and removed in
 * click_btnClose. Step, delay and name edits go to the manager and are then written with
 * ExportToFile to the selected macro's path, and many are followed by RefreshRecorder so the rows
 * are rebuilt from that file.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.IO;
using Talrerio.Platform.Devices;
using CTHIDRpALibrary;
using log4net;
using Talrerio.Platform.Profiles;


namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroRecorder.xaml
    /// </summary>
    public partial class MacroRecorder : Window
    {
        /// <summary>
        /// Every recording, editing, import and export call goes through this manager. Only the
        /// second constructor sets it, so the window must be built with that constructor before any
        /// handler runs.
        /// </summary>
        Talrerio.Platform.HIDMgr.MacrosMgr macrosMgr;

        /// <summary>
        /// Mirrors the three record-mode check boxes and is updated by their check handlers.
        /// </summary>
        private RecMode recMode = new RecMode();
        /// <summary>
        /// Folder in which AddNewRecording builds the path for each new macro file.
        /// </summary>
        private string MacrosPath = "";

        /// <summary>
        /// Inclusive bounds in milliseconds. Delay values typed into the constant delay box or a
        /// delay row are clamped to this range.
        /// </summary>
        public const uint MIN_REC_DELAY = 1;
        public const uint MAX_REC_DELAY = 65535;

        /// <summary>
        /// Holds the same collection object the caller passed in, so inserts and removals made here
        /// also appear in the caller's list.
        /// </summary>
        public ObservableCollection<MacRecords> MacrosList;        
        /// <summary>
        /// Name of the selected macro, or empty when nothing is selected.
        /// </summary>
        public string strLastSelectedMacros = "";
        /// <summary>
        /// Last selected macro index, kept so that a click on the already selected macro can
        /// deselect it in mouseDown_listBoxMacros.
        /// </summary>
        public int iSelectedMacro = -1;
        public DeviceType devType;
        public CTHIDRpALibrary.ICTHIDRpA HIDCtrl = null;
        /// <summary>
        /// For a macro with n events this holds 2n-1 rows. Event rows carry eventIdx 0..n-1.
        /// Between two events is a delay row with hookType NONE and keyIdx uint.MaxValue, which
        /// carries the earlier event's index and delay. For example, three events give E0, D0, E1,
        /// D1, E2.
        /// </summary>
        public ObservableCollection<RECStep> RECStepsList = new ObservableCollection<RECStep>();
        /// <summary>
        /// Bound to the mixed steps list box; nothing in this class adds items to it.
        /// </summary>
        public ObservableCollection<MixedRECStep> mixedRECSteps = new ObservableCollection<MixedRECStep>();

        /// <summary>
        /// Passed into each RECStep built here; the constructor overwrites this default with its
        /// argument.
        /// </summary>
        public uint uiPID = 0x3126;
        /// <summary>
        /// Set to false when a recording is stopped and to true once CBMacroStatusEvent has removed
        /// the trailing left-button event. It starts true so that no removal happens before the
        /// first recording stops.
        /// </summary>
        public bool bRemovedLastLC = true;
        /// <summary>
        /// Guard that makes AddNewRecording return at once if it is entered again while already
        /// running.
        /// </summary>
        public bool bAddingRecording = false;


        public MacroRecorder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wires the three list boxes to their collections and hooks the manager callbacks. It then
        /// loads the manager's default delay settings into the delay check box and text box.
        /// </summary>
        public MacroRecorder(Talrerio.Platform.HIDMgr.MacrosMgr macMgr, uint uiPIDTemp, string AMacrosPath, ref ObservableCollection<MacRecords> AMacrosList)
        {
            InitializeComponent();

            macrosMgr = macMgr;

            uiPID = uiPIDTemp;
            MacrosPath = AMacrosPath;            
            MacrosList = AMacrosList;
            listBoxMacros.ItemsSource = MacrosList;
            listBoxRECSteps.ItemsSource = RECStepsList;
            listBoxMixedRECSteps.ItemsSource = mixedRECSteps;

            // When draging and dropping through ListBox
            // Enable AllowDrop to ListBoxItemStyle
            Style itemContainerStyle = listBoxRECSteps.ItemContainerStyle;
            // Turns on drop for each step row and attaches the mouse-down and drop handlers to
            // every row container.
            itemContainerStyle.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            itemContainerStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(s_PreviewMouseLeftButtonDown)));
            itemContainerStyle.Setters.Add(new EventSetter(ListBoxItem.DropEvent, new DragEventHandler(listbox1_Drop)));
            listBoxRECSteps.ItemContainerStyle = itemContainerStyle;

            // These callbacks run on this window and are removed again in click_btnClose.
            macrosMgr.SetCBFnMacroHookEvent(CBMacroHookEvent);
            macrosMgr.SetCBFnMacroStatusEvent(CBMacroStatusEvent);

            // Must run before the next two lines, which read eDelayType and dwConstantDelayInMs
            // from the manager.
            macrosMgr.GetCurrentDefaultSettings();
            checkbox_InsertDelay.IsChecked = (macrosMgr.eDelayType == CTMacroMgr.CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_CONSTANT);
            textbox_Delay.Text = macrosMgr.dwConstantDelayInMs.ToString();

            lbWindowTitle.Content = lbWindowTitle.Content.ToString().ToUpper();
            lblSubTitleMacroRecs.Content = lblSubTitleMacroRecs.Content.ToString().ToUpper();
            lblSubTitleRecMode.Content = lblSubTitleRecMode.Content.ToString().ToUpper();

            // With the current bounds the tooltip reads "[1~65535]".
            textbox_Delay.ToolTip = "[" + MIN_REC_DELAY + "~" +  MAX_REC_DELAY + "]";
        }

        /// <summary>
        /// Stops a running capture first so that no hook events arrive after the window is gone. It
        /// then removes both callbacks before closing.
        /// </summary>
        private void click_btnClose(object sender, RoutedEventArgs e)
        {                                                      
            if (macrosMgr.fRecording)
            {
                macrosMgr.StopRecording();
                btnREC.IsChecked = false;
            }

            macrosMgr.UnSetCBFnMacroHookEvent(CBMacroHookEvent);
            macrosMgr.UnSetCBFnMacroStatusEvent(CBMacroStatusEvent);
            Close();                                                
        }

        private void s_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void listbox1_Drop(object sender, DragEventArgs e)
        {
        }

        public void SetDeviceType(DeviceType dt)
        {
            devType = dt;
        }

        private void grdTitle_MouseLBtnDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        /// <summary>
        /// DragMove lets the borderless window be moved by dragging its title grid while the left
        /// button is held down.
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {                                                      
            Close();                                                
        }

        private void click_AddNewRecording(object sender, MouseButtonEventArgs e)
        {
            AddNewRecording();
        }

        private void click_AddNewRecording(object sender, RoutedEventArgs e)
        {
            AddNewRecording();
        }

        /// <summary>
        /// Picks the first free name "MacroN", counting up from 1, whose file is not on disk and
        /// whose name is not already in the list. For example, if Macro1.mac exists on disk and
        /// Macro2 is in the list, the result is Macro3. The file itself is not created here.
        /// </summary>
        private void AddNewRecording(bool bAuto = false)
        {
            if (bAddingRecording) 
                return;

            bAddingRecording = true; 

            string strNewMacroName = "";
            string strFullMacPath = "";
            int i = 0;

            do
            {
                ++i;
                strNewMacroName = "Macro" + i.ToString();
                strFullMacPath = System.IO.Path.Combine(MacrosPath, string.Format("{0}{1}", strNewMacroName, ".mac"));
            } while (File.Exists(strFullMacPath) || MacrosList.FirstOrDefault(r => r.recName == strNewMacroName) != null);

            // The new macro goes to the top, and selecting index 0 fires selChanged_listBoxMacros.
            // Because the file does not exist yet, that handler only records the name and returns.
            MacrosList.Insert(0, new MacRecords(strNewMacroName, strFullMacPath));                            

            listBoxMacros.SelectedIndex = 0;
            
            // bAuto is true when the REC button creates the macro, which skips opening the name
            // editor. Otherwise the row container may not exist yet, so the code waits for the
            // generator to report that its containers are ready.
            if (!bAuto)
            {
                ListBoxItem newMacroItem = listBoxMacros.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (newMacroItem != null)
                    newMacroItem.Loaded += MacroListBoxItem_Loaded;
                else
                    listBoxMacros.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }

            // Clears both the rows and the manager's events so that the new macro starts empty,
            // whatever was shown before.
            RECStepsList.Clear();

            macrosMgr.ClearAllEvents();
            
            bAddingRecording = false;
        }

        /// <summary>
        /// One-shot handler: it unhooks itself as soon as the containers are generated, then
        /// attaches the Loaded handler to the new top row.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {            
            if (listBoxMacros.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {                
                listBoxMacros.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                (listBoxMacros.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem).Loaded += MacroListBoxItem_Loaded;                
            }
        }

        /// <summary>
        /// Unhooks itself so it runs once. It then switches the row's click-to-edit control from
        /// its TextBlock display to its TextBox editor. Focus and select-all are deferred to Input
        /// priority so they run after the row has finished loading.
        /// </summary>
        private void MacroListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {            
            (sender as ListBoxItem).Loaded -= MacroListBoxItem_Loaded;

            var clickToEditTextBox = VisualTreeHelpers.FindChild<ClickToEditTextBox>(sender as ListBoxItem);
            
            // This gets the sub TextBlock control
            TextBlock tblock = VisualTreeHelpers.FindChild<TextBlock>(clickToEditTextBox);
            tblock.Visibility = Visibility.Collapsed;

            // This gets the sub TexBox control
            TextBox tbox = VisualTreeHelpers.FindChild<TextBox>(clickToEditTextBox);
            tbox.Visibility = Visibility.Visible;           

            tbox.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
            {                
                tbox.Focus();
                tbox.SelectAll();
            }));
        }

        /// <summary>
        /// The trash button's DataContext is the macro row itself. After the user confirms, the
        /// file is deleted before the entry is removed from the list. File.Delete does not throw
        /// for a missing file in an existing folder, so a macro that was never saved can still be
        /// removed.
        /// </summary>
        private void click_btnMacrosListThrashbin(object sender, RoutedEventArgs e)
        {            
            MacRecords r = (MacRecords)(sender as Button).DataContext;
            var selectedRec = MacrosList.IndexOf(r);

            if (MalcolmUtil.ShowMessageBox(string.Format(MalcolmUtil.GetResourceString("resStrDeleteThisPresetName"), r.recName), this.Title, MessageBoxButton.YesNo, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                File.Delete(r.recPath);
                MacrosList.Remove(r);
            }            
        }
        /// <summary>
        /// After confirmation, clears the rows and the manager's events and hides the insert
        /// button, since no step remains selected. If a macro is selected, the now empty macro is
        /// also written to its file.
        /// </summary>
        private void click_btnClearAll(object sender, RoutedEventArgs e)
        {
            if (MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrClearAllConfirmation"), this.Title, MessageBoxButton.YesNo, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                RECStepsList.Clear();
                macrosMgr.ClearAllEvents();
                btnInsertStep.Visibility = Visibility.Collapsed;
                if (listBoxMacros.SelectedIndex != -1)
                {
                    macrosMgr.ExportToFile(MacrosList[listBoxMacros.SelectedIndex].recPath);
                }
            }            
        }

        /// <summary>
        /// With no selection, everything shown is cleared. Otherwise the manager takes the macro's
        /// name. If the file does not exist yet, as for a freshly added macro, it returns early and
        /// leaves the current rows in place.
        /// </summary>
        private void selChanged_listBoxMacros(object sender, SelectionChangedEventArgs e)
        {
            iSelectedMacro = (sender as ListBox).SelectedIndex;            
            if (iSelectedMacro == -1)
            {
                RECStepsList.Clear();
                macrosMgr.ClearAllEvents();
                strLastSelectedMacros = "";                
                return;
            }

            MacRecords RecordsData = (MacRecords)(sender as ListBox).SelectedItem;
            strLastSelectedMacros = RecordsData.recName;
            macrosMgr.strMacroName = strLastSelectedMacros;

            if (!File.Exists(RecordsData.recPath))
                return;

            macrosMgr.ClearAllEvents();
            RECStepsList.Clear();
            btnInsertStep.Visibility = Visibility.Collapsed;

            CTMacroMgr.CTMACROMGRMACRODATA MacroData = macrosMgr.ImportFromFile(RecordsData.recPath);
            // Rebuilds the rows in the layout described for RECStepsList. For each i above 0, a
            // delay row for event i-1 with that event's dwEventDelayMs is added before event row
            // i. With 3 keys this gives E0, D0, E1, D1, E2, and the last event's delay gets no
            // row.
            for (int i = 0; i < MacroData.dwNumMacroKeys; i++)
            {
                if (i != 0)
                {
                    RECStepsList.Add(new RECStep(Convert.ToUInt32(i - 1), CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_NONE/*invalid*/, uint.MaxValue/*invalid*/, MacroData.stEventData[i - 1].dwEventDelayMs, CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_NONE/*invalid*/, uiPID, "en-US"/*not used*/));                    
                }

                RECStepsList.Add(new RECStep(Convert.ToUInt32(i), MacroData.stEventData[i].eHookType, MacroData.stEventData[i].dwEventCode, 0, MacroData.stEventData[i].eEventAction, uiPID, System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name));
            }
        }

        /// <summary>
        /// If the selected index still equals the remembered one when this runs, the click is taken
        /// as a deselect. Clearing the selection then drives the -1 branch of
        /// selChanged_listBoxMacros.
        /// </summary>
        private void mouseDown_listBoxMacros(object sender, MouseButtonEventArgs e)
        {
            // unselect if click on selected macro
            if (iSelectedMacro == (sender as ListBox).SelectedIndex)
            {
                iSelectedMacro = -1;
                listBoxMacros.UnselectAll();
            }
        }

        private void macrosRecordings_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The insert button appears only for event rows. Delay rows have hookType NONE, and
        /// click_InsertMenuItem uses the selected row's eventIdx as the insert position.
        /// </summary>
        private void RECSteps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectedRECStep = (sender as ListBox).SelectedIndex;
            if (iSelectedRECStep == -1)
            {
                btnInsertStep.Visibility = Visibility.Collapsed;
                return;
            }

            if (RECStepsList[iSelectedRECStep].hookType != CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_NONE)
            {
                btnInsertStep.Visibility = Visibility.Visible;
                return;
            }

            btnInsertStep.Visibility = Visibility.Collapsed;
        }

        private void RECSteps_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Acts as a toggle on the manager's recording flag.
        /// </summary>
        private void click_RECButton(object sender, RoutedEventArgs e)
        {
            if (macrosMgr.fRecording)
            {
                // Arms the trailing left-click removal in CBMacroStatusEvent for this stop.
                bRemovedLastLC = false;
                macrosMgr.fRecording = false;
                macrosMgr.StopRecording();

                // The empty catch swallows any failure from the save, including a null
                // SelectedItem when no macro is selected, so the controls are still re-enabled.
                try
                {
                    macrosMgr.strMacroName = (listBoxMacros.SelectedItem as MacRecords).recName;
                    macrosMgr.ExportToFile((listBoxMacros.SelectedItem as MacRecords).recPath);
                }
                catch
                { 
                
                }
                
                RECEnableControls(true);
                btnREC.IsChecked = false;
            }
            else
            {
                // The manager takes the current keyboard input language before capture starts.
                macrosMgr.SetInputLanguage(System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name);

                bool checkKeyboard = checkbox_Keyboard.IsChecked.Value;
                bool checkMouseButton = checkbox_MouseBtn.IsChecked.Value;
                bool checkMousePos = checkbox_MousePos.IsChecked.Value;
                // With no capture mode chosen, the toggle is reset and recording does not start.
                if (!checkKeyboard && !checkMouseButton && !checkMousePos)
                {
                    btnREC.IsChecked = false;
                    return;
                }

                // Makes sure a macro is selected, so that the callbacks and the stop branch always
                // have a path to export to.
                if (listBoxMacros.SelectedIndex == -1)
                {
                    AddNewRecording(true);
                }

                // The macro list, mode box and step list are locked while recording, so the
                // selected macro cannot change until capture stops.
                RECEnableControls(false);
                macrosMgr.StartRecording(checkKeyboard, checkMouseButton, checkMousePos);
                btnREC.IsChecked = true;             
            }            
        }

        /// <summary>
        /// While recording, the keyboard hook is switched on or off at once. Otherwise the state is
        /// only used when recording next starts.
        /// </summary>
        private void check_Keyboard(object sender, RoutedEventArgs e)
        {
            recMode.keyboardMode = (sender as CheckBox).IsChecked.Value;
            if (macrosMgr.fRecording)
                macrosMgr.SetKeyboardHook((sender as CheckBox).IsChecked.Value);
        }

        private void check_MouseBtn(object sender, RoutedEventArgs e)
        {
            recMode.mouseBtnMode = (sender as CheckBox).IsChecked.Value;
            if (macrosMgr.fRecording)
                macrosMgr.SetMouseHook((sender as CheckBox).IsChecked.Value);
        }

        /// <summary>
        /// Mouse position capture has no live hook switch; its box is only read when recording
        /// starts.
        /// </summary>
        private void check_MousePos(object sender, RoutedEventArgs e)
        {
            recMode.mousePosMode = (sender as CheckBox).IsChecked.Value;
        }

        /// <summary>
        /// When checked, the box text is stripped of spaces, parsed and clamped, then applied as a
        /// constant delay. Text that fails to parse, such as "", "abc" or an overflowing
        /// "99999999999", becomes 1. "0" becomes 1, and "70000" becomes 65535. When unchecked, the
        /// recorded timing is used and the value passed is 0.
        /// </summary>
        private void click_InsertDelay(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked.Value)
            {
                uint userValue = 0;
                textbox_Delay.Text = textbox_Delay.Text.Replace(" ", "");
                if (!uint.TryParse(textbox_Delay.Text, out userValue))
                {
                    textbox_Delay.Text = MIN_REC_DELAY.ToString();
                    userValue = MIN_REC_DELAY;
                }

                if (userValue < MIN_REC_DELAY)
                {
                    textbox_Delay.Text = MIN_REC_DELAY.ToString();
                    userValue = MIN_REC_DELAY;
                }

                if (userValue > MAX_REC_DELAY)
                {
                    textbox_Delay.Text = MAX_REC_DELAY.ToString();
                    userValue = MAX_REC_DELAY;
                }
                
                macrosMgr.SetDelay(CTMacroMgr.CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_CONSTANT, userValue);
            }
            else
            {
                macrosMgr.SetDelay(CTMacroMgr.CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_ACTUAL, 0);
            }
        }

        /// <summary>
        /// Clears keyboard focus, then applies the same strip, parse and clamp steps as
        /// click_InsertDelay and sends the result to the manager as a constant delay.
        /// </summary>
        private void lostfoc_texboxDelay(object sender, RoutedEventArgs e)
        {
            Keyboard.ClearFocus();
            uint userValue = 0;
            textbox_Delay.Text = textbox_Delay.Text.Replace(" ", "");
            if (!uint.TryParse(textbox_Delay.Text, out userValue))
            {
                textbox_Delay.Text = MIN_REC_DELAY.ToString();
                userValue = MIN_REC_DELAY;
            }

            if (userValue < MIN_REC_DELAY)
            {
                textbox_Delay.Text = MIN_REC_DELAY.ToString();
                userValue = MIN_REC_DELAY;
            }

            if (userValue > MAX_REC_DELAY)
            {
                textbox_Delay.Text = MAX_REC_DELAY.ToString();
                userValue = MAX_REC_DELAY;
            }
            
            macrosMgr.SetDelay(CTMacroMgr.CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_CONSTANT, userValue);
        }

        // enter key
        private void KeyDown_Delay(object sender, KeyEventArgs e)
        {
            if (e == null)
                return;
            if (e.Key == Key.Return)
            {
                lostfoc_texboxDelay(sender, null);
            }
        }

        private void PreviewTextInput_Delay(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Returns false if the text has any non-digit character, so "12a" is rejected; an empty
        /// string passes.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9]");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Enables or disables the window's editing controls as a group; it is called with false
        /// when recording starts and with true when it ends.
        /// </summary>
        private void RECEnableControls(bool bEnable)
        {
            btnClose.IsEnabled = bEnable;
            btnAddRecording.IsEnabled = bEnable;
            labAddRecording.IsEnabled = bEnable;
            listBoxMacros.IsEnabled = bEnable;
            grdRecordMode.IsEnabled = bEnable;
            btnInsertStep.IsEnabled = bEnable;
            listBoxRECSteps.IsEnabled = bEnable;
            btnClearAll.IsEnabled = bEnable;
        
        }

        /// <summary>
        /// File.Create makes a new file or truncates an existing one to zero length, and Dispose
        /// releases the handle at once.
        /// </summary>
        public static void CreateEmptyFile(string filename)
        {            
            File.Create(filename).Dispose();
        }

        #region Callback

        /// <summary>
        /// Called once per captured event with its index and the delay since the previous event.
        /// Event 0 adds one row. Each later event first adds a delay row for the previous index,
        /// then its own row. For example, dwIndex 2 with a previous delay of 150 adds D1 showing
        /// 150, then E2. The list then scrolls to the newest row.
        /// </summary>
        public void CBMacroHookEvent(UInt32 dwIndex, CTMacroMgr.CTMACROMGRHOOKTYPE eHookType, UInt32 uintKeyIndex, double dPreviousDelay, CTMacroMgr.CTMACROMGREVENTACTION eEventAction)
        {            
            if (dwIndex == 0)
            {
                RECStepsList.Add(new RECStep(dwIndex, eHookType, uintKeyIndex, 0, eEventAction, uiPID, System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name));                
            }
            else
            {
                RECStepsList.Add(new RECStep(dwIndex - 1, CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_NONE/*invalid*/, uint.MaxValue/*invalid*/, dPreviousDelay, CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_NONE/*invalid*/, uiPID, "en-US"/*not used*/));

                RECStepsList.Add(new RECStep(dwIndex, eHookType, uintKeyIndex, 0, eEventAction, uiPID, System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name));                
                RECStepsList[RECStepsList.Count - 2].duration = dPreviousDelay;  // duration of prev step, correct the time faulted by mouse and keyboard interaction
            }            
            listBoxRECSteps.ScrollIntoView(listBoxRECSteps.Items[listBoxRECSteps.Items.Count - 1]);
        }

        /// <summary>
        /// A FULL state means the manager's buffer has no room. The macro is saved, the controls
        /// are unlocked and the user is told. A macro is always selected at this point, because
        /// click_RECButton creates one before capture starts.
        /// </summary>
        public void CBMacroStatusEvent(CTMacroMgr.CTMACROMGRHOOKTYPE eDevice, CTMacroMgr.CTMACROMGRHOOKSTATE eState)
        {
            if (eState == CTMacroMgr.CTMACROMGRHOOKSTATE.CTMACROMGRHOOKSTATE_FULL)
            {
                btnREC.IsChecked = false;
                macrosMgr.strMacroName = (listBoxMacros.SelectedItem as MacRecords).recName;
                macrosMgr.ExportToFile((listBoxMacros.SelectedItem as MacRecords).recPath);
                RECEnableControls(true);

                MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrRecordingBufferFull"), this.Title, MessageBoxButton.OK, MessageBoxResult.None);                
            }

            // lc hookup and release
            if (eState == CTMacroMgr.CTMACROMGRHOOKSTATE.CTMACROMGRHOOKSTATE_UP && eDevice == CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_MOUSE)
            {
                // At least two rows are needed: the trailing left-up event and the one before it.
                if (RECStepsList.Count <= 1)
                    return;

                try
                {
                    if (bRemovedLastLC == true)
                    {
                        return;
                    }

                    // If the newest row is a left-button up with key index 0, that event and the
                    // one before it are deleted. The higher index is deleted first so that the
                    // lower index still points to the same event. For example, with events 4
                    // (down) and 5 (up), DeleteStep(5) then DeleteStep(4). The file is then saved,
                    // the rows are rebuilt, and the flag stops a second removal.
                    UInt32 eventIdx = RECStepsList[RECStepsList.Count - 1].eventIdx;

                    if (RECStepsList[RECStepsList.Count - 1].eventAction == CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_MOUSEBUTTON_LEFTUP
                        && RECStepsList[RECStepsList.Count - 1].keyIdx == 0)
                    {
                        {
                            macrosMgr.DeleteStep(eventIdx);
                            macrosMgr.DeleteStep(eventIdx - 1);
                            macrosMgr.ExportToFile((listBoxMacros.SelectedItem as MacRecords).recPath);

                            RefreshRecorder();
                            bRemovedLastLC = true;
                        }
                    }
                }
                catch
                {

                }
            }
        }

        #endregion Callback

        #region listBoxMacros
        /// <summary>
        /// Runs when a macro name edit is committed. If another entry already has the new name, the
        /// editor is reopened and focused, an error is shown and nothing is saved. Otherwise the
        /// manager takes the entry's name and exports to its file, whose path this handler does not
        /// change.
        /// </summary>
        private void vc_texboxMacroName(object sender, RoutedPropertyChangedEventArgs<string> e)
        {            
            ClickToEditTextBox cTextBlock = (ClickToEditTextBox)sender;
            MacRecords r = (MacRecords)cTextBlock.DataContext;
            var selectedRec = MacrosList.IndexOf(r);

            string strMacroName = e.NewValue;
            for (int i = 0; i < MacrosList.Count; i++)
            {
                if (MacrosList[i].recName == e.NewValue && i != selectedRec)
                {
                    // foc back to edit preset name

                    TextBlock tblock = VisualTreeHelpers.FindChild<TextBlock>(cTextBlock);
                    tblock.Visibility = Visibility.Collapsed;

                    TextBox tbox = VisualTreeHelpers.FindChild<TextBox>(cTextBlock);
                    tbox.Visibility = Visibility.Visible;

                    tbox.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                    {
                        tbox.Focus();
                        MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrErrSameMacroName"), this.Title, MessageBoxButton.OK, MessageBoxResult.OK);
                        tbox.SelectAll();
                    }));
                    return;
                }
            }

            macrosMgr.strMacroName = MacrosList[selectedRec].recName;

            macrosMgr.ExportToFile(MacrosList[selectedRec].recPath);
        }

        /// <summary>
        /// Clears the manager and reloads it from the selected macro's file, then rebuilds the rows
        /// in the same layout as selChanged_listBoxMacros. This keeps row indexes in line with the
        /// manager after deletes or edits. It needs a selected macro with an existing file, which
        /// is why each caller exports first.
        /// </summary>
        private void RefreshRecorder()
        {
            macrosMgr.ClearAllEvents();
            RECStepsList.Clear();

            CTMacroMgr.CTMACROMGRMACRODATA MacroData = macrosMgr.ImportFromFile((listBoxMacros.SelectedItem as MacRecords).recPath);
            for (int i = 0; i < MacroData.dwNumMacroKeys; i++)
            {
                if (i != 0)
                {
                    RECStepsList.Add(new RECStep(Convert.ToUInt32(i - 1), CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_NONE/*invalid*/, uint.MaxValue/*invalid*/, MacroData.stEventData[i - 1].dwEventDelayMs, CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_NONE/*invalid*/, 0x3126/*not used*/, "en-US"/*not used*/));
                }
                RECStepsList.Add(new RECStep(Convert.ToUInt32(i), MacroData.stEventData[i].eHookType, MacroData.stEventData[i].dwEventCode, 0, MacroData.stEventData[i].eEventAction, uiPID, System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name));
            }
        }
        #endregion listBoxMacros

        #region listBoxRECSteps
        /// <summary>
        /// Keyboard rows change their key index, and mouse rows change their event action code. For
        /// any other hook type the edit type stays at the cast -1 and the value stays at
        /// uint.MaxValue. After the save the rows are rebuilt, which loses the selection, so the
        /// same index is selected again.
        /// </summary>
        private void vc_texcomboxRECStep(object sender, RoutedPropertyChangedEventArgs<uint> e)
        {
            ClickToEditTextBoxCombox cTextBlockCombox = (ClickToEditTextBoxCombox)sender;
            RECStep r = (RECStep)cTextBlockCombox.DataContext;
            var selectedRECStep = RECStepsList.IndexOf(r);

            UInt32 newValue = System.UInt32.MaxValue;
            CTMacroMgr.CTMACROMGREDITTYPE eEditType = unchecked((CTMacroMgr.CTMACROMGREDITTYPE)(-1));
            CTMacroMgr.CTMACROMGREVENTACTION eAction = RECStepsList[selectedRECStep].eventAction;
            if (RECStepsList[selectedRECStep].hookType == CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_KEYBOARD)
            {
                eEditType = CTMacroMgr.CTMACROMGREDITTYPE.CTMACROMGREDITTYPE_KEYBOARD_KEYINDEX;
                newValue = e.NewValue;
            }
            if (RECStepsList[selectedRECStep].hookType == CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_MOUSE)
            {
                eEditType = CTMacroMgr.CTMACROMGREDITTYPE.CTMACROMGREDITTYPE_MOUSE_EVENTACTIONCODE;
                newValue = e.NewValue;
            }
            macrosMgr.EditStep(RECStepsList[selectedRECStep].eventIdx, eEditType, newValue);
                        
            macrosMgr.ExportToFile((listBoxMacros.SelectedItem as MacRecords).recPath);
            RefreshRecorder();
            listBoxRECSteps.SelectedIndex = selectedRECStep;
        }

        /// <summary>
        /// A delay row carries the earlier event's index, so EditDelay changes that event's delay,
        /// matching how the rows were built on import. Clamped values are also written back to the
        /// row so the display matches. For example, "0" becomes 1 and "100000" becomes 65535.
        /// </summary>
        private void vc_texboxRECStepDelay(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            ClickToEditTextBox cText = (ClickToEditTextBox)sender;
            RECStep r = (RECStep)cText.DataContext;
            var selectedRECStep = RECStepsList.IndexOf(r);

            uint oldValue = UInt32.Parse(e.OldValue);

            uint newValue = 0;
            if (!uint.TryParse(e.NewValue.Replace(" ", ""), out newValue))
            {                
                newValue = MIN_REC_DELAY;
                RECStepsList[selectedRECStep].duration = Convert.ToDouble(MIN_REC_DELAY);
            }
            if (newValue < MIN_REC_DELAY)
            {                
                newValue = MIN_REC_DELAY;
                RECStepsList[selectedRECStep].duration = Convert.ToDouble(MIN_REC_DELAY);
            }
            if (newValue > MAX_REC_DELAY)
            {         
                newValue = MAX_REC_DELAY;
                RECStepsList[selectedRECStep].duration = Convert.ToDouble(MAX_REC_DELAY);
            }            

            // If the manager rejects the new delay, the buffer-full message is shown and the row
            // displays the minimum. Otherwise the macro is saved; no rebuild is needed because the
            // indexes do not change.
            if (!macrosMgr.EditDelay(RECStepsList[selectedRECStep].eventIdx, newValue))
            {
                MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrRecordingBufferFull"), this.Title, MessageBoxButton.OK, MessageBoxResult.None);                                
                RECStepsList[selectedRECStep].duration = Convert.ToDouble(MIN_REC_DELAY);
            }
            else
            {
                macrosMgr.ExportToFile((listBoxMacros.SelectedItem as MacRecords).recPath);
            }
        }

        /// <summary>
        /// Deletes the event in the manager, then removes its delay row (the next row) before its
        /// own row, so the lower index still refers to the event row. For example, deleting E1 at
        /// index 2 in E0, D0, E1, D1, E2 removes index 3 and then 2. The last row has no delay row
        /// after it, and the out-of-range removal is swallowed. The save and rebuild then renumber
        /// the rows.
        /// </summary>
        private void click_btnRECStepsListThrashbin(object sender, RoutedEventArgs e)
        {
            RECStep r = (RECStep)(sender as Button).DataContext;
            var selectedRECStep = listBoxRECSteps.Items.IndexOf(r);
            UInt32 eventIdx = RECStepsList[selectedRECStep].eventIdx;
            
            macrosMgr.DeleteStep(eventIdx);
            
            try {   
                RECStepsList.RemoveAt(selectedRECStep + 1);
            } catch { }
            
            RECStepsList.RemoveAt(selectedRECStep);
            macrosMgr.ExportToFile((listBoxMacros.SelectedItem as MacRecords).recPath);
            RefreshRecorder();
        }

        private void click_btnRECStepsListReorder(object sender, RoutedEventArgs e)
        {

        }

        private void click_btnRECStepsListReorder(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// One-shot handler that opens a newly inserted row in edit mode. Keyboard rows show and
        /// focus the key TextBox with its text selected. Mouse rows show and focus the ComboBox.
        /// Focus is deferred until the row has loaded.
        /// </summary>
        private void RECStepBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListBoxItem).Loaded -= RECStepBoxItem_Loaded;

            var clickToEditTextBoxCombox = VisualTreeHelpers.FindChild<ClickToEditTextBoxCombox>(sender as ListBoxItem);

            // This gets the sub TextBlock control
            TextBlock tblock = VisualTreeHelpers.FindChild<TextBlock>(clickToEditTextBoxCombox);
            tblock.Visibility = Visibility.Collapsed;

            if (clickToEditTextBoxCombox.EventType == CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_KEYBOARD)
            {
                // This gets the sub TexBox control
                TextBox tbox = VisualTreeHelpers.FindChild<TextBox>(clickToEditTextBoxCombox);
                tbox.Visibility = Visibility.Visible;

                tbox.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                   {
                       tbox.Focus();
                       tbox.SelectAll();
                   }));
            }
            else if (clickToEditTextBoxCombox.EventType == CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_MOUSE)
            {
                // This gets the sub ComboBox control
                ComboBox cbox = VisualTreeHelpers.FindChild<ComboBox>(clickToEditTextBoxCombox);
                cbox.Visibility = Visibility.Visible;

                cbox.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                {
                    cbox.Focus();
                }));
            }
        }
        #endregion listBoxRECSteps

        /// <summary>
        /// Escape is marked handled here, so later handlers on its route do not act on it.
        /// </summary>
        private void KeyDown_Window(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
            }
        }

        #region Insert

        /// <summary>
        /// Builds a fresh context menu on each click. It has four themed items, each tagged with
        /// its InsertType, all routed to click_InsertMenuItem, and it opens at once.
        /// </summary>
        private void click_btnInsertStep(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = new ContextMenu();
            MenuItem mi1 = new MenuItem();
            MenuItem mi2 = new MenuItem();
            MenuItem mi3 = new MenuItem();
            MenuItem mi4 = new MenuItem();
            mi1.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("OptionComboBoxMenuItemStyle");
            mi2.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("OptionComboBoxMenuItemStyle");
            mi3.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("OptionComboBoxMenuItemStyle");
            mi4.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("OptionComboBoxMenuItemStyle");            
            mi1.Header = MalcolmUtil.GetResourceString("resStrKeyDown");
            mi2.Header = MalcolmUtil.GetResourceString("resStrKeyUp");
            mi3.Header = MalcolmUtil.GetResourceString("resStrMouseDown");
            mi4.Header = MalcolmUtil.GetResourceString("resStrMouseUp");
            mi1.Tag = InsertType.KeyDown;
            mi2.Tag = InsertType.KeyUp;
            mi3.Tag = InsertType.MouseDown;
            mi4.Tag = InsertType.MouseUp;
            mi1.Click += new RoutedEventHandler(click_InsertMenuItem);
            mi2.Click += new RoutedEventHandler(click_InsertMenuItem);
            mi3.Click += new RoutedEventHandler(click_InsertMenuItem);
            mi4.Click += new RoutedEventHandler(click_InsertMenuItem);
            contextMenu.Items.Add(mi1);
            contextMenu.Items.Add(mi2);
            contextMenu.Items.Add(mi3);
            contextMenu.Items.Add(mi4);
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// A step is selected here, since the insert button is shown only when an event row is
        /// selected.
        /// </summary>
        private void click_InsertMenuItem(object sender, RoutedEventArgs e)
        {
            InsertType insertType = (InsertType)(sender as MenuItem).Tag;
            UInt32 insertAfterEventIdx = RECStepsList[listBoxRECSteps.SelectedIndex].eventIdx;            
            CTMacroMgr.CTMACROMGRHOOKTYPE eHookType = unchecked((CTMacroMgr.CTMACROMGRHOOKTYPE)(-1));
            CTMacroMgr.CTMACROMGREVENTACTION eAction = unchecked((CTMacroMgr.CTMACROMGREVENTACTION)(-1));
            switch (insertType)
            { 
                case InsertType.KeyDown:
                    {
                        eHookType = CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_KEYBOARD;
                        eAction = CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_DOWN;
                        break;
                    }
                case InsertType.KeyUp:
                    {
                        eHookType = CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_KEYBOARD;
                        eAction = CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_UP;
                        break;
                    }
                case InsertType.MouseDown:
                    {
                        eHookType = CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_MOUSE;
                        eAction = CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_MOUSEBUTTON_LEFTDOWN;
                        break;
                    }
                case InsertType.MouseUp:
                    {
                        eHookType = CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_MOUSE;
                        eAction = CTMacroMgr.CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_MOUSEBUTTON_LEFTUP;
                        break;
                    }
            }

            int selectedRECStep = listBoxRECSteps.SelectedIndex;
            // Mouse inserts are always a left-button event with key index 0. Keyboard inserts
            // start with key index uint.MaxValue until the user picks a key in the editor.
            UInt32 insertKeyIdx = (eHookType == CTMacroMgr.CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_MOUSE) ? 0 : uint.MaxValue;
            // Uses the constant delay box value when that option is checked, and the minimum delay
            // otherwise.
            UInt32 insertDelayInMs = (checkbox_InsertDelay.IsChecked.Value) ? uint.Parse(this.textbox_Delay.Text) : MIN_REC_DELAY;
            
            // A failed insert is reported with the buffer-full message, and the rows are left
            // unchanged.
            if (!macrosMgr.InsertStep(insertAfterEventIdx, eAction, insertKeyIdx, insertDelayInMs))
            {
                MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrRecordingBufferFull"), this.Title, MessageBoxButton.OK, MessageBoxResult.None);                
            }
            else
            {
                // The row is placed at the selected index without a delay row. It then opens in
                // edit mode, and committing the edit rebuilds the list through RefreshRecorder.
                // InsertStep puts the new event at the selected event's index, so the row carries
                // that index.
                RECStepsList.Insert(selectedRECStep, new RECStep(insertAfterEventIdx, eHookType, insertKeyIdx, 0, eAction, 0x3126, "en-US"));

                // UpdateLayout forces the new row's container to be created, so that
                // ContainerFromIndex can return it and the edit handler can be attached.
                listBoxRECSteps.SelectedIndex = selectedRECStep;
                listBoxRECSteps.UpdateLayout();
                ListBoxItem insertedItem = listBoxRECSteps.ItemContainerGenerator.ContainerFromIndex(selectedRECStep) as ListBoxItem;
                if (insertedItem != null)
                    insertedItem.Loaded += RECStepBoxItem_Loaded;
            }
        }

        /// <summary>
        /// Marks every key except Up and Down as handled during the preview pass, so only the arrow
        /// keys go on to the list box.
        /// </summary>
        private void listbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // prevent keyboard's pressing up/down keys to hover(move the focusing between) controls in listbox
            if (e.Key != Key.Up && e.Key != Key.Down)
            { //If not arrow key set focus to true - key handled
                e.Handled = true;
            }
        }

        #endregion Insert
    }
}
