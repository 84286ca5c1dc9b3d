/*
 * Drives a WPF settings page for one connected device. It shows the firmware version and when
 * firmware updates were last checked, shows audio-prompt and auto-standby controls only when the
 * HID controller reports support for them, and runs a factory restore whose steps depend on the
 * device name. The constructor resolves a firmware update ID from the device name and registers
 * HID callbacks. The controls are filled lazily, on the first Loaded event or on ResetPage(true),
 * through InitializePage. InitializePage fills the HID controls first and then the firmware
 * information. The bUpdateUI flag stays raised during that fill so that selections made by code
 * are not sent back to the device.
 */
namespace ZalnoBex.SBConV1
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Resources;
    using System.Windows.Data;
    using System.Globalization;
    using System.Windows.Media.Animation;
    using ZalnoBex.UI.Framework.Services;
    using Platform = Talrerio.Platform;

    /// <summary>
    /// Maps null to Hidden, which keeps the element's layout space, and maps any non-null value,
    /// including an empty string or false, to Visible. ConvertBack throws, so the converter suits
    /// one-way bindings only.
    /// </summary>
    public class VisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public partial class SettingsDevicePage : System.Windows.Controls.Page
    {
        /// <summary>
        /// True means the next Loaded event will initialize the page. ResetPage(false) sets it back
        /// to true so that the refresh waits until the page loads again.
        /// </summary>
        private bool bFirstLaunch = true;
        private Library.MalcolmControl MalcolmCtrl = null;
        private Library.CTAudioLibrary AudioLibrary = null;
        private Talrerio.Platform.Devices.Models.Device device;
        
        /// <summary>
        /// Set while InitializePage fills the controls. cmbAudioPrompt_SelectionChanged returns
        /// early while it is true, so an index chosen by code is not written to the device.
        /// </summary>
        private bool bUpdateUI;
        private Talrerio.Platform.HIDMgr.HIDControl hidCtrl = null;
        /// <summary>
        /// Resolved once in the constructor from the device name. When it is null or empty,
        /// UpdateLastCheckedFWInfo hides every firmware-check control.
        /// </summary>
        private string strFirmwareID = "";
        /// <summary>
        /// HH gives a 24-hour hour while tt still appends the AM/PM designator, so 14:07 renders as
        /// "14:07 PM". The month abbreviation follows the current culture.
        /// </summary>
        private const string TimeStampFormat = "dd-MMM-yy HH:mm tt";
        private ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel parentViewModel;

        public SettingsDevicePage(
            Talrerio.Platform.Devices.Models.Device deviceTemp,
            ZalnoBex.SBConV1.Library.MalcolmControl malCtrl,
            ZalnoBex.SBConV1.Library.CTAudioLibrary TempAudioLibrary,
            Talrerio.Platform.HIDMgr.HIDControl hidCtrlTemp,
            ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel AParentViewModel)
        {
            this.InitializeComponent();

            parentViewModel = AParentViewModel;
            MalcolmCtrl = malCtrl;
            AudioLibrary = TempAudioLibrary;
            this.device = deviceTemp;

            string hardwareID = "";

            // Device names not listed here leave hardwareID empty. The same name checks recur in
            // btnRestoreDefault_Click.
            switch (this.device.DeviceName)
            {
                case "Appo":
                    hardwareID = "USB_VID_041E_PID_3126";
                    break;
                case "AppoGer":
                    hardwareID = "USB_VID_041E_PID_3128";
                    break;
                case "AppoNor":
                    hardwareID = "USB_VID_041E_PID_3129";
                    break;
                case "Cody":
                    hardwareID = "USB_VID_041E_PID_3127";
                    break;
                case "Kratos2":
                    hardwareID = "USB_VID_041E_PID_30CA";
                    break;
                case "Avenger":
                    hardwareID = "USB_VID_041E_PID_3247";
                    break;
            }
            strFirmwareID = Library.ProductInfo.GetFirmwareUpdateID(hardwareID);

            hidCtrl = hidCtrlTemp;
            // When no HID controller is passed in, no callbacks are registered, and
            // InitializeHIDControls later collapses both HID grids.
            if (hidCtrl != null)
            {
                // Lets changes reported by the device update the combo box and the checkbox
                // through the two callback methods below.
                hidCtrl.SetCBFnAudioPrompt(new Talrerio.Platform.HIDMgr.HIDControl.PFNCBAudioPromptCtrl(CBAudioPromptCtrl));
                hidCtrl.SetCBFnAutoSleepMode(new Talrerio.Platform.HIDMgr.HIDControl.PFNCBAutoSleepMode(CBAutoSleepMode));
            }

        }

        /// <summary>
        /// Uses the reported mode directly as a combo box index, the same way InitializeHIDControls
        /// uses GetCurrentAudioPrompt. Outside InitializePage bUpdateUI is false, so this selection
        /// change also reaches cmbAudioPrompt_SelectionChanged and is passed to
        /// SetCurrentAudioPrompt.
        /// </summary>
        public void CBAudioPromptCtrl(int iAudioPromptMode)
        {
            cmbAudioPrompt.SelectedIndex = iAudioPromptMode;
        }

        /// <summary>
        /// Setting IsChecked from code does not raise Click, so this refresh is not written back
        /// through cbAutoStandby_Click. The On/Off caption is recomputed to match.
        /// </summary>
        public void CBAutoSleepMode(bool bAutoSleep)
        {
            this.cbAutoStandby.IsChecked = bAutoSleep;
            this.cbAutoStandby.Content = ((bool)this.cbAutoStandby.IsChecked) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
        }

        /// <summary>
        /// With true, refreshes immediately. With false, only re-arms bFirstLaunch so that
        /// SettingsDevicePg_Loaded rebuilds the page the next time it loads.
        /// </summary>
        public void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                this.bFirstLaunch = false;
                this.InitializePage();
            }
            else
            {
                this.bFirstLaunch = true;
            }
        }

        private void InitializePage()
        {
            /*
             * This method is called to initialize all UI components. It is called when the
             * page is first loaded.
             */
            string strTemp = "";
            string strDeviceName = "";
            string strSerialNo = "";

            // Raised before any control is filled so that the selection set in
            // InitializeHIDControls is not echoed back to the device.
            this.bUpdateUI = true;

            // Initialized HID Controls ... Audio Prompt and Auto-sleep mode
            this.InitializeHIDControls();

            // The gap above the restore button appears only when at least one HID grid is visible.
            // For that reason this check must run after InitializeHIDControls has decided both
            // grids' visibility.
            if ((this.gridAudioPrompt.Visibility == Visibility.Visible) ||
                (this.gridAutoStandby.Visibility == Visibility.Visible))
            {
                this.gridGapB4RestoreDefault.Visibility = Visibility.Visible;
            }
            else 
            {
                this.gridGapB4RestoreDefault.Visibility = Visibility.Collapsed;
            }

            // The boolean result is not checked here. The labels take whatever the ref strings
            // hold afterwards, and those strings start out empty.
            MalcolmUtil.GetFirmwareVersion( MalcolmCtrl, strFirmwareID, ref strTemp, ref strDeviceName, ref strSerialNo );
            this.lblDeviceName.Content = strDeviceName;
            this.lblVersion.Content = MalcolmUtil.GetResourceString("resStrFirmwareVersion") + " " + strTemp;

            UpdateLastCheckedFWInfo();
            
            // Cleared last, so that only later user-driven selection changes reach the device.
            this.bUpdateUI = false;
        }
        // BackBtn click event handler
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each feature is probed separately with IsFeatureAvailable, and its grid is shown only
        /// when that feature is supported.
        /// </summary>
        private void InitializeHIDControls()
        {
            /*
             * This method is usually called when a new HIDControl object (i.e. one for a new
             * device) is used.
             */

            if (hidCtrl == null)
            {
                this.gridAudioPrompt.Visibility = Visibility.Collapsed;
                this.gridAutoStandby.Visibility = Visibility.Collapsed;
                return;
            }
        
            ///////////////// Audio Prompt Control /////////////////
            this.cmbAudioPrompt.Items.Clear();

            // The audio-prompt grid becomes visible whenever the feature is reported, even if
            // enumeration then fails and the combo box stays empty.
            if (hidCtrl.IsFeatureAvailable((uint)CTHIDRpALibrary.HIDControl.CTEP_HIDFEATUREID.HIDFEATUREID_OSDCONTROL, (uint)CTHIDRpALibrary.HIDControl.CTHP_DEVICECONTROL.DEVICECONTROL_GetSupportedAudioPromptControl) == true)
            {
                // The device supports Audio Prompt Control, enumerate and show the items
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl ctAudioPrompts = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl();
                if (hidCtrl.EnumAudioPrompts(ref ctAudioPrompts) == true)
                {
                    // Populate the audio prompt (AP) languages
                    for (uint i = 0; i < ctAudioPrompts.dwTotalNumberOfAudioPromptControl; i++)
                    {
                        string strAP;

                        // Each enumerated control value indexes Constants.daAudioPrompt to get the
                        // display text. The Tag stores the value as a UInt16 string, so value 3
                        // gives Tag "3", which cmbAudioPrompt_SelectionChanged later sends to the
                        // device.
                        strAP = Library.Constants.daAudioPrompt[(int)ctAudioPrompts.dwAudioPromptControlArray[i]];
                        cmbAudioPrompt.Items.Add(this.CreateAudioPromptComboBoxItem(strAP,
                                                    Convert.ToUInt16(ctAudioPrompts.dwAudioPromptControlArray[i]).ToString()));
                    }

                    // Done adding the languages, resize the combo box to fit the largest language
                    Util.FitComboBoxToContents(ref cmbAudioPrompt, 10);
                }
                
                // Select the current audio prompt
                if (cmbAudioPrompt.Items.Count > 0)
                {
                    // Runs only when items exist. The device's current prompt is used as a
                    // position in the list built above.
                    cmbAudioPrompt.SelectedIndex = hidCtrl.GetCurrentAudioPrompt();
                }

                // Enable the controls
                this.gridAudioPrompt.Visibility = Visibility.Visible;
            }
            else
            {
                this.gridAudioPrompt.Visibility = Visibility.Collapsed;
            }

            ///////////////// Auto sleep mode /////////////////

            if (hidCtrl.IsFeatureAvailable((uint)CTHIDRpALibrary.HIDControl.CTEP_HIDFEATUREID.HIDFEATUREID_SLEEPMODECONTROL, (uint)CTHIDRpALibrary.HIDControl.CTHP_SLEEPMODECONTROL.SLEEPMODE_AutoHostSleep) == true)
            {
                // Reads the device's current auto-sleep state and mirrors it in the checkbox and
                // its On/Off caption before showing the grid.
                bool bAutoSleep = hidCtrl.GetCurrentAutoSleepMode();
                this.cbAutoStandby.IsChecked = bAutoSleep;
                this.cbAutoStandby.Content = ((bool)this.cbAutoStandby.IsChecked) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
                this.gridAutoStandby.Visibility = Visibility.Visible;
            }
            else
            {
                this.gridAutoStandby.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds an item whose Content is the display text and whose Tag is the value string read
        /// back on selection. It returns null when the text is empty.
        /// </summary>
        private ComboBoxItem CreateAudioPromptComboBoxItem(string AContent, string ALang)
        {
            ComboBoxItem cbiTemp = null;

            if (AContent != "")
            {
                cbiTemp = new ComboBoxItem();
                {
                    cbiTemp.Content = AContent;
                    cbiTemp.Tag = ALang;
                }
            }

            return cbiTemp;
        }

        /// <summary>
        /// Sends the selected item's Tag string to the device. Any exception from the cast or the
        /// device call is swallowed, so the combo box keeps the new selection either way.
        /// </summary>
        private void cmbAudioPrompt_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.bUpdateUI)
            {
                return;
            }
            if (cmbAudioPrompt.SelectedIndex >= 0)
            {
                try
                {
                    ComboBoxItem cbi = (ComboBoxItem)cmbAudioPrompt.SelectedItem;
                    if ((cbi != null) && (cbi.Tag is string))
                    {
                        string strTemp = (string)cbi.Tag;
                        hidCtrl.SetCurrentAudioPrompt(strTemp);
                    }
                }
                catch { }
            }
        }

        private void OnAudioPromptCtrlChangedEvent()
        {
        }

        /// <summary>
        /// After the user confirms, the restore runs in a fixed order. Kratos2 restores its
        /// firmware profile and resets user settings, and a failure there only shows a message
        /// before the remaining steps continue. Avenger resets its profiles, and both Avenger and
        /// Kratos2 revert their EQ presets. The Appo variants restore keyboard repeat settings.
        /// Then the HID device is reset, start-up launch is re-enabled, and the completion message
        /// is shown.
        /// </summary>
        private void btnRestoreDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The Appo variants and Cody get the generic confirmation text, while every other
            // device name gets the device-specific text.
            if (MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString(
                                             ((device.DeviceName == "Appo") || (device.DeviceName == "AppoGer") || (device.DeviceName == "AppoNor") || (device.DeviceName == "Cody")) ? "resStrMsgConfirmFactoryResetGeneric":"resStrMsgConfirmFactoryReset"),
                                             MalcolmUtil.AppName,
                                             MessageBoxButton.OKCancel,
                                             MessageBoxResult.None) == MessageBoxResult.OK)
            {
                if (this.device.DeviceName == "Kratos2")
                {
                    try
                    {
                        Platform.Profiles.FirmwareProfile.ProfileManager kratosProfileManager = Platform.Profiles.FirmwareProfile.ProfileManagerPool.Instance.GetProfileManager(this.device);
                        kratosProfileManager.Restore();
                        Platform.Storage.UserManager.Instance.UserSettingsIO.Reset();
                    }
                    catch (Exception)
                    {
                        // The second argument is the fallback text used when the resource lookup
                        // finds nothing.
                        MalcolmUtil.ShowMessageBox(ZalnoBex.MB.Utilities.Utility.GetResourceString("resRestoreFailed", "Restore failed. Please try again."),
                                          MalcolmUtil.AppName,
                                          MessageBoxButton.OK,
                                          MessageBoxResult.None);
                    }
                    
                }

                if (this.device.DeviceName == "Avenger")
                {
                    // Resets both the firmware-side profiles and the JSON lighting profiles, each
                    // only when its pool returns a manager for this device.
                    Platform.Profiles.FirmwareProfile.ProfileManager avengerProfileManager = Platform.Profiles.FirmwareProfile.ProfileManagerPool.Instance.GetProfileManager(this.device);
                    if (avengerProfileManager != null)
                    {
                        (avengerProfileManager as Platform.Profiles.FirmwareProfile.AvengerSWProfileManager).ResetAllFactoryProfiles();
                    }
                    
                    Platform.Profiles.Lighting.JsonOnly.ProfileManager JsonOnlyProfileManager = Platform.Profiles.Lighting.JsonOnly.ProfileManagerPool.Instance.GetProfileManager(this.device);
                    if (JsonOnlyProfileManager != null)
                    {
                        JsonOnlyProfileManager.ResetAllFactoryProfiles();
                    }
                }

                
                if (this.device.DeviceName == "Avenger" || this.device.DeviceName == "Kratos2")
                {
                    // The "SpeakerEq" preset service is reverted only when it exists and is an
                    // EqPresetService.
                    Platform.Storage.Preset.IPresetService eqPresetService = Platform.Storage.Preset.PresetServicePool.Instance.GetPresetService(this.device, "SpeakerEq");
                    if (eqPresetService != null)
                    {
                        Platform.Storage.Preset.Eq.EqPresetService avengerEqService = eqPresetService as Platform.Storage.Preset.Eq.EqPresetService;
                        if (avengerEqService != null)
                        {
                            avengerEqService.RevertAllFactoryPresets();
                        }
                    }
                }

                if (this.device.DeviceName == "Appo" || this.device.DeviceName == "AppoGer" || this.device.DeviceName == "AppoNor")
                {
                    // Runs only for the three Appo names. Cody is not included.
                    KeyboardPerformanceMenuPage.RestoreRepeatDelayAndRate();
                }  

                // Skipped when the page has no HID controller.
                if ( this.hidCtrl != null ) 
                   this.hidCtrl.ResetHIDDevice();

                // Turns running at system start-up back on, then fires a LaunchViewModel event
                // tagged "RunAtSystemStartUpSetToDefault" so that listeners can reflect the
                // restored default.
                ZalnoBex.MB.Utilities.Utility.RunAtSystemStartUp(true);
                ZalnoBex.UI.Framework.Events.SimpleEventDispatcher.Fire(ZalnoBex.UI.Framework.Events.SimpleEventType.LaunchViewModel, "RunAtSystemStartUpSetToDefault");

                MalcolmUtil.ShowMessageBox(ZalnoBex.MB.Utilities.Utility.GetResourceString("resRestoreCompleted", "Restore completed."),
                                 MalcolmUtil.AppName,
                                 MessageBoxButton.OK,
                                 MessageBoxResult.None);
            }
        }

        /// <summary>
        /// Loaded can fire each time the page is shown. The flag limits initialization to once per
        /// ResetPage(false) or construction.
        /// </summary>
        private void SettingsDevicePg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                this.bFirstLaunch = false;
                this.InitializePage();
            }
        }

        /// <summary>
        /// Sends the new checked state to the device. The On/Off caption is not changed here. The
        /// checkbox is only reachable when hidCtrl is set, because InitializeHIDControls collapses
        /// its grid otherwise.
        /// </summary>
        private void cbAutoStandby_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.hidCtrl.SetCurrentAutoSleepMode(cbAutoStandby.IsChecked == true);
        }

        private void UpdateLastCheckedFWInfo()
        {
            /*
             * This method display when the firmware update was last checked and if
             * an update is available. The info is obtained from the FWUpdateManager.
             */
            if (string.IsNullOrEmpty(this.strFirmwareID) == true)
            {
                this.lblLastCheckedFW.Visibility = Visibility.Collapsed;
                this.btnCheckFW.Visibility = Visibility.Collapsed;
                this.imgUpdateFWBubble.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                this.lblLastCheckedFW.Visibility = Visibility.Visible;
                this.btnCheckFW.Visibility = Visibility.Visible;
                this.imgUpdateFWBubble.Visibility = Visibility.Visible;
            }

            // The ID is set first so that the date read here and the latest-version lookup in
            // ShowUpdateFWNotification refer to this device's firmware.
            Library.FWUpdateManager.SetFirmwareID(this.strFirmwareID);
            DateTime dt = Library.FWUpdateManager.GetLastCheckFirmwareUpdateDate();
            string strLastChecked;
            // Zero ticks is default(DateTime), which is treated as never checked and shown as "-".
            if (dt.Ticks == 0)
            {
                strLastChecked = "-";
            }
            else
            {
                strLastChecked = dt.ToString(TimeStampFormat);
            }

            this.lblLastCheckedFW.Text = MalcolmUtil.GetResourceString("resStrLastChecked") + " " + strLastChecked;

            // Show the update icon is there's any newer firmware available
            ShowUpdateFWNotification();
        }

        /// <summary>
        /// Shows the update bubble only when the latest known version is strictly newer. For
        /// example, current "1.2.3" against latest "1.3.0" shows it, while an equal or older latest
        /// version collapses it.
        /// </summary>
        private void ShowUpdateFWNotification()
        {
            string strFirmID = this.strFirmwareID;
            string strDevice = "";
            // Starts as "0.0.0" so that Version can still parse it if GetFirmwareVersion leaves it
            // unchanged.
            string strCurFWVer = "0.0.0";
            string strSerNo = "";
            MalcolmUtil.GetFirmwareVersion(MalcolmCtrl, strFirmID, ref strCurFWVer, ref strDevice, ref strSerNo);

            Version curFWVersion = new Version(strCurFWVer);
            Version lastestFWVersion = new Version(Library.FWUpdateManager.GetLatestFWVersion());
            if (lastestFWVersion.CompareTo(curFWVersion) > 0)
            {
                this.imgUpdateFWBubble.Visibility = Visibility.Visible;
            }
            else
            {
                this.imgUpdateFWBubble.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs a manual check only when the firmware version can be read. It passes the ID, name
        /// and serial number to FWUpdateManager, then checks against the current version. Only the
        /// FailToCheck and FirmwareIsTheLatest results produce a message here.
        /// </summary>
        private void btnCheckFWUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string strFirmID = this.strFirmwareID;
            string strDevice = "";
            string strVer = "";
            string strSerNo = "";

            // Get the firmware version.
            if (MalcolmUtil.GetFirmwareVersion(MalcolmCtrl, strFirmID, ref strVer, ref strDevice, ref strSerNo) == true)
            {
                Util.PrintDebug("Current FW version= " + strVer);

                Library.FWUpdateManager.SetFirmwareID(strFirmID);
                Library.FWUpdateManager.SetDeviceName(strDevice);
                Library.FWUpdateManager.SetSerialNumer(strSerNo);
                
                // Refresh the firmware update server
                UpdateCheckStatus ret = Library.FWUpdateManager.CheckFirmwareUpdate(strVer, false);

                // Show appropriate msg if the checking has been failed.
                if (ret == UpdateCheckStatus.FailToCheck)
                {
                    MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrMsgFailToCheckUpdate"),
                                     MalcolmUtil.AppName,
                                     MessageBoxButton.OK,
                                     MessageBoxResult.None);
                }
                else if (ret == UpdateCheckStatus.FirmwareIsTheLatest)
                {
                    // The device name read above fills the placeholder in the resource's format
                    // string.
                    MalcolmUtil.ShowMessageBox(string.Format(MalcolmUtil.GetResourceString("resStrFirmwareIsUpToDate"), strDevice),
                                     MalcolmUtil.AppName,
                                     MessageBoxButton.OK,
                                     MessageBoxResult.None);    
                }
            }

            // Runs even when the version read failed, refreshing the last-checked text and the
            // update bubble.
            UpdateLastCheckedFWInfo();
        }
    }
}
