/*
 * Drives the LED lighting page for two HID controllers, an internal one and an external one, each
 * with its own on/off toggle, plus a master toggle (cbLEDONOF) that stays checked while either
 * side is on. Toggle handlers write the on/off state to the controllers. They keep the checkboxes
 * and captions in step, and then show or collapse cover rectangles that sit over controls when the
 * lights are off. Pattern and wave-direction handlers send a pattern to a controller through
 * SetPatternAllKey_Draven and switch the option panels. They then record the choice in
 * activePatternindex, NumColorGroup or activeDirection_*, re-read colours and mark the personal
 * profile for saving through bNeedToSavePersonal. UpdateProfileSelection matches the profile IDs
 * reported by the controllers against listLEDProfiles to select a row, and falls back to
 * SavePersonal when nothing matches.
 */
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Talrerio.SBConnect2.AE9.Library;
using ZalnoBex.SBConV1;

namespace ZalnoBex.AE5.Views.Lighting
{
    public partial class LightingMenuPage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Required by INotifyPropertyChanged so that WPF bindings can subscribe to property
        /// changes on the page.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region UI   Control  Functions
        /// <summary>
        /// Recomputes every cover rectangle and the master caption from the current checkbox
        /// states. It does nothing while gridLighting is not visible, so covers stay as they were
        /// until it is called again with the grid shown. A cover is Visible, sitting over the
        /// controls it guards, exactly when its toggle is off.
        /// </summary>
        private void UpdateOnOFFMode()
        {
            if (gridLighting.Visibility == Visibility.Visible)
            {
                this.CheckLightingMainPic();

                // IsChecked is a nullable bool, so comparing with true treats both false and null
                // as off, which shows the cover.
                rectCoverMultiband.Visibility = (cbLEDONOF_Internal.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                rectCoverMultiband_1.Visibility = (cbLEDONOF_External.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;

                // The SL1, SL2 and SL4 covers follow the master toggle, not either single-side
                // toggle.
                this.rectCoverMultibandSL1.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                this.rectCoverMultibandSL2.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                this.rectCoverMultibandSL4.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;

                // The master caption is taken from the resources resStrOn and resStrOff rather
                // than from the per-side ON/OFF strings.
                string strOn = (cbLEDONOF.IsChecked == true) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
                cbLEDONOF.Content = strOn;
            }
        }
        /// <summary>
        /// Same refresh as UpdateOnOFFMode but limited to the internal side. It leaves
        /// rectCoverMultiband_1 untouched and also relabels the internal toggle. It reads
        /// cbLEDONOF, so the master toggle must already hold its final state when this runs.
        /// </summary>
        private void UpdateOnOFFMode_Internal()
        {
            if (gridLighting.Visibility == Visibility.Visible)
            {
                rectCoverMultiband.Visibility = (cbLEDONOF_Internal.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;

                this.rectCoverMultibandSL1.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                this.rectCoverMultibandSL2.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                this.rectCoverMultibandSL4.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;

                string strOnoff_Internal = (cbLEDONOF_Internal.IsChecked == true) ? ONInternalLEDs : OFFInternalLEDs;
                cbLEDONOF_Internal.Content = strOnoff_Internal;

                string strOn = (cbLEDONOF.IsChecked == true) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
                cbLEDONOF.Content = strOn;
            }
        }
        /// <summary>
        /// External counterpart of UpdateOnOFFMode_Internal: it touches rectCoverMultiband_1 and
        /// the external caption, and leaves the internal cover as it was.
        /// </summary>
        private void UpdateOnOFFMode_External()
        {
            if (gridLighting.Visibility == Visibility.Visible)
            {
                rectCoverMultiband_1.Visibility = (cbLEDONOF_External.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;

                this.rectCoverMultibandSL1.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                this.rectCoverMultibandSL2.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;
                this.rectCoverMultibandSL4.Visibility = (cbLEDONOF.IsChecked == true) ? Visibility.Collapsed : Visibility.Visible;

                string strOnoff_External = (cbLEDONOF_External.IsChecked == true) ? ONExternalLEDs : OFFExternalLEDs;
                cbLEDONOF_External.Content = strOnoff_External;

                string strOn = (cbLEDONOF.IsChecked == true) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
                cbLEDONOF.Content = strOn;
            }
        }
        /// <summary>
        /// Enables or disables the main controls and shows all five covers when disabling. Enabling
        /// collapses every cover even if a toggle is off, so a later UpdateOnOFFMode call is what
        /// brings back covers for sides that are off.
        /// </summary>
        private void EnableAllControls(bool bEnable)
        {
            cbLEDONOF.IsEnabled = bEnable;
            btnAddProfile.IsEnabled = bEnable;
            SoloPattern.IsEnabled = bEnable;
            WavePattern.IsEnabled = bEnable;
            PulsatePattern.IsEnabled = bEnable;
            CyclePattern.IsEnabled = bEnable;
            RadioButton_LoopLeft.IsEnabled = bEnable;
            RadioButton_LoopRightToLeft.IsEnabled = bEnable;
            SldAuroraSpeed.IsEnabled = bEnable;

            this.rectCoverMultiband.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            this.rectCoverMultiband_1.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            this.rectCoverMultibandSL1.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            this.rectCoverMultibandSL2.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            this.rectCoverMultibandSL4.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Finds which listLEDProfiles row matches the profile currently active on the controllers.
        /// The internal controller is read first and the external one second, and selects that row
        /// in listBoxSW and updates the title. If neither side matches, it saves a personal
        /// profile. LightingProfileChangedHandler is then raised.
        /// </summary>
        public void UpdateProfileSelection()
        {
            // The previous bUpdateUI value is kept in bTmp and restored at the end. The flag is
            // therefore true only while this method runs, including during the SelectedIndex
            // changes and the handler call below.
            bool bTmp = bUpdateUI;
            bUpdateUI = true;

            bool bFound = false;
            bool bFound_1 = false;

            // All IDs start at 0. If hidCtrl_Internal is null or its read fails, nMainID and
            // nSubID stay 0, and that feeds the external check further down.
            uint nMainID = 0, nSubID = 0, nMainID_1 = 0, nSubID_1 = 0;
            if (hidCtrl_Internal != null && hidCtrl_Internal.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID))
            {
                Util.PrintDebug("UpdateProfileSelection, nMainID = " + nMainID.ToString() + ", nSubID = " + nSubID.ToString());

                // Rows with an empty or null PresetID or SubPresetID are skipped before
                // Convert.ToUInt32, which throws FormatException on an empty string. A non-numeric
                // ID in any row would still throw here.
                for (int i = 0; i < listLEDProfiles.Count; i++)
                {
                    if (String.IsNullOrEmpty(listLEDProfiles[i].PresetID))
                        continue;
                    if (String.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                        continue;

                    uint nIDTmp = Convert.ToUInt32(listLEDProfiles[i].PresetID);
                    uint nSubIDTmp = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);
                    if (nIDTmp == nMainID && nSubIDTmp == nSubID)
                    {
                        // When the internal side reports main ID 126 with sub ID nMaxSubID and
                        // setProfile is still false, the same pair is written to the external
                        // controller. setProfile becomes true on the first internal match and is
                        // not cleared in this method, so this write happens at most once per
                        // true-to-false cycle of setProfile.
                        if (nMainID == 126 && nSubID == nMaxSubID && setProfile == false)
                        {
                            hidCtrl_External.SetKeyboardProfileIDs(nMainID, nSubID);
                        }

                        // The break below makes the first row with the matching ID pair win.
                        listBoxSW.SelectedIndex = i;
                        bFound = true;
                        setProfile = true;

                        if (i >= listLEDProfiles.Count)
                            break;

                        // The title label and df.ProfileName both receive the translated
                        // DisplayName in upper case.
                        lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(listLEDProfiles[i].DisplayName).ToUpper();
                        df.ProfileName = MalcolmUtil.GetTranslatedUIString(listLEDProfiles[i].DisplayName).ToUpper();
                        break;
                    }
                }
            }

            // The external read runs only when nMainID is not 126 and nSubID is not nMaxSubID.
            // Both inequalities must hold. For example, internal (126, 3) with nMaxSubID not 3
            // still skips it because nMainID is 126. When the internal read failed, both IDs are
            // 0, so the read runs unless nMaxSubID is 0.
            if (hidCtrl_External != null && nMainID != 126 && nSubID != nMaxSubID
                && hidCtrl_External.GetCurrentKeyboardProfileID(ref nMainID_1, ref nSubID_1))
            {
                Util.PrintDebug("UpdateProfileSelection, nMainID_1 = " + nMainID_1.ToString() + ", nSubID_1 = " + nSubID_1.ToString());

                for (int i = 0; i < listLEDProfiles.Count; i++)
                {
                    if (String.IsNullOrEmpty(listLEDProfiles[i].PresetID))
                        continue;
                    if (String.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                        continue;

                    uint nIDTmp = Convert.ToUInt32(listLEDProfiles[i].PresetID);
                    uint nSubIDTmp = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);
                    // If the external side reports (126, nMaxSubID), that pair is written to the
                    // internal controller. The check sits inside the loop, so it runs once for
                    // each scanned row with non-empty IDs up to and including the match.
                    if (nMainID_1 == 126 && nSubID_1 == nMaxSubID)
                    {
                        hidCtrl_Internal.SetKeyboardProfileIDs(nMainID_1, nSubID_1);
                    }
                    if (nIDTmp == nMainID_1 && nSubIDTmp == nSubID_1)
                    {
                        // This runs after the internal scan, so an external match replaces the
                        // selection and title set from the internal side. Unlike the internal
                        // branch, it does not set setProfile.
                        listBoxSW.SelectedIndex = i;
                        bFound_1 = true;

                        if (i >= listLEDProfiles.Count)
                            break;

                        lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(listLEDProfiles[i].DisplayName).ToUpper();
                        df.ProfileName = MalcolmUtil.GetTranslatedUIString(listLEDProfiles[i].DisplayName).ToUpper();
                        break;
                    }
                }
            }

            // SavePersonal is reached when no row matched on either side. That also covers both
            // controllers being null or both reads failing.
            if (!bFound && !bFound_1)
            {
                //Adding personal
                SavePersonal();
            }

            // The handler is raised whether or not a row matched, while bUpdateUI is still true.
            if (LightingProfileChangedHandler != null)
            {
                LightingProfileChangedHandler();
            }

            bUpdateUI = bTmp;
        }
        /// <summary>
        /// Visible shows DefaultColor_1 and collapses Default8Color_1. Hidden or Collapsed is
        /// applied to both, so this method never makes Default8Color_1 visible.
        /// </summary>
        private void ShowDefaultColorPicker_External(Visibility AVisibility)
        {
            if (AVisibility == System.Windows.Visibility.Visible)
            {
                DefaultColor_1.Visibility = System.Windows.Visibility.Visible;
                Default8Color_1.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                DefaultColor_1.Visibility = AVisibility;
                Default8Color_1.Visibility = AVisibility;
            }
        }
        /// <summary>
        /// Both branches end with NoDefaultColor_1 taking the given visibility.
        /// </summary>
        private void ShowNoDefaultColorPicker_External(Visibility AVisibility)
        {
            if (AVisibility == System.Windows.Visibility.Visible)
                NoDefaultColor_1.Visibility = System.Windows.Visibility.Visible;
            else
                NoDefaultColor_1.Visibility = AVisibility;
        }
        /// <summary>
        /// The VS visibility is passed through to AddMyItem along with the name and image path for
        /// the new row.
        /// </summary>
        void InsertDatatoListBox(string name, string imagepath, System.Windows.Visibility VS)
        {
            // profileRows.ImagePath is set first because that is the value passed to AddMyItem.
            // ItemsSource is then replaced with the returned collection.
            profileRows.ImagePath = imagepath;
            tasks = profileRows.AddMyItem(name, profileRows.ImagePath, VS);
            listBoxSW.ItemsSource = tasks;
        }

        /// <summary>
        /// Maps a numeric pattern code to an icon path and, as a side effect, sets
        /// CurrentImageJPGName. Code 3 depends on hidCtrl.bGlobalPatternMode: true gives the solo
        /// icon and false gives the mood icon, the same as code 7. Codes without a case, such as 2
        /// or 6, return an empty string and leave CurrentImageJPGName unchanged.
        /// </summary>
        private string GetAvatarImageWithPattern(int APattern, HIDControl hidCtrl)
        {
            string strImagePath = "";

            switch (APattern)
            {
                case 1:
                    strImagePath = "/Images/LightingImage/but30_light_cycle_off.png";
                    CurrentImageJPGName = "Cycle.png";
                    break;
                case 3:
                    if (hidCtrl.bGlobalPatternMode == true)
                    {
                        strImagePath = "/Images/LightingImage/but30_light_solo_off.png";
                        CurrentImageJPGName = "Solo.png";
                    }
                    else
                    {
                        strImagePath = "/Images/LightingImage/but30_light_mood_off.png";
                        CurrentImageJPGName = "Mood.png";
                    }
                    break;
                case 4:
                    strImagePath = "/Images/LightingImage/but30_light_wave_off.png";
                    CurrentImageJPGName = "Wave.png";
                    break;
                // Code 5 pairs the radial icon with the name Pulsate.png.
                case 5:
                    strImagePath = "/Images/LightingImage/but30_light_radial_off.png";
                    CurrentImageJPGName = "Pulsate.png";
                    break;
                case 7:
                    strImagePath = "/Images/LightingImage/but30_light_mood_off.png";
                    CurrentImageJPGName = "Mood.png";
                    break;
                case 8:
                    strImagePath = "/Images/LightingImage/but30_light_aurora_off.png";
                    CurrentImageJPGName = "Aurora.png";
                    break;
            }

            return strImagePath;
        }

        public void CheckLightingMainPic()
        {
        }

        #region Button Event Handler
        /// <summary>
        /// Both arguments come from the master toggle, so the internal and external controllers
        /// receive the same on/off state.
        /// </summary>
        private void btnLEDOnOf_Click(object sender, RoutedEventArgs e)
        {
            bool bOn_Internal = (cbLEDONOF.IsChecked == true);
            bool bOn_External = (cbLEDONOF.IsChecked == true);
            SetLEDOnOFF(bOn_Internal, bOn_External);
        }

        /// <summary>
        /// The external LED state is read into the Onof_External field first because the master
        /// toggle stays checked while either side is on. For example, internal unchecked with
        /// external on keeps the master checked and turns off only the internal side. With both
        /// off, SetLEDOnOFF(false, false) clears everything, and the internal write below repeats
        /// the off state.
        /// </summary>
        private void btnLEDOnOf_Internal_Click(object sender, RoutedEventArgs e)
        {
            hidCtrl_External.GetIsKeyboardLEDOn(ref Onof_External);

            if (cbLEDONOF_Internal.IsChecked == true || Onof_External)
                cbLEDONOF.IsChecked = true;
            if (cbLEDONOF_Internal.IsChecked == false && !Onof_External)
                SetLEDOnOFF(false, false);
            SetLEDOnOFF_Internal(cbLEDONOF_Internal.IsChecked == true);
        }

        /// <summary>
        /// Mirror of the internal handler using the Onof_Internal field. The two conditions are
        /// complementary, so at most one of the two ifs acts before the external side is written.
        /// </summary>
        private void btnLEDOnOf_External_Click(object sender, RoutedEventArgs e)
        {
            hidCtrl_Internal.GetIsKeyboardLEDOn(ref Onof_Internal);

            if (cbLEDONOF_External.IsChecked == false && !Onof_Internal)
                SetLEDOnOFF(false, false);
            if (cbLEDONOF_External.IsChecked == true || Onof_Internal)
                cbLEDONOF.IsChecked = true;

            SetLEDOnOFF_External(cbLEDONOF_External.IsChecked == true);
        }
        #endregion
        #endregion

        #region Hid Control Fuctions

        /// <summary>
        /// Does nothing, not even a checkbox change, unless both controllers exist. Otherwise it
        /// writes both states to the hardware and syncs both side toggles and their captions. It
        /// sets the master toggle to the OR of the two states, flags the personal profile for
        /// saving, refreshes covers and raises LightOnOffChangedHandler.
        /// </summary>
        public void SetLEDOnOFF(bool bOn_Internal, bool bOn_External)
        {
            if (hidCtrl_Internal != null && hidCtrl_External != null)
            {
                hidCtrl_Internal.SetKeyboardOnOff(bOn_Internal);
                hidCtrl_External.SetKeyboardOnOff(bOn_External);
                cbLEDONOF_Internal.IsChecked = bOn_Internal;
                cbLEDONOF_External.IsChecked = bOn_External;
                bNeedToSavePersonal = true;

                string strOnoff_Internal = (bOn_Internal) ? ONInternalLEDs : OFFInternalLEDs;
                cbLEDONOF_Internal.Content = strOnoff_Internal;

                string strOnoff_External = (bOn_External) ? ONExternalLEDs : OFFExternalLEDs;
                cbLEDONOF_External.Content = strOnoff_External;

                // The master follows the OR of the two states: (true, false) checks it, and only
                // (false, false) clears it.
                if (bOn_Internal || bOn_External)
                    cbLEDONOF.IsChecked = true;
                if (!bOn_Internal && !bOn_External)
                    cbLEDONOF.IsChecked = false;

                UpdateOnOFFMode();

                if (LightOnOffChangedHandler != null)
                    LightOnOffChangedHandler();
            }
        }

        // Get On-Off for draven connect mode.
        public void GetLEDOnOFF_Draven(bool bOn_Internal, bool bOn_External)
        {
            // Performs the same UI update as SetLEDOnOFF but sends nothing to the controllers and
            // leaves bNeedToSavePersonal alone, so it only reflects states passed in. It still
            // requires both controllers to be non-null.
            if (hidCtrl_Internal != null && hidCtrl_External != null)
            {
                cbLEDONOF_Internal.IsChecked = bOn_Internal;
                cbLEDONOF_External.IsChecked = bOn_External;

                string strOnoff_Internal = (bOn_Internal) ? ONInternalLEDs : OFFInternalLEDs;
                cbLEDONOF_Internal.Content = strOnoff_Internal;

                string strOnoff_External = (bOn_External) ? ONExternalLEDs : OFFExternalLEDs;
                cbLEDONOF_External.Content = strOnoff_External;

                if (bOn_Internal || bOn_External)
                    cbLEDONOF.IsChecked = true;
                if (!bOn_Internal && !bOn_External)
                    cbLEDONOF.IsChecked = false;

                UpdateOnOFFMode();

                if (LightOnOffChangedHandler != null)
                    LightOnOffChangedHandler();
            }
        }

        /// <summary>
        /// Returns true when either controller reports its LEDs on. A null controller skips the
        /// call through ?. and counts as off, because its local stays false.
        /// </summary>
        public bool GetLEDOnOff()
        {
            bool bOn_Internal = false;
            bool bOn_External = false;

            hidCtrl_Internal?.GetIsKeyboardLEDOn(ref bOn_Internal);
            hidCtrl_External?.GetIsKeyboardLEDOn(ref bOn_External);

            return (bOn_Internal || bOn_External);
        }

        /// <summary>
        /// Writes only the internal controller, then re-reads its colours before refreshing the
        /// internal covers. It does not change the master toggle itself, and
        /// UpdateOnOFFMode_Internal reads that toggle, which is why the click handlers set
        /// cbLEDONOF before calling this.
        /// </summary>
        public void SetLEDOnOFF_Internal(bool bOn)
        {
            if (hidCtrl_Internal != null)
            {
                hidCtrl_Internal.SetKeyboardOnOff(bOn);
                cbLEDONOF_Internal.IsChecked = bOn;

                GetColorFromHID_Internal();
                bNeedToSavePersonal = true;

                UpdateOnOFFMode_Internal();
            }
        }

        /// <summary>
        /// External counterpart of SetLEDOnOFF_Internal with the same ordering rule for the master
        /// toggle.
        /// </summary>
        public void SetLEDOnOFF_External(bool bOn)
        {
            if (hidCtrl_External != null)
            {
                hidCtrl_External.SetKeyboardOnOff(bOn);
                cbLEDONOF_External.IsChecked = bOn;

                GetColorFromHID_External();
                bNeedToSavePersonal = true;

                UpdateOnOFFMode_External();
            }
        }

        /// <summary>
        /// Chooses CurrentProfileImage from the pattern code. Codes without a case, including 7,
        /// leave the current image unchanged.
        /// </summary>
        public void ChoosingImageForProfileDepfendOnPattern(int LightingPattern)
        {
            switch (LightingPattern)
            {
                case 1:
                    CurrentProfileImage = ImageCycle;
                    break;
                case 3:
                    // Code 3 asks the internal controller how many colour groups the static
                    // pattern has and stores the count in the shared NumColorGroup field. A count
                    // of 1 means Solo and any other count means Mood, the same split
                    // btnSoloPattern_Click relies on.
                    hidCtrl_Internal.GetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_STATIC, ref NumColorGroup);
                    if (NumColorGroup == 1)
                        CurrentProfileImage = ImageSolo;
                    else
                        CurrentProfileImage = ImageMood;
                    break;
                case 4:
                    CurrentProfileImage = ImageWave;
                    break;
                case 5:
                    CurrentProfileImage = ImagePulsate;
                    break;
                case 8:
                    CurrentProfileImage = ImageAurora;
                    break;
                default:
                    break;
            }
        }
        #region Profile State
        private void btnProfiledelet_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion        
        #endregion

        #region Classic Pattern

        #region Wave
        /// <summary>
        /// Sends a wave pattern with the given flag and direction to the internal controller,
        /// switching it to global pattern mode and recording the direction in
        /// activeDirection_Internal. Colours are re-read last so the pickers reflect the new
        /// pattern.
        /// </summary>
        private void ChangeWaveDirection(CTHIDRpALibrary.CTLED_PatternDirectionFlag Flagdirection, CTHIDRpALibrary.CTLED_PatternDirection ADirection)
        {
            bool isOn = false;
            // isOn ends up true only when the master toggle is visible and unchecked. If the
            // toggle is hidden, the UI is never forced on.
            if (cbLEDONOF.Visibility == Visibility.Visible)
                isOn = cbLEDONOF.IsChecked == false;
            bNeedToSavePersonal = true;
            activeDirection_Internal = ADirection;

            CTHIDRpALibrary.CTLED_Pattern PatternValue = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_WAVE;
            bool forceDirection = false;
            bool bMultiPattern = false;
            bool bHastriggerSB = true;
            hidCtrl_Internal.bGlobalPatternMode = true;
            hidCtrl_Internal.SetPatternAllKey_Draven(false, PatternValue, bMultiPattern, Flagdirection, forceDirection, ADirection, true, 0, bHastriggerSB);
            if (isOn)//On-Off state(isOn == false) in Solo pattern need to re-enable Onof button and turn on light.
            {
                cbLEDONOF.IsChecked = true;
                UpdateOnOFFMode();
                UpdateOnOFFMode_Internal();
            }

            GetColorFromHID_Internal();
        }
        /// <summary>
        /// Same sequence as ChangeWaveDirection, applied to hidCtrl_External,
        /// activeDirection_External, UpdateOnOFFMode_External and GetColorFromHID_External.
        /// </summary>
        private void ChangeWaveDirection_External(CTHIDRpALibrary.CTLED_PatternDirectionFlag Flagdirection, CTHIDRpALibrary.CTLED_PatternDirection ADirection)
        {
            bool isOn = false;
            if (cbLEDONOF.Visibility == Visibility.Visible)
                isOn = cbLEDONOF.IsChecked == false;
            bNeedToSavePersonal = true;
            activeDirection_External = ADirection;

            CTHIDRpALibrary.CTLED_Pattern PatternValue = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_WAVE;
            bool forceDirection = false;
            bool bMultiPattern = false;
            bool bHastriggerSB = true;
            hidCtrl_External.bGlobalPatternMode = true;
            hidCtrl_External.SetPatternAllKey_Draven(false, PatternValue, bMultiPattern, Flagdirection, forceDirection, ADirection, true, 0, bHastriggerSB);
            if (isOn)//On-Off state(isOn == false) in Solo pattern need to re-enable Onof button and turn on light.
            {
                cbLEDONOF.IsChecked = true;
                UpdateOnOFFMode();
                UpdateOnOFFMode_External();
            }

            GetColorFromHID_External();
        }

        /// <summary>
        /// The first checked radio button in this order wins. LoopLeft and BounceLeft give LEFT,
        /// LoopRightToLeft and BounceRight give RIGHT, and LEFT is the default when none is
        /// checked. Together with GetWaveDirectionFlagFromUI it yields the flag and direction pair
        /// for ChangeWaveDirection.
        /// </summary>
        private CTHIDRpALibrary.CTLED_PatternDirection GetWaveDirectionFromUI()
        {
            CTHIDRpALibrary.CTLED_PatternDirection ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_LEFT;

            if (RadioButton_LoopLeft.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_LEFT;
            else if (RadioButton_LoopRightToLeft.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_RIGHT;
            else if (RadioButton_BounceLeft.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_LEFT;
            else if (RadioButton_BounceRight.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_RIGHT;

            return ADirection;
        }
        /// <summary>
        /// Mapping for the _1 buttons: LoopRightToLeft_1 and BounceLeft_1 give RIGHT, LoopRight_1
        /// and BounceRight_1 give LEFT, and LEFT is the default.
        /// </summary>
        private CTHIDRpALibrary.CTLED_PatternDirection GetWaveDirectionFromUI_External()
        {
            CTHIDRpALibrary.CTLED_PatternDirection ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_LEFT;

            if (RadioButton_LoopRightToLeft_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_RIGHT;
            else if (RadioButton_LoopRight_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_LEFT;
            else if (RadioButton_BounceLeft_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_RIGHT;
            else if (RadioButton_BounceRight_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_LEFT;

            return ADirection;
        }
        /// <summary>
        /// Loop buttons give ONE_WAY and bounce buttons give BOUNCE, tested in the same order as
        /// GetWaveDirectionFromUI. ONE_WAY is also the default when nothing is checked.
        /// </summary>
        private CTHIDRpALibrary.CTLED_PatternDirectionFlag GetWaveDirectionFlagFromUI()
        {
            CTHIDRpALibrary.CTLED_PatternDirectionFlag ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY;

            if (RadioButton_LoopLeft.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY;
            else if (RadioButton_LoopRightToLeft.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY;
            else if (RadioButton_BounceLeft.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_BOUNCE;
            else if (RadioButton_BounceRight.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_BOUNCE;

            return ADirection;
        }
        /// <summary>
        /// Same loop-versus-bounce split for the external _1 buttons, with ONE_WAY as the default.
        /// </summary>
        private CTHIDRpALibrary.CTLED_PatternDirectionFlag GetWaveDirectionFlagFromUI_External()
        {
            CTHIDRpALibrary.CTLED_PatternDirectionFlag ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY;

            if (RadioButton_LoopRightToLeft_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY;
            else if (RadioButton_LoopRight_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY;
            else if (RadioButton_BounceLeft_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_BOUNCE;
            else if (RadioButton_BounceRight_1.IsChecked == true) ADirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_BOUNCE;

            return ADirection;
        }
        #endregion

        /// <summary>
        /// Applies the single-colour static pattern to the internal controller. It shows a wait
        /// cursor during the call and assigns the saved page Cursor back to Mouse.OverrideCursor at
        /// the end.
        /// </summary>
        private void btnSoloPattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor currentCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;

            CTHIDRpALibrary.CTLED_Pattern PatternValue = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_STATIC;
            // unchecked lets the constant -1 be converted even if the enum's underlying type is
            // unsigned.
            CTHIDRpALibrary.CTLED_PatternDirection direction = unchecked((CTHIDRpALibrary.CTLED_PatternDirection)(-1));
            CTHIDRpALibrary.CTLED_PatternDirectionFlag Flagdirection = unchecked((CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1));
            bool bMultiPattern = true;
            bool forceDirection = true;
            bool bHastriggerSB = true;
            hidCtrl_Internal.bGlobalPatternMode = true;
            // forceDirection and bMultiPattern are both true, so their positions in this argument
            // list send the same values either way. Changing only one of them would make the order
            // matter.
            hidCtrl_Internal.SetPatternAllKey_Draven(false, PatternValue, forceDirection, Flagdirection, bMultiPattern, direction
                , true, 0, bHastriggerSB);
            // Static patterns use the StaticSpeed and DefaultDirection panels. The Aurora speed
            // and wave-direction panels are collapsed.
            StaticSpeed.Visibility = Visibility.Visible;
            AuroraSpeed.Visibility = Visibility.Collapsed;
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;

            // Static with NumColorGroup 1 marks Solo, so a previous multi-group static state, for
            // example NumColorGroup 3, is reset here as well as a different pattern.
            if (activePatternindex != ActivePattenIndex.Static || NumColorGroup != 1)
            {
                activePatternindex = ActivePattenIndex.Static;
                NumColorGroup = 1;
                hidCtrl_Internal.activeKBPattern = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_STATIC;
            }

            // Choosing a pattern turns the master toggle on in the UI and refreshes the covers. No
            // SetKeyboardOnOff call is made here.
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            // Colours are re-read after the pattern is sent. SavePersonalProfileIfNecessary runs
            // after bNeedToSavePersonal was set at the top.
            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();
            // Solo shows only the SoloColor picker.
            DefaultColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Collapsed;
            SoloColor.Visibility = Visibility.Visible;

            Mouse.OverrideCursor = currentCursor;
        }

        /// <summary>
        /// Syncs the pattern checkboxes with activePatternindex. Static splits into SoloPattern
        /// when the internal controller is in global pattern mode and StaticPattern otherwise, so
        /// hidCtrl_Internal must be non-null here.
        /// </summary>
        public void checkPatternCheck()
        {
            AuroraPattern.IsChecked = (activePatternindex == ActivePattenIndex.Aurora);
            WavePattern.IsChecked = (activePatternindex == ActivePattenIndex.Wave);
            PulsatePattern.IsChecked = (activePatternindex == ActivePattenIndex.Pulsate);
            CyclePattern.IsChecked = (activePatternindex == ActivePattenIndex.ColourCycle);
            SoloPattern.IsChecked = (activePatternindex == ActivePattenIndex.Static && hidCtrl_Internal.bGlobalPatternMode);
            StaticPattern.IsChecked = (activePatternindex == ActivePattenIndex.Static && !hidCtrl_Internal.bGlobalPatternMode);
        }

        /// <summary>
        /// Follows the same steps as the Solo handler, but for the Aurora pattern. It shows the
        /// NoDefaultColor picker and leaves NumColorGroup unchanged. The speed panel shown is
        /// StaticSpeed, with AuroraSpeed collapsed.
        /// </summary>
        private void btnAuroraPattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor currentCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;

            CTHIDRpALibrary.CTLED_Pattern PatternValue = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_AURORA;
            CTHIDRpALibrary.CTLED_PatternDirection direction = unchecked((CTHIDRpALibrary.CTLED_PatternDirection)(-1));
            CTHIDRpALibrary.CTLED_PatternDirectionFlag Flagdirection = unchecked((CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1));
            bool bMultiPattern = true;
            bool forceDirection = true;
            bool bHastriggerSB = true;
            hidCtrl_Internal.bGlobalPatternMode = true;
            hidCtrl_Internal.SetPatternAllKey_Draven(false, PatternValue, forceDirection, Flagdirection, bMultiPattern, direction
                , true, 0, bHastriggerSB);
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;
            StaticSpeed.Visibility = Visibility.Visible;
            AuroraSpeed.Visibility = Visibility.Collapsed;
            DefaultColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;


            // activePatternindex and activeKBPattern are written only when the pattern actually
            // changes.
            if (activePatternindex != ActivePattenIndex.Aurora)
            {
                activePatternindex = ActivePattenIndex.Aurora;
                hidCtrl_Internal.activeKBPattern = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_AURORA;
            }

            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();

            Mouse.OverrideCursor = currentCursor;
        }
        #endregion
    }
}
