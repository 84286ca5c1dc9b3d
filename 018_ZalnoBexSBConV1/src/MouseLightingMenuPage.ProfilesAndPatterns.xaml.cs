/*
 * Turns the mouse lighting state on the device and in the UI into preset data, keeps the lighting
 * profile list and its delete buttons up to date, and handles the pattern buttons that send a
 * pattern to the device through hidCtrl. Each pattern handler sets bNeedToSavePersonal and writes
 * to hidCtrl first. It then switches which option panels are visible, refreshes the simulated
 * mouse picture and ends with SavePersonalProfileIfNecessary. bUpdateUI is raised around
 * programmatic UI changes. listLEDProfiles and the rows in profileRows are kept index-aligned, so
 * listing and deleting walk both together. Loaded runs full initialization only on first launch or
 * after ResetPage(false).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalnoBex.MB;
using Talrerio.Platform.HIDMgr;
using Microsoft.Win32;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MouseLightingMenuPage.xaml
    /// </summary>
    public partial class MouseLightingMenuPage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Fills APresetInfo from the ON/OFF checkbox and from device state read through hidCtrl.
        /// In global mode, or when the zone option is All, it copies the global colors. For Static
        /// and Pulsate it also adds two per-LED entries, one for the logo and one for the X logo.
        /// Otherwise it reads every mouse LED's pattern and color and stores one entry per valid
        /// LED. In both cases nNumIndividualKeys ends up matching the number of entries stored.
        /// </summary>
        private void GetCurrentPresetInfo(ref LEDPresetInfo APresetInfo)
        {
            // The zone option is read first because it, together with the global-mode flag, picks
            // which of the two branches below fills the preset.
            LEDZonesType zoneOption = GetKeyZoneOptionFromUI();
            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                // While the checkbox is shown, its state decides OnOff. An unchecked or
                // indeterminate box both give false.
                APresetInfo.OnOff = cbLEDONOFF.IsChecked == true;
            }
            else
            {
                // With the checkbox hidden, the preset is always recorded as on.
                APresetInfo.OnOff = true;
            }
            bool isGlobalMode = hidCtrl.bGlobalPatternMode;
            // An Invalid zone option means the UI cannot tell which mode is active, so the device
            // is asked and its answer replaces the cached bGlobalPatternMode value.
            if (zoneOption == LEDZonesType.Invalid)
            {
                hidCtrl.GetIsLEDPatternModeGlobal(ref isGlobalMode);
            }
            if (isGlobalMode || zoneOption == LEDZonesType.All)
            {
                APresetInfo.GlobalPattern = true;
                hidCtrl.GetGlobalLEDColorForMouse(true, ref APresetInfo);
                // Cleared first so a global preset carries no per-LED entries unless one of the
                // two pattern branches below adds them.
                APresetInfo.nNumIndividualKeys = 0;
                APresetInfo.individualKeyInfo = null;

                //For solo + mood
                //we need insert solo information to preset info
                if (hidCtrl.activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC)
                //it's for mouse mood setting
                {
                    // Static: the logo entry takes the first global color and the X logo is fixed
                    // to white. Each entry has one layer and one group.
                    APresetInfo.nNumIndividualKeys = 2;
                    APresetInfo.CreateIndividualKeyInfo(2);
                    {
                        APresetInfo.individualKeyInfo[0] = new LEDIndividualKeyInfo(1, 1);
                        APresetInfo.individualKeyInfo[0].ButtonID = (uint)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LED_LOGO;
                        APresetInfo.individualKeyInfo[0].Pattern = (uint)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC;
                        APresetInfo.individualKeyInfo[0].ColorLayers = 1;
                        APresetInfo.individualKeyInfo[0].ColorGroups = 1;
                        APresetInfo.individualKeyInfo[0].LEDColors[0, 0] = APresetInfo.LEDColors[0, 0];
                        APresetInfo.individualKeyInfo[1] = new LEDIndividualKeyInfo(1, 1);
                        APresetInfo.individualKeyInfo[1].ButtonID = (uint)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LED_X_LOGO;
                        APresetInfo.individualKeyInfo[1].Pattern = (uint)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC;
                        APresetInfo.individualKeyInfo[1].ColorLayers = 1;
                        APresetInfo.individualKeyInfo[1].ColorGroups = 1;
                        APresetInfo.individualKeyInfo[1].LEDColors[0, 0] = Colors.White;
                    }
                }
                else if (hidCtrl.activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE)
                {
                    // Pulsate: the logo entry gets seven color layers copied from the first row of
                    // the global colors, so LEDColors[0, i] becomes layer i. For example, global
                    // [0, 3] lands in individualKeyInfo[0].LEDColors[3, 0]. The X logo stays a
                    // single white layer.
                    APresetInfo.nNumIndividualKeys = 2;
                    APresetInfo.CreateIndividualKeyInfo(2);
                    APresetInfo.individualKeyInfo[0] = new LEDIndividualKeyInfo(7, 1);
                    APresetInfo.individualKeyInfo[0].ButtonID = (uint)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LED_LOGO;
                    APresetInfo.individualKeyInfo[0].Pattern = (uint)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE;
                    APresetInfo.individualKeyInfo[0].ColorLayers = 7;
                    APresetInfo.individualKeyInfo[0].ColorGroups = 1;
                    for (int i = 0; i < APresetInfo.individualKeyInfo[0].ColorLayers; i++)
                    {
                        APresetInfo.individualKeyInfo[0].LEDColors[i, 0] = APresetInfo.LEDColors[0, i];
                    }
                    APresetInfo.individualKeyInfo[1] = new LEDIndividualKeyInfo(1, 1);
                    APresetInfo.individualKeyInfo[1].ButtonID = (uint)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LED_X_LOGO;
                    APresetInfo.individualKeyInfo[1].Pattern = (uint)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE;
                    APresetInfo.individualKeyInfo[1].ColorLayers = 1;
                    APresetInfo.individualKeyInfo[1].ColorGroups = 1;
                    APresetInfo.individualKeyInfo[1].LEDColors[0, 0] = Colors.White;
                }
            }
            else
            {
                // Individual mode still records the global colors before the per-LED entries are
                // added.
                APresetInfo.GlobalPattern = false;
                hidCtrl.GetGlobalLEDColorForMouse(true, ref APresetInfo);

                // Builds the list of LED indices 0 through 12 to query. The logo and X logo
                // positions are replaced by their custom LED IDs, so those two are asked for
                // through the custom IDs. The loops below read ledIndexList[i], patternList[i] and
                // colorList[i] together, treating them as aligned.
                List<CTHIDRpALibrary.CTMOUSE_LEDIndex> ledIndexList = new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>();
                int mouseLedNum = 13;
                for (int i = 0; i < mouseLedNum; i++)
                {
                    if (i == (int)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LED_LOGO)
                    {
                        ledIndexList.Add((CTHIDRpALibrary.CTMOUSE_LEDIndex)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_LOGO);
                    }
                    else if (i == (int)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LED_X_LOGO)
                    {
                        ledIndexList.Add((CTHIDRpALibrary.CTMOUSE_LEDIndex)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_X_LOGO);
                    }
                    else
                    {
                        ledIndexList.Add((CTHIDRpALibrary.CTMOUSE_LEDIndex)i);
                    }

                }
                List<Color> colorList = new List<Color>();
                List<CTHIDRpALibrary.CTLED_Pattern> patternList = new List<CTHIDRpALibrary.CTLED_Pattern>();
                hidCtrl.GetIndividualLEDColorForMouse(ledIndexList, ref colorList, ref patternList, false);

                // to make this information in lighting profile, we need to delete custom led info, if exist, first
                uint ledCount = (uint)patternList.Count;
                // The first pass counts patterns that differ from the invalid custom LED ID so the
                // array can be sized exactly. For example, patterns [Static, invalid, Pulsate]
                // give validIndi 2 and fill slots 0 and 1.
                uint validIndi = 0;
                bool bPulsate = false, bMorph = false;
                if (ledCount > 0)
                {
                    for (int i = 0; i < ledCount; i++)
                    {
                        if ((int)patternList[i] != (int)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_INVALID)
                        {
                            validIndi++;
                        }
                    }
                    if (validIndi > 0)
                    {
                        APresetInfo.CreateIndividualKeyInfo(validIndi);
                        uint arrayIndex = 0;
                        for (int i = 0; i < ledCount; i++)
                        {
                            if ((int)patternList[i] != (int)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_INVALID)
                            {
                                // Guard that stops filling if more valid entries turn up than were
                                // counted, so individualKeyInfo is never indexed past its size.
                                if (arrayIndex >= validIndi)
                                {
                                    Util.PrintDebug("Error! Excceed index range!");
                                    break;
                                }
                                // Records whether any LED uses Pulsate or Morph, so the matching
                                // speed is read only once, after the loop.
                                if (patternList[i] == CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE)
                                {
                                    bPulsate = true;
                                }
                                else if (patternList[i] == CTHIDRpALibrary.CTLED_Pattern.RCT_LED_MORPH)
                                {
                                    bMorph = true;
                                }
                                // Each valid LED is stored with one layer and one group, holding
                                // its own pattern and color. For the logo and X logo, ButtonID is
                                // the custom ID used in the query.
                                APresetInfo.individualKeyInfo[arrayIndex] = new LEDIndividualKeyInfo(1, 1);
                                APresetInfo.individualKeyInfo[arrayIndex].ButtonID = (uint)ledIndexList[i];
                                APresetInfo.individualKeyInfo[arrayIndex].Pattern = (uint)patternList[i];
                                APresetInfo.individualKeyInfo[arrayIndex].ColorLayers = 1;
                                APresetInfo.individualKeyInfo[arrayIndex].ColorGroups = 1;
                                APresetInfo.individualKeyInfo[arrayIndex].LEDColors[0, 0] = colorList[i];
                                arrayIndex++;
                            }
                        }

                        if (bPulsate)
                        {
                            UInt32 TimeSpeed = 0;
                            // The speed is read from the device only when some LED pulses. If the
                            // read returns false, the preset keeps its earlier speed value.
                            if (hidCtrl.GetGlobalLEDTimeByPatternForMouse(true, CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE, ref TimeSpeed))
                            {
                                // update speed in preset, otherwise the profile editor fails.
                                APresetInfo.SpeedPulsate = TimeSpeed;
                            }
                        }
                        if (bMorph)
                        {
                            UInt32 TimeSpeed = 0;
                            // The same speed read is made for Morph, and only when a Morph LED was
                            // seen.
                            if (hidCtrl.GetGlobalLEDTimeByPatternForMouse(true, CTHIDRpALibrary.CTLED_Pattern.RCT_LED_MORPH, ref TimeSpeed))
                            {
                                // update speed in preset, otherwise the profile editor fails.
                                APresetInfo.SpeedPulsate = TimeSpeed;
                            }
                        }
                    }

                }
                // Stays 0 when the device returned no patterns or none were valid, and in that
                // case individualKeyInfo is not created here.
                APresetInfo.nNumIndividualKeys = validIndi;
            }
        }

        private void btnProfileItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // The row's delete button carries the profile's display name in its Tag.
            string TxtItem = (sender as Button).Tag as string;
            String resStrAlert = "";
            // Profiles created through the dashboard get a separate warning text. All others show
            // their name inside the prompt.
            if (GetProfileMainID(TxtItem, LEDPresetType.LEDPACKAGE) == MalcolmUtil.String_UserCreatedProfileIDThruDashboard)
            {
                resStrAlert = MalcolmUtil.GetResourceString("resStrDeleteThisAudioLightingPreset");
            }
            else
            {
                resStrAlert = string.Format(MalcolmUtil.GetResourceString("resStrDeleteThisPresetName"), TxtItem);
            }
            if (MessageBoxResult.Yes == MalcolmUtil.ShowMessageBox(resStrAlert, "Sound Blaster Connect 2", MessageBoxButton.YesNo, MessageBoxResult.None))
            {
                DeleteProfile(TxtItem);
            }

            // Runs whether or not the user confirmed the deletion.
            SavePersonalProfileIfNecessary();
        }

        /// <summary>
        /// Returns the PresetID of the first profile whose display name matches AProfileName
        /// through IsProfileMatched and whose type equals APresetType, or an empty string if none
        /// does. It counts listBoxProfile items but reads listLEDProfiles at the same index, so it
        /// relies on the two being aligned.
        /// </summary>
        private string GetProfileMainID(String AProfileName, LEDPresetType APresetType)
        {
            string profileID = "";
            for (int indexProfile = 0; indexProfile < listBoxProfile.Items.Count; indexProfile++)
            {
                // get profile name, remove * in profile name if exist
                if (MalcolmUtil.IsProfileMatched(listLEDProfiles[indexProfile].DisplayName, AProfileName) &&
                    listLEDProfiles[indexProfile].PresetType == APresetType)
                {
                    profileID = listLEDProfiles[indexProfile].PresetID;
                    break;
                }
            }
            return profileID;
        }
        /*
         * @brief Delete profile
         * @warning The profileName should not contains '*' which makes the right part ignored.
         * @param profileName name of the profile. Notice that the profileName should be exactly
         * identical to one of the properties of items in listLEDProfiles.
         *  */
        public void DeleteProfile(string profileName)
        {
            // bUpdateUI is raised during removal and afterwards restored to its earlier value, not
            // cleared, so a caller that already had it set keeps it set.
            bool bOldRefresh = bUpdateUI;
            bUpdateUI = true;
            Util.PrintDebug("Try to delete " + profileName);
            // delete from collection from last to first
            for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end so RemoveAt never shifts an index that is still to be
                // visited. Each match is removed from the profile manager, the row list and
                // listLEDProfiles at the same i, which keeps rows and profiles aligned. Every
                // matching entry is removed, not only the first, and LEDRTT entries are never
                // deleted.
                if (MalcolmUtil.IsProfileMatched(listLEDProfiles[i].DisplayName, profileName) &&
                    listLEDProfiles[i].PresetType != LEDPresetType.LEDRTT)
                {
                    profileManager.DeleteProfile(listLEDProfiles[i].PresetID, listLEDProfiles[i].SubPresetID);
                    profileRows.DeleteMyItemDepentOnNumber(i);
                    listLEDProfiles.RemoveAt(i);

                }
            }
            bUpdateUI = bOldRefresh;
        }

        /// <summary>
        /// Deletes the file at profileFileName. An empty name is skipped.
        /// </summary>
        private void DeleteLEDXMLFile(String profileFileName)
        {
            if (profileFileName != String.Empty)
            {
                System.IO.File.Delete(profileFileName);
            }
        }
        
        
        /// <summary>
        /// Rebuilds the list box rows from listLEDProfiles in list order. It returns at once if the
        /// profile list has not been created yet.
        /// </summary>
        public void uploadingCurrentProfiletoListBox()
        {
            if (listLEDProfiles==null)
            {
                //in case for delete button showing in loading time
                return;
            }
            // tasks is reset and every row is cleared before rebuilding. The final assignment
            // binds the result, which is null when there are no profiles, so the list box then
            // shows nothing.
            tasks = null;
            profileRows.DeleteAllMyItemDepentOnNumber();
            for (int loop = 0; loop < listLEDProfiles.Count; loop++)
            {
                // The delete button is shown only for package presets carrying one of the two
                // user-created IDs. All other profiles get a collapsed button.
                if (listLEDProfiles[loop].PresetType == LEDPresetType.LEDPACKAGE&&
                    (listLEDProfiles[loop].PresetID == MalcolmUtil.String_UserCreatedProfileID
                    || listLEDProfiles[loop].PresetID == MalcolmUtil.String_UserCreatedProfileIDThruDashboard))
                {
                    profileRows.LightingDeleteButtonVisibility = Visibility.Visible;
                }
                else
                {
                    profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
                }
                // Each row's image path is the lighting image resource folder plus the profile's
                // AvatarFileName.
                InsertDatatoListBox(listLEDProfiles[loop].DisplayName, "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + listLEDProfiles[loop].AvatarFileName, profileRows.LightingDeleteButtonVisibility);
            }
            listBoxProfile.ItemsSource = tasks;
        }
        /// <summary>
        /// Performs the same rebuild as uploadingCurrentProfiletoListBox, but has no null check and
        /// no final ItemsSource assignment. With an empty list the list box keeps its previous
        /// source. With entries, InsertDatatoListBox rebinds after each row.
        /// </summary>
        public void RefreshlistBoxProfile()
        {
            tasks = null;
            profileRows.DeleteAllMyItemDepentOnNumber();
            for (int loop = 0; loop < listLEDProfiles.Count; loop++)
            {
                if (listLEDProfiles[loop].PresetType == LEDPresetType.LEDPACKAGE &&
                    (listLEDProfiles[loop].PresetID == MalcolmUtil.String_UserCreatedProfileID 
                    || listLEDProfiles[loop].PresetID == MalcolmUtil.String_UserCreatedProfileIDThruDashboard))
                {
                    profileRows.LightingDeleteButtonVisibility = Visibility.Visible;
                }
                else
                {
                    profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
                }
                InsertDatatoListBox(listLEDProfiles[loop].DisplayName, "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + listLEDProfiles[loop].AvatarFileName, profileRows.LightingDeleteButtonVisibility);
            }
        }

        public void CleanUp()
        {
            // Unregisters the X-logo, per-key-info and profile-parameter callbacks from hidCtrl,
            // passing newly built delegates for the same handler methods.
            hidCtrl.SetCBFnMouseXLogo_Unregister(new HIDControl.PFNMOUSE_XLOGO(SimulateXLogoPulsate));
            hidCtrl.SetCBFnMousePerKeyInfo_Unregister(new HIDControl.PFNMOUSE_PERKEYINFO(CBMOUSE_PERKEYINFO));

            hidCtrl.SetCBFnLEDV2ProfileParam_Unregister(new HIDControl.PFNLEDV2ProfileParam(UpdateProfileSelection));
            Util.PrintDebug("MouseLighitng UnloadPage!");
        }

        private void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            // Dragging over the profile list always reports a move effect.
            e.Effects = DragDropEffects.Move;
        }

        private void OnListViewDrop(object sender, DragEventArgs e)
        {
           
        }
        public void ResetPage(bool AUpdateNow)
        {
            // true clears bFirstLaunch, so the next Loaded only runs UpdateControls. false sets
            // it, so the next Loaded runs InitializePage again.
            if (AUpdateNow)
            {
                this.bFirstLaunch = false;
            }
            else
            {
                this.bFirstLaunch = true;
            }
        }
        public void ResetDeviceInfo()
        {
        }
        private void InitializePage()
        {
            Util.PrintDebug("Lighting InitializePage start");
            // bPageReady is set and bUpdateUI is held true through the whole of
            // InitializeHIDControls. bUpdateUI is then set to false, not restored to an earlier
            // value.
            bUpdateUI = true;
            bPageReady = true;
            InitializeHIDControls();

            bUpdateUI = false;

            Util.PrintDebug("Lighting InitializePage end");
        }

        private void InitializeHIDControls()
        {
            // Order matters: the profile list is filled before UpdateProfileSelection, the global
            // or individual mode is decided before the global pattern is drawn, and per-key colors
            // are drawn only when the zone option is Custom.
            uploadingCurrentProfiletoListBox();
            UpdateProfileSelection();
            DecideGlobalOrIndividual();
            SimulateGlobalPatternOnUI();
            if (GetKeyZoneOptionFromUI() == LEDZonesType.Custom)
            {
                SimulateIndividualKeyOnUI();
            }
        }

        // Create the OnPropertyChanged method to raise the event 
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private void UpdateControls()
        {
            bUpdateUI = true;

            bUpdateUI = false;
        }



        private void MouseLightingPg_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before InitializePage, so a later Loaded does not initialize
            // again. Either branch then moves focus to the grid.
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
            {
                UpdateControls();
            }
            FocusPage();
        }

        public void FocusPage()
        {
            // Keyboard focus on gridLighting lets the page receive Ctrl+A, as the debug message
            // says.
            gridLighting.Focus();
            Util.PrintDebug("gridLighting.Focus(), to allow ctrl+A detection.");
        }

        /// <summary>
        /// Sort comparer for LEDPresetInfo. Preset "126" goes last. Within the same type, PresetID
        /// and then SubPresetID are compared as numbers, with empty IDs placed after non-empty
        /// ones. Across types, LEDPACKAGE comes first, then LEDRTT. For example, IDs "3" and "12"
        /// of the same type give -1 because 3 &lt; 12, though string order would put "12" first.
        /// </summary>
        private int ProfileIDComparisonFunction(LEDPresetInfo p1, LEDPresetInfo p2)
        {
            // the current user profile (126) goes last
            if( p1.PresetID == "126" )
            {
                return 1;
            }
            else if (p2.PresetID == "126")
            {
                return -1;
            }

            if (p1.PresetType == p2.PresetType)
            {
                //sort profile which type is LedInfo
                if(string.IsNullOrEmpty( p1.PresetID))
                {
                    // An empty PresetID on p1 sorts it after p2. Only when p1's ID is non-empty is
                    // an empty p2 ID checked, which sorts p2 after p1.
                    return 1;
                }
                else
			    {
				    if(string.IsNullOrEmpty( p2.PresetID ))
				    {
					    return -1;
				    }
			    }

                // Both IDs must be numeric text here, since Int32.Parse throws FormatException on
                // anything else.
                if (Int32.Parse(p1.PresetID.ToString()) > Int32.Parse(p2.PresetID.ToString()))
                {
                    return 1;
                }
                else if (Int32.Parse(p1.PresetID.ToString()) < Int32.Parse(p2.PresetID.ToString()))
                {
                    return -1;
                }
                else
                {
                    //When PresetIDs are same, compare SubPresetIDs
                    if (string.IsNullOrEmpty(p1.SubPresetID))
                    {
                        // Empty SubPresetIDs are handled the same way as empty PresetIDs: the
                        // profile without one goes later.
                        return 1;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(p2.SubPresetID))
                        {
                            return -1;
                        }
                    }

                    if (Int32.Parse(p1.SubPresetID.ToString()) > Int32.Parse(p2.SubPresetID.ToString()))
                    {
                        return 1;
                    }
                    else if (Int32.Parse(p1.SubPresetID.ToString()) < Int32.Parse(p2.SubPresetID.ToString()))
                    {
                        return -1;
                    }
                    else if (Int32.Parse(p1.SubPresetID.ToString()) == Int32.Parse(p2.SubPresetID.ToString()))
                    {
                        // Equal preset and sub-preset IDs fall back to string CompareTo on
                        // DisplayName, which is culture-sensitive.
                        Util.PrintDebug("Error! Same LED preset ID found!");
                        return p1.DisplayName.CompareTo(p2.DisplayName);
                    }
                }
            }
            else// compare package file's profile and real-time profile
            {
                // LEDPACKAGE wins over any other type, then LEDRTT wins over the rest. Two types
                // that match neither rule fall through to the final -1.
                if (p1.PresetType == LEDPresetType.LEDPACKAGE)
                {
                    return -1;
                }

                if (p2.PresetType == LEDPresetType.LEDPACKAGE)
                {
                    return 1;
                }

                if (p1.PresetType == LEDPresetType.LEDRTT)
                {
                    return -1;
                }

                if (p2.PresetType == LEDPresetType.LEDRTT)
                {
                    return 1;
                }
            }

            return -1;
        }

        public void GetSliderMinMaxStep(CTHIDRpALibrary.CTLED_Pattern APattern)
        {
            // The speed slider is fixed to 10 through 240 in steps of 1 whatever pattern is
            // passed. This is the same range GetTimeFromUI accepts.
            SldAuroraSpeed.Maximum1 = 240;
            SldAuroraSpeed.Minimum1 = 10;
            SldAuroraSpeed.Step1 = 1;
          
        }

        public void GetTiming(CTHIDRpALibrary.CTLED_Pattern APattern)
        {

            // TimeSpeed is fixed at 60 here regardless of APattern.
            TimeSpeed = 60;
            

            bool bOldUI = bUpdateUI;
            this.bUpdateUI = true;
            // With bReverseSpeed the slider is inverted against its maximum. For example, Maximum1
            // 240 gives Value1 240 - 60 = 180. Without it, Value1 is 60. bUpdateUI is raised
            // around the write and then restored.
            if (bReverseSpeed)
            {
                SldAuroraSpeed.Value1 = SldAuroraSpeed.Maximum1 - (int)TimeSpeed; 
            }
            else
            {
                SldAuroraSpeed.Value1 = (int)TimeSpeed ;
            }
            
            this.bUpdateUI = bOldUI;
        }
       

        private void UpdateOnOFFMode()
        {
            // Does nothing while gridLighting is hidden.
            if (gridLighting.Visibility == System.Windows.Visibility.Visible)
            {
                // we use a transparent white rectangle to cover the UI when OFF mode is selected.
                cbLEDONOFF.Content = cbLEDONOFF.IsChecked == true
                                                ? MalcolmUtil.GetResourceString("resStrOn")
                                                : MalcolmUtil.GetResourceString("resStrOff");
                // The page counts as enabled only when the checkbox is checked and hidCtrl, if
                // present, does not need a firmware update. When disabled, four cover rectangles
                // are shown over the settings, the add-new section, the profile list and the mouse
                // picture.
                bool bLightingPageEnabled = cbLEDONOFF.IsChecked == true;
                if (hidCtrl != null)
                {
                    if (hidCtrl.NeedFWUpdate())
                    {
                        bLightingPageEnabled = false;
                    }
                }

                rectCoverLEDSettings.Visibility = (bLightingPageEnabled ? Visibility.Collapsed : Visibility.Visible);
                rectCoverAddNewSection.Visibility = (bLightingPageEnabled ? Visibility.Collapsed : Visibility.Visible);
                rectCoverProfileList.Visibility = (bLightingPageEnabled ? Visibility.Collapsed : Visibility.Visible);
                rectCoverMousePic.Visibility = (bLightingPageEnabled ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        private void InsertDatatoListBox(string name, string imagepath, Visibility VS)
        {
            profileRows.ImagePath = imagepath;
            // AddMyItem returns the whole row collection, and the list box is rebound to it after
            // every insert.
            tasks = profileRows.AddMyItem(name, profileRows.ImagePath, VS);
            listBoxProfile.ItemsSource = tasks;
        }

        /// <summary>
        /// Maps a pattern value to an avatar image path and also sets CurrentImageJPGName. Unlisted
        /// patterns return an empty string and leave CurrentImageJPGName as it was.
        /// </summary>
        private string GetAvatarImageWithPattern(int APattern)
        {
            string AvatarImagePath = "";
            switch (APattern)
            {
                case (int)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_COLOR_CYCLE:
                    AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/Cycle.png";
                    CurrentImageJPGName = "Cycle.png";
                    break;
                case (int)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC:
                    {
                        // Static depends on bGlobalPatternMode: the solo image when true, the mood
                        // image otherwise. STATIC_SOLO below always uses the mood image.
                        if (hidCtrl.bGlobalPatternMode)
                        {
                            AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_solo_off.png";
                            CurrentImageJPGName = "Solo.png";
                        }
                        else
                        {
                            AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
                            CurrentImageJPGName = "Mood.png";
                        }
                        break;
                    }
                case (int)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_WAVE:
                    AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_wave_off.png";
                    CurrentImageJPGName = "Wave.png";
                    break;
                case (int)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE:
                    AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_radial_off.png";
                    CurrentImageJPGName = "Pulsate.png";
                    break;
                case (int)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC_SOLO:
                    AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
                    CurrentImageJPGName = "Mood.png";
                    break;
                case (int)CTHIDRpALibrary.CTLED_Pattern.RCT_LED_AURORA:
                    AvatarImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_aurora_off.png";
                    CurrentImageJPGName = "Aurora.png";
                    break;
            }
            return AvatarImagePath;
        }

        private void btnLEDOnOff_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without hidCtrl. Otherwise the new state is written to the device, a
            // personal save is flagged and all LED selections are cleared.
            if (hidCtrl != null)
            {
                hidCtrl.SetKeyboardOnOff(cbLEDONOFF.IsChecked == true);
                bNeedToSavePersonal = true;

                ClearAllSelectedLEDs();
                // Turning off shows the cover rectangles and simulates dark LEDs. Turning on lets
                // DecideGlobalOrIndividual restore the matching picture.
                if (cbLEDONOFF.IsChecked == false)
                {
                    UpdateOnOFFMode();
                    SimulateLEDOff();
                }
                else
                {
                    DecideGlobalOrIndividual();
                }
            }

        }

        private void btnProfiledelet_Click(object sender, RoutedEventArgs e)
        {


        }
        private uint GetTimeFromUI()
        {
            // A slider value outside 10 through 240 is replaced by 60. For example, 5 gives 60,
            // 240 stays 240 and 241 gives 60.
            int timerValue = (int)SldAuroraSpeed.Value1;
            if (timerValue < 10 ||
                timerValue > 240)
            {
                timerValue = 60;
            }
            return (uint)timerValue;
        }

        private CTHIDRpALibrary.CTLED_PatternDirection GetWaveDirectionFromUI()
        {
            // Clockwise is returned unless the anticlockwise button is checked, so having neither
            // button checked also gives clockwise.
            CTHIDRpALibrary.CTLED_PatternDirection dir = CTHIDRpALibrary.CTLED_PatternDirection.RCT_LED_PATTERN_DIR_CLOCKWISE;
            if (RadioButton_Clockwise.IsChecked == true)
            {
                dir = CTHIDRpALibrary.CTLED_PatternDirection.RCT_LED_PATTERN_DIR_CLOCKWISE;
            }
            else if (RadioButton_AntiClockwise.IsChecked == true)
            {
                dir = CTHIDRpALibrary.CTLED_PatternDirection.RCT_LED_PATTERN_DIR_COUNTER_CLOCKWISE;
            }
            return dir;
        }
        private void btnStaticPattern_Click(object sender, RoutedEventArgs e)
        {
            // A wait cursor is shown during the device write. Afterwards OverrideCursor is set to
            // this page's Cursor value.
            Cursor bakCursor = this.Cursor;
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            bNeedToSavePersonal = true;
            CTHIDRpALibrary.CTLED_Pattern eLEDPattern = CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC;
            CTHIDRpALibrary.CTLED_PatternDirection eLEDPatternDirection = CTHIDRpALibrary.CTLED_PatternDirection.RCT_LED_PATTERN_DIR_INVALID;
			bool bForceToUpdateLEDInfoNow = true;
            bool bForceToSave = true;
            // Static is sent in non-global mode, with an immediate LED info update and a save. The
            // flag is set first, so GetAvatarImageWithPattern maps Static to the mood image.
            hidCtrl.bGlobalPatternMode = false;
            hidCtrl.SetKeyboadPatternAllKey(false, eLEDPattern, bForceToUpdateLEDInfoNow, eLEDPatternDirection,true,0, bForceToSave);
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;
            DefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Collapsed;            
            // reset ui layout/color

            if (activePattern == ActivePatternIndex.Static && NumColorGroup == 7)
            {
            }
            else
            {
                // Static always ends with seven color groups.
                activePattern = ActivePatternIndex.Static;
                NumColorGroup = 7;
            }
            // Colors are read back from the device only after the pattern has been sent.
            GetColorFromHID();
            SavePersonalProfileIfNecessary();
            System.Windows.Input.Mouse.OverrideCursor = bakCursor;
        }

        private void btnAuroraPattern_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void btnWavePattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor bakCursor = this.Cursor;
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            bNeedToSavePersonal = true;
            CTHIDRpALibrary.CTLED_Pattern eLEDPattern = CTHIDRpALibrary.CTLED_Pattern.RCT_LED_WAVE;
            CTHIDRpALibrary.CTLED_PatternDirection eLEDPatternDirection = GetWaveDirectionFromUI();
            bool bForceToUpdateLEDInfoNow = false;
            bool bForceToSave = true;
            // Wave is sent in global mode with the direction taken from the radio buttons, without
            // forcing an immediate LED info update.
            hidCtrl.bGlobalPatternMode = true;
            hidCtrl.SetKeyboadPatternAllKey(false, eLEDPattern, bForceToUpdateLEDInfoNow, eLEDPatternDirection, true,0, bForceToSave);
            DefaultDirection.Visibility = Visibility.Collapsed;
            WaveDirection.Visibility = Visibility.Visible;
            DefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Collapsed;            
            // reset ui layout/color
            if (activePattern != ActivePatternIndex.Wave)
            {
                activePattern = ActivePatternIndex.Wave;
            }

            GetColorFromHID();
            // After the wave is applied, the logo's custom LED is set to static red on the device,
            // and FillStaticColorForKey shows the same red on the picture.
            hidCtrl.SetIndividualLEDMouse(true, new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>() { (CTHIDRpALibrary.CTMOUSE_LEDIndex)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_LOGO },
                                            new List<CTHIDRpALibrary.CTLED_Pattern>() { CTHIDRpALibrary.CTLED_Pattern.RCT_LED_STATIC },
                                            null, null, null, new List<Color>() { Colors.Red }, 1);

            FillStaticColorForKey((CTHIDRpALibrary.CTMOUSE_LEDIndex)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_LOGO, Colors.Red);
            SavePersonalProfileIfNecessary();
            System.Windows.Input.Mouse.OverrideCursor = bakCursor;
        }

        private void btnPulsatePattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor bakCursor = this.Cursor;
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            bNeedToSavePersonal = true;
            CTHIDRpALibrary.CTLED_Pattern eLEDPattern = CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE;
            CTHIDRpALibrary.CTLED_PatternDirection eLEDPatternDirection = CTHIDRpALibrary.CTLED_PatternDirection.RCT_LED_PATTERN_DIR_INVALID;
			bool bForceToUpdateLEDInfoNow = true;
            bool bForceToSave = true;
            // Pulsate is sent in global mode with an immediate update and a save.
            hidCtrl.bGlobalPatternMode = true;
            hidCtrl.SetKeyboadPatternAllKey(false, eLEDPattern, bForceToUpdateLEDInfoNow, eLEDPatternDirection, true,0, bForceToSave);
            DefaultDirection.Visibility = Visibility.Collapsed;
            WaveDirection.Visibility = Visibility.Visible;
            DefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Collapsed;
            // reset ui layout/color
            if (activePattern != ActivePatternIndex.Pulsate)
            {
                activePattern = ActivePatternIndex.Pulsate;
            }
            GetColorFromHID();

            // The logo is set to pulsate with no color list and a count of 7. The X logo pulses a
            // single white color.
            hidCtrl.SetIndividualLEDMouse(true, new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>() { (CTHIDRpALibrary.CTMOUSE_LEDIndex)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_LOGO },
                                                new List<CTHIDRpALibrary.CTLED_Pattern>() { CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE },
                                                null, null, null, null, 7);
            hidCtrl.SetIndividualLEDMouse(true, new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>() { (CTHIDRpALibrary.CTMOUSE_LEDIndex)CTHIDRpALibrary.CTMOUSE_CUSTOM_LED_ID.CTMOUSE_CUSTOM_LED_X_LOGO },
                                                new List<CTHIDRpALibrary.CTLED_Pattern>() { CTHIDRpALibrary.CTLED_Pattern.RCT_LED_PULSATE },
                                                null, null, null, new List<Color>() { Colors.White }, 1);

            // The preview wheel pulses white at nPeriodTimePulsateInMS, or at 1000 ms when that
            // value is zero or negative.
            PulsateWheel(Colors.White, (nPeriodTimePulsateInMS > 0 ? nPeriodTimePulsateInMS : 1000));

            SavePersonalProfileIfNecessary();
            System.Windows.Input.Mouse.OverrideCursor = bakCursor;
        }

        private void btnMorphPattern_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void btnCyclePattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor bakCursor = this.Cursor;
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            bNeedToSavePersonal = true;
            CTHIDRpALibrary.CTLED_Pattern eLEDPattern = CTHIDRpALibrary.CTLED_Pattern.RCT_LED_COLOR_CYCLE;
            CTHIDRpALibrary.CTLED_PatternDirection eLEDPatternDirection = CTHIDRpALibrary.CTLED_PatternDirection.RCT_LED_PATTERN_DIR_INVALID;
            bool bForceToUpdateLEDInfoNow = true;
            bool bForceToSave = true;
            // Color cycle is sent in global mode. No colors are read back, and the color panel is
            // replaced by the NoDefaultColor panel.
            hidCtrl.bGlobalPatternMode = true;
            hidCtrl.SetKeyboadPatternAllKey(false, eLEDPattern, bForceToUpdateLEDInfoNow, eLEDPatternDirection, true,0,bForceToSave);
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;
            DefaultColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Visible;            
            // reset ui layout/color
            if (activePattern != ActivePatternIndex.ColourCycle)
            {
                activePattern = ActivePatternIndex.ColourCycle;
            }
            // Saves the personal profile, which bNeedToSavePersonal above has already marked as
            // needing it.
            SavePersonalProfileIfNecessary();
            System.Windows.Input.Mouse.OverrideCursor = bakCursor;
        }
    }
}
