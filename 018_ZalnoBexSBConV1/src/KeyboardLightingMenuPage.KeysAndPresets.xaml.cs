/*
 * Keeps the keyboard lighting page in step with the HID controller and with saved lighting
 * presets. UpdateProfileSelection and DecideGloabalOrIndividual read the device's current profile
 * IDs and pattern mode, and from these select a list entry or switch the page into global or
 * individual mode. EnableGlobalPatterns and EnableIndividualPatterns reset the key zone, can push
 * the mode to firmware, and then redraw the on-screen keyboard through SimulatePatternsOnUI.
 * Presets are read from XML by LoadPresetList and LoadLEDPresetXML into LEDPresetInfo lists and
 * written by SaveLEDPresetXML. AddNewPreset_Click chooses a free sub ID and hands the preset to
 * SaveLightingProfile. The methods share bUpdateUI, listLEDProfiles and nSmallestSubID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Profiles.Lighting.JsonOnly;
using Profile = Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile;
using ZalnoBex.MB.Utilities;
using ZalnoBex.SBConV1.Library;
using ZalnoBex.UI.Framework;
using System.Xml;
using System.IO;
using Talrerio.Platform.Profiles.FirmwareProfile;
using System.Windows.Shapes;


namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Asks the device for its current main and sub profile IDs, then selects the first
        /// listLEDProfiles entry whose numeric PresetID and SubPresetID both match, and shows that
        /// entry's translated name in upper case as the title. If the device read fails or no entry
        /// matches, SavingPersonalJson is called instead. Example: the device reports 127/120, so
        /// the entry with PresetID "127" and SubPresetID "120" is selected.
        /// </summary>
        public void UpdateProfileSelection()
        {
            // The caller's bUpdateUI value is kept here and put back at the end, so a caller that
            // already had the flag raised still has it raised after this returns.
            bool orgUpdateUI = bUpdateUI;
            bUpdateUI = true;

            if (null != hidCtrl)
            {
                bool bTickProfile = false;
                uint nMainID = 0xff;
                uint nSubID = 0xff;

                if (hidCtrl.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID))
                {
                    Util.PrintDebug("UpdateProfileSelection, nMainID = " + nMainID + ", nSubID = " + nSubID);

                    for (int i = 0; i < listLEDProfiles.Count; i++)
                    {
                        // Entries lacking either ID are skipped. A non-numeric ID makes
                        // Convert.ToUInt32 throw, and nothing in this method catches that.
                        if (!String.IsNullOrEmpty(listLEDProfiles[i].PresetID) && !String.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                        {
                            uint currentMainID = Convert.ToUInt32(listLEDProfiles[i].PresetID);
                            uint currentSubID = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);
                            if (currentMainID == nMainID && currentSubID == nSubID)
                            {
                                this.listBox1.SelectedIndex = i;
                                bTickProfile = true;

                                if (i >= this.listLEDProfiles.Count)
                                {
                                    Util.PrintDebug("UpdateProfileSelection Exited On Error!");
                                    break;
                                }

                                // Only the first match is used, because the loop breaks right
                                // after the title is set.
                                lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(this.listLEDProfiles[i].DisplayName).ToUpper();
                                break;
                            }
                        }
                    }
                }

                // This branch is reached in two cases: GetCurrentKeyboardProfileID returned false,
                // or no list entry carried the reported ID pair.
                if (!bTickProfile)
                {
                    SavingPersonalJson();
                }
            }

            bUpdateUI = orgUpdateUI;
        }

        /// <summary>
        /// Unlike the other methods here, this one does not restore the caller's bUpdateUI. It
        /// leaves the flag false afterwards, whatever its value was before.
        /// </summary>
        public void OnSettingsParamChange()
        {
            bUpdateUI = true;
            DecideGloabalOrIndividual();
            SavePersonalProfileIfNecessary();
            bUpdateUI = false;
        }

        /// <summary>
        /// Passes false to both Enable methods, so only the page is updated and nothing is written
        /// back to firmware. If the mode query fails, the page is left as it is.
        /// </summary>
        private void DecideGloabalOrIndividual()
        {
            if (null != hidCtrl)
            {
                bool bGlobalPatternMode = false;
                if (hidCtrl.GetIsLEDPatternModeGlobal(ref bGlobalPatternMode))
                {
                    Util.PrintDebug("bGlobalPatternMode = " + bGlobalPatternMode);
                    if (bGlobalPatternMode)
                    {
                        EnableGlobalPatterns(false);
                    }
                    else
                    {
                        EnableIndividualPatterns(false);
                    }
                }
            }
        }

        /// <summary>
        /// Walks SelectedButtonIDList from the end so each RemoveAt only drops entries already
        /// visited. Example: [A, B] removes B at i = 1, then A at i = 0. It then repaints enum
        /// values 0 through 126 as unselected, whether or not they were in the list.
        /// </summary>
        private void ClearAllSelectedKeys()
        {
            for (int i = SelectedButtonIDList.Count - 1; i >= 0; i--)
            {
                UnSelectKey(SelectedButtonIDList[i]);
                SelectedButtonIDList.RemoveAt(i);
            }

            bSetIndividualKeys = false;

            // Key indexes from 0 up to this bound are cast straight to CTKEYBOARD_LEDIndex. Any of
            // them with no matching named Path is skipped inside UnSelectKey.
            int nAllKeyboardIndv = 127;
            for (int i = 0; i < nAllKeyboardIndv; i++)
            {
                UnSelectKey((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)i);
            }
        }

        /// <summary>
        /// Finds the key's Path element by the name "B_" + strLangPrefix + the enum member name, so
        /// the XAML names must follow that pattern. It paints the key white at alpha 100 of 255,
        /// which is partly transparent. The invalid index and a name with no element are both
        /// ignored.
        /// </summary>
        private void SelectKey(CTHIDRpALibrary.CTKEYBOARD_LEDIndex nButtonID)
        {
            if (CTHIDRpALibrary.CTKEYBOARD_LEDIndex.CT_LED_KEYBOARD_INVALID == nButtonID)
            {
                return;
            }

            string btnID = nButtonID.ToString();
            System.Windows.Shapes.Path myPath = (System.Windows.Shapes.Path)this.FindName("B_" + strLangPrefix + btnID);
            if (null != myPath)
            {
                int Alpha = 100;
                byte R = 0xff;
                byte G = 0xff;
                byte B = 0xff;

                Color recEdgeColor = Color.FromArgb((byte)Alpha, R, G, B);
                myPath.Fill = new SolidColorBrush(recEdgeColor);
            }
        }

        /// <summary>
        /// Counterpart of SelectKey that uses the same element lookup. It paints the key opaque
        /// black: alpha is (int)(1.0 * 255) = 255 and RGB is all zero.
        /// </summary>
        private void UnSelectKey(CTHIDRpALibrary.CTKEYBOARD_LEDIndex nButtonID)
        {
            if (CTHIDRpALibrary.CTKEYBOARD_LEDIndex.CT_LED_KEYBOARD_INVALID == nButtonID)
            {
                return;
            }

            string btnID = nButtonID.ToString();

            System.Windows.Shapes.Path myPath = (System.Windows.Shapes.Path)this.FindName("B_" + strLangPrefix + btnID);
            if (null != myPath)
            {
                int Alpha = (int)(1.0 * 255);
                byte R = 0x00;
                byte G = 0x00;
                byte B = 0x00;

                Color recEdgeColor = Color.FromArgb((byte)Alpha, R, G, B);
                myPath.Fill = new SolidColorBrush(recEdgeColor);
            }
        }

        /// <summary>
        /// Order matters: first the selected keys are cleared, then the zone list is moved to All,
        /// then the mode is optionally written to the device, and finally the colours are read back
        /// through GetColorFromHID. bSetToFW defaults to true; DecideGloabalOrIndividual passes
        /// false when it only mirrors the device state.
        /// </summary>
        private void EnableGlobalPatterns(bool bSetToFW = true)
        {
            bool orgUpdateUI = bUpdateUI;
            bUpdateUI = true;

            ClearAllSelectedKeys();

            listBoxKeyZone.SelectedIndex = GetKeyZoneIndex(KeyZoneOptions.All);

            if (bSetToFW)
            {
                // The enum MAX members go in as the pattern and direction arguments, with true
                // flags beside them and a speed-like 0. The same argument set is used in
                // EnableIndividualPatterns.
                CTHIDRpALibrary.CTLED_Pattern neverUsePattern = CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_MAX;
                CTHIDRpALibrary.CTLED_PatternDirection neverUseDirection = CTHIDRpALibrary.CTLED_PatternDirection.ECT_LED_DIRECTION_MAX;
                const bool background = true;
                // This field assignment is the only difference from the firmware call in
                // EnableIndividualPatterns, which sets it to false.
                hidCtrl.bGlobalPatternMode = true;
                hidCtrl.SetKeyboadPatternAllKey(true, neverUsePattern, true, neverUseDirection, true, 0, background);
            }

            GetColorFromHID();
            bUpdateUI = orgUpdateUI;
        }

        /// <summary>
        /// Unlike EnableGlobalPatterns, this keeps the current key selection and moves the zone
        /// list to Custom. It draws the global pattern as a background first, then overlays either
        /// an all-off keyboard or the individual key colours. At the end it clears the three
        /// individual pattern choices and swaps in the individual motion grid with its cover shown.
        /// </summary>
        private void EnableIndividualPatterns(bool bSetToFW = true)
        {
            bool orgUpdateUI = bUpdateUI;
            bUpdateUI = true;
            
            listBoxKeyZone.SelectedIndex = GetKeyZoneIndex(KeyZoneOptions.Custom);

            if (bSetToFW)
            {
                CTHIDRpALibrary.CTLED_Pattern neverUsePattern = CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_MAX;
                CTHIDRpALibrary.CTLED_PatternDirection neverUseDirection = CTHIDRpALibrary.CTLED_PatternDirection.ECT_LED_DIRECTION_MAX;
                const bool background = true;
                hidCtrl.bGlobalPatternMode = false;
                hidCtrl.SetKeyboadPatternAllKey(true, neverUsePattern, true, neverUseDirection, true, 0, background);
            }

            // The device's LED on/off state is read only while the checkbox is visible. Otherwise
            // the checkbox keeps its current value, and the later checks treat the LEDs as on.
            if (cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
            {
                bool bCurrentLEDStates = false;
                hidCtrl.GetIsKeyboardLEDOn(ref bCurrentLEDStates);
                cbLEDONOFF.IsChecked = bCurrentLEDStates;
            }

            UpdateOnOFFMode();

            // The background pattern is drawn before the per-key layer so that the overlay below
            // lands on top of it.
            SimulateGlobalPatternOnUI();
            if ((cbLEDONOFF.Visibility == System.Windows.Visibility.Visible) && (cbLEDONOFF.IsChecked == false))
            {
                SimulateOffKeyboad();
            }
            else
            {
                SimulateIndividualKeyOnUI();
            }

            // All three individual pattern choices are unchecked, so none shows as active until
            // UpdateIndividualControlUI or the user sets one.
            IndivPulsatePattern.IsChecked = false;
            IndivSoloPattern.IsChecked = false;
            IndivFollowGlobalPattern.IsChecked = false;

            gridIndividualMotion.Visibility = System.Windows.Visibility.Visible;
            gridMotion.Visibility = System.Windows.Visibility.Hidden;

            UpdateIndividualControlUI();

            rectCoverIndivMotion.Visibility = System.Windows.Visibility.Visible;
            txtIndivMotion.Foreground = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("LightingGreyBrush");

            bUpdateUI = orgUpdateUI;
        }

        /// <summary>
        /// Builds an opaque black colour (alpha 0xff, RGB 0) and passes it with the SOLID pattern
        /// and the invalid key index to CBKEYBOARD_PERKEYINFO. It does not go through a single key
        /// name, as SelectKey does.
        /// </summary>
        private void SimulateOffKeyboad()
        {
            CTHIDRpALibrary.CTColour colourTemp = new CTHIDRpALibrary.CTColour();

            colourTemp.bAlpha = 0xff;
            colourTemp.bRed = 0x00;
            colourTemp.bGreen = 0x00;
            colourTemp.bBlue = 0x00;

            CBKEYBOARD_PERKEYINFO(
                CTHIDRpALibrary.CTKEYBOARD_LEDIndex.CT_LED_KEYBOARD_INVALID,
                CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_SOLID,
                colourTemp,
                0);
        }

        /// <summary>
        /// When the device answers the background colour query, the pattern, direction and
        /// direction flag are copied from hidCtrl into the page fields. If the query fails,
        /// simulatePattern stays ECT_LED_PATTERN_MAX, and SimulatePatternsOnUI then reaches its
        /// final else branch and draws the keyboard off.
        /// </summary>
        private void SimulateGlobalPatternOnUI()
        {
            bool bBackground = true;
            CTHIDRpALibrary.CTLED_Pattern simulatePattern = CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_MAX;
            if (hidCtrl.GetGlobalLEDColorForKeyboard(bBackground))
            {
                simulatePattern                 = hidCtrl.activeKBPattern;
                activeDirection                 = hidCtrl.activeKBPatternDirection;
                activeDirectionFlag             = hidCtrl.activeKBDirectionFlag;
                // activePatternindex is cast from the currentPattern field, not from the pattern
                // just read from hidCtrl.
                activePatternindex              = (ActivePatternIndex)currentPattern;
            }

            // Set the corresponding pattern position in lower panal.
            CurrentPersonalImage = GetAvatarImageWithPattern((int)simulatePattern);
            // The avatar image is chosen from the same pattern value, so a failed query also picks
            // the image for MAX cast to int.
            SimulatePatternsOnUI(simulatePattern);
        }

        /// <summary>
        /// The simulation timer is stopped before any branch, so a new pattern never starts while
        /// the previous timer is still counting. An unchecked but visible LED checkbox takes
        /// priority over the requested pattern.
        /// </summary>
        private void SimulatePatternsOnUI(CTHIDRpALibrary.CTLED_Pattern APattern)
        {
            StopKeyboardSimulateTimer();

            if (cbLEDONOFF.Visibility == System.Windows.Visibility.Visible && cbLEDONOFF.IsChecked == false)
            {
                SimulateOffKeyboad();
                return;
            }

            if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_WAVE)
            {
                SimulateWaveOnUI();
                return;
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_PULSATE)
            {
                SimulatePulsateAllKeySevenColor();
                return;
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_CYCLE)
            {
                SimulateCycleAllKeySevenColor();
                return;
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_BLINK)
            {
                SimulateBlinkAllKeySevenColor();
                return;
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_COSMIC)
            {
                SimulateCosmic();
                return;
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_BOUNCE)
            {
               // Each animated pattern returns right after starting its own routine, so at most
               // one simulation is started per call.
               SimulateBouncing();
               return;
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_SOLID)
            {
            }
            else
            {
                // Every pattern not matched above, including the MAX value, shows the keyboard
                // off. SOLID has an empty branch and leaves the keys as the caller painted them.
                SimulateOffKeyboad();
            }
        }

        #region JsonParsingAndSavingFunctions

        /// <summary>
        /// Scans every file directly in APresetFolder; only names ending in ".xml", in any letter
        /// case, are parsed. Each parsed preset gets its file path and a factory or user type, and
        /// is appended to AList, and LoadingCount is incremented. A missing folder returns with
        /// AList unchanged. The list is appended to, not cleared, so calling this twice on one
        /// folder adds duplicates.
        /// </summary>
        public void LoadPresetList(string APresetFolder, List<LEDPresetInfo> AList, bool IsFactory)
        {
            Util.PrintDebug((IsFactory ? "Factory Presets Folder=" : "User Presets Folder=") + APresetFolder);

            if (!Directory.Exists(APresetFolder))
            {
                return;
            }

            // Each file is read inside its own try, so one file that throws (a bad number or a
            // missing attribute) is skipped with its error swallowed, and the scan goes on.
            try
            {
                string[] fileArray = Directory.GetFiles(APresetFolder);
                for (int i = 0; i < fileArray.Length; i++)
                {
                    try
                    {
                    if (System.IO.Path.GetExtension(fileArray[i]).ToLower() == ".xml")
                    {
                        // A fresh LEDPresetInfo is built for each file, so a field missing from
                        // one file keeps the constructor's default and does not carry over from
                        // the previous file.
                        LEDPresetInfo AInfo = new LEDPresetInfo(1, 8);
                        if (LoadLEDPresetXML(fileArray[i], ref AInfo))
                        {
                            // Presets whose PresetID is "11" are parsed but left out of the list.
                            if (AInfo.PresetID == "11")
                            {
                                continue;
                            }
                            AInfo.FileName = fileArray[i];
                            if (IsFactory)
                            {
                                AInfo.PresetType = LEDPresetType.PT_FACTORY;
                            }
                            else
                            {
                                AInfo.PresetType = LEDPresetType.PT_USER;
                            }

                            // For user-created presets, nSmallestSubID is kept one below the
                            // smallest sub ID seen. Example: starting at 127, a file with sub ID
                            // 120 sets it to 119, and a later file with 125 leaves it at 119. A
                            // sub ID of 0 makes it -1, after which the 0 <= check stops any
                            // further change.
                            if (AInfo.PresetID == MalcolmUtil.String_UserCreatedProfileID && !String.IsNullOrEmpty(AInfo.SubPresetID))
                            {
                                uint nSmallestSubIDAtCurrentGLed = Convert.ToUInt32(AInfo.SubPresetID);
                                if ((0 <= nSmallestSubID) &&
                                    (nSmallestSubID >= nSmallestSubIDAtCurrentGLed))
                                {
                                    nSmallestSubID = (int)nSmallestSubIDAtCurrentGLed - 1;
                                }
                            }

                            AList.Add(AInfo);
                            LoadingCount++;
                        }
                    }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        #region Load preset

        /// <summary>
        /// Fills APresetInfo from the first element of each tag name found anywhere in the
        /// document; fields whose tags are absent keep their current values. A file without a
        /// profile ID element is deleted from disk and false is returned. A path that does not
        /// exist returns true with APresetInfo untouched. Malformed XML or non-numeric text throws
        /// to the caller.
        /// </summary>
        public bool LoadLEDPresetXML(string ProfileFilePath, ref LEDPresetInfo APresetInfo)
        {
            if (File.Exists(ProfileFilePath))
            {
                XmlDocument MyXmlDoc = new XmlDocument();
                // With no resolver, external references such as DTDs are not fetched while the
                // file loads.
                MyXmlDoc.XmlResolver = null;
                MyXmlDoc.Load(ProfileFilePath);

                // Profile Name
                XmlNodeList profInfo = MyXmlDoc.GetElementsByTagName(strXMLProfileName);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.DisplayName = profInfo[0].InnerText;
                }

                // Profile ID
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLProfileID);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.PresetID = profInfo[0].InnerText;
                }
                else
                {
                    // The file is removed, not merely skipped, so the next scan of the folder will
                    // not see it.
                    File.Delete(ProfileFilePath);
                    return false;
                }

                // Profile Sub ID
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLSubProfileID);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.SubPresetID = profInfo[0].InnerText;
                }

                // Avatar filename
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLAvatar);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.AvatarFileName = profInfo[0].InnerText;
                }

                // On / off
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLOnOff);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    // Only the text "false", in any case, gives false; any other text, an empty
                    // one included, gives true. The global pattern flag below follows the same
                    // rule.
                    if (String.Equals(profInfo[0].InnerText, "false", StringComparison.OrdinalIgnoreCase))
                    {
                        APresetInfo.OnOff = false;
                    }
                    else
                    {
                        APresetInfo.OnOff = true;
                    }
                }

                // Global Pattern
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLGlobalPattern);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    if (String.Equals(profInfo[0].InnerText, "false", StringComparison.OrdinalIgnoreCase))
                    {
                        APresetInfo.GlobalPattern = false;
                    }
                    else
                    {
                        APresetInfo.GlobalPattern = true;
                    }
                }

                // Pattern
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLPattern);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.Pattern = Convert.ToUInt32(profInfo[0].InnerText);
                }
                else
                {
                    // A preset with no pattern element gets the all-ones uint value instead of
                    // keeping its previous Pattern.
                    APresetInfo.Pattern = 0xffffffff;
                }

                // wave direction
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLDirection);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.Direction = Convert.ToUInt32(profInfo[0].InnerText);
                }

                // wave direction flag
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLDirectionFlag);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.DirectionFlag = Convert.ToUInt32(profInfo[0].InnerText);
                }

                // Speed
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLSpeed);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.Speed = Convert.ToUInt32(profInfo[0].InnerText);
                }

                // Speed Pulsating
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLSpeedPulsate);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.SpeedPulsate = Convert.ToUInt32(profInfo[0].InnerText);
                }

                // Speed Blink
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLSpeedBlink);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.SpeedBlink = Convert.ToUInt32(profInfo[0].InnerText);
                }

                // Color Layers and Color Groups
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLColorLayers);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.ColorLayers = Convert.ToUInt32(profInfo[0].InnerText);
                }

                profInfo = MyXmlDoc.GetElementsByTagName(strXMLColorGroups);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    APresetInfo.ColorGroups = Convert.ToUInt32(profInfo[0].InnerText);
                }

                // Color
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLColor);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    // Parse the xml
                    foreach (XmlNode colorChild in profInfo)
                    {
                        // Only layer 0 colours are loaded. The group attribute indexes LEDColors
                        // directly, so a group outside the array or a missing attribute throws,
                        // and LoadPresetList then skips this file.
                        string strLayer = colorChild.Attributes[strXMLLayer].Value;
                        if (strLayer == "0")
                        {
                            uint nGroup = Convert.ToUInt32(colorChild.Attributes[strXMLGroup].Value);
                            APresetInfo.LEDColors[0, (int)nGroup] =
                                Color.FromArgb(Convert.ToByte(colorChild.Attributes[strXMLColorA].Value),
                                                Convert.ToByte(colorChild.Attributes[strXMLColorR].Value),
                                                Convert.ToByte(colorChild.Attributes[strXMLColorG].Value),
                                                Convert.ToByte(colorChild.Attributes[strXMLColorB].Value));
                        }
                    }
                }

                // The count decides both how large the individual key array is and how many key
                // elements are read. When the count is missing or 0, no array is created and the
                // loop below stops at its first element.
                uint nIndivKeyCountTemp = 0;
                // Individual key info
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLIndivKeyCount);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    nIndivKeyCountTemp = Convert.ToUInt32(profInfo[0].InnerText);
                    APresetInfo.nNumIndividualKeys = nIndivKeyCountTemp;
                }

                if (nIndivKeyCountTemp > 0)
                {
                    APresetInfo.CreateIndividualKeyInfo(nIndivKeyCountTemp);
                }

                // individual key
                profInfo = MyXmlDoc.GetElementsByTagName(strXMLIndivKey);
                if ((null != profInfo) && (profInfo.Count > 0))
                {
                    // Parse the xml
                    int nIndivKeyCounter = 0;
                    foreach (XmlNode eachIndivKeyChild in profInfo)
                    {
                        // Example: a count of 3 with 5 key elements reads only the first 3 and
                        // logs the error. With a count of 0 this breaks on the first element, so
                        // individualKeyInfo is never indexed when no array was created.
                        if (nIndivKeyCounter >= nIndivKeyCountTemp)   // sanity check to prevent exceeding array
                        {
                            Util.PrintDebug("Error! Individual Key Number exceeded!");
                            break;
                        }

                        // Each slot is replaced with a new LEDIndividualKeyInfo, so values from
                        // the constructor-created array are not kept.
                        APresetInfo.individualKeyInfo[nIndivKeyCounter] = new LEDIndividualKeyInfo(1, 1);

                        XmlNode individualKeyInfoTemp;
                        individualKeyInfoTemp = eachIndivKeyChild.SelectSingleNode(strXMLIndivKeyID);
                        if (null != individualKeyInfoTemp)
                        {
                            string strID = individualKeyInfoTemp.InnerText;
                            // The key ID is stored as an enum member name, the form
                            // SaveLEDPresetXML writes. Enum.Parse matches case-sensitively here
                            // and also accepts numeric text, and an unknown name throws.
                            CTHIDRpALibrary.CTKEYBOARD_LEDIndex nUINodeID = (CTHIDRpALibrary.CTKEYBOARD_LEDIndex)Enum.Parse(typeof(CTHIDRpALibrary.CTKEYBOARD_LEDIndex), strID);
                            APresetInfo.individualKeyInfo[nIndivKeyCounter].ButtonID = (uint)nUINodeID;
                        }

                        individualKeyInfoTemp = eachIndivKeyChild.SelectSingleNode(strXMLIndivPattern);
                        if (null != individualKeyInfoTemp)
                        {
                            APresetInfo.individualKeyInfo[nIndivKeyCounter].Pattern = Convert.ToUInt32(individualKeyInfoTemp.InnerText);
                        }

                        individualKeyInfoTemp = eachIndivKeyChild.SelectSingleNode(strXMLIndivSpeed);
                        if (null != individualKeyInfoTemp)
                        {
                            APresetInfo.individualKeyInfo[nIndivKeyCounter].Speed = Convert.ToUInt32(individualKeyInfoTemp.InnerText);
                        }

                        individualKeyInfoTemp = eachIndivKeyChild.SelectSingleNode(strXMLIndivColorLayers);
                        if (null != individualKeyInfoTemp)
                        {
                            APresetInfo.individualKeyInfo[nIndivKeyCounter].ColorLayers = Convert.ToUInt32(individualKeyInfoTemp.InnerText);
                        }

                        individualKeyInfoTemp = eachIndivKeyChild.SelectSingleNode(strXMLIndivColorGroups);
                        if (null != individualKeyInfoTemp)
                        {
                            APresetInfo.individualKeyInfo[nIndivKeyCounter].ColorGroups = Convert.ToUInt32(individualKeyInfoTemp.InnerText);
                        }

                        // SelectNodes with a plain name matches only direct children of this key
                        // element, so colours belonging to other keys are not mixed in.
                        XmlNodeList colors = eachIndivKeyChild.SelectNodes(strXMLIndivColor);
                        if ((null != colors) && (colors.Count > 0))
                        {
                            foreach (XmlNode colorChild in colors)
                            {
                                string strLayer = colorChild.Attributes[strXMLLayer].Value;
                                if (strLayer == "0")
                                {
                                    uint nGroup = Convert.ToUInt32(colorChild.Attributes[strXMLGroup].Value);
                                    APresetInfo.individualKeyInfo[nIndivKeyCounter].LEDColors[0, (int)nGroup] =
                                        Color.FromArgb(Convert.ToByte(colorChild.Attributes[strXMLColorA].Value),
                                                        Convert.ToByte(colorChild.Attributes[strXMLColorR].Value),
                                                        Convert.ToByte(colorChild.Attributes[strXMLColorG].Value),
                                                        Convert.ToByte(colorChild.Attributes[strXMLColorB].Value));
                                }
                            }
                        }

                        // The counter advances even when a key lacks some child elements, so those
                        // slots keep the constructor defaults.
                        nIndivKeyCounter++;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Save Preset

        /// <summary>
        /// Writes APresetInfo to AFilename as a fresh document containing an Info section and a
        /// Settings section. Which settings are written depends on the pattern: direction and
        /// direction flag only for WAVE, speed for everything but SOLID, and the eight layer-0
        /// colour groups only for SOLID, WAVE, PULSATE and CYCLE. Any exception is logged and false
        /// is returned. UserPresetsPath is created even when AFilename is in another folder.
        /// </summary>
        public bool SaveLEDPresetXML(LEDPresetInfo APresetInfo, string AFilename)
        {
            bool bSaved = false;

            try
            {
                if (!Directory.Exists(UserPresetsPath))
                {
                    Directory.CreateDirectory(UserPresetsPath);
                }

                if (File.Exists(AFilename))
                {
                    File.Delete(AFilename);
                }

                Util.PrintDebug("Writing " + AFilename);

                XmlDocument MyXmlDoc = new XmlDocument();
                try
                {
                    // The file was deleted just above, so this load normally throws
                    // FileNotFoundException and the catch builds a new skeleton file. Existing
                    // content is therefore never merged.
                    MyXmlDoc.Load(AFilename);
                }
                catch (FileNotFoundException)
                {
                    // The writer puts out the XML declaration and opens the root element, and
                    // closing it completes that empty root. The reload then gives a
                    // DocumentElement to append the sections to.
                    XmlTextWriter MyXmlTextWriter = new XmlTextWriter(AFilename, System.Text.Encoding.UTF8);
                    MyXmlTextWriter.Formatting = Formatting.Indented;
                    MyXmlTextWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    MyXmlTextWriter.WriteStartElement(strXMLHeader);
                    MyXmlTextWriter.Close();
                    MyXmlDoc.Load(AFilename);
                }
                XmlElement root = MyXmlDoc.DocumentElement;

                // Info
                XmlElement info = MyXmlDoc.CreateElement(strXMLInfo);
                root.AppendChild(info);
                info.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLVersion, "1.0"));
                // Only the avatar's file name is stored, without its folder.
                info.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLAvatar, System.IO.Path.GetFileName(APresetInfo.AvatarFileName)));
                info.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLDeviceID, strHWID));
                info.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLProfileName, APresetInfo.DisplayName));
                info.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLProfileID, APresetInfo.PresetID));
                info.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLSubProfileID, APresetInfo.SubPresetID));

                // Settings
                XmlElement settings = MyXmlDoc.CreateElement(strXMLSettings);
                root.AppendChild(settings);
                settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLOnOff, APresetInfo.OnOff ? "true" : "false"));

                settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLGlobalPattern, APresetInfo.GlobalPattern ? "true" : "false"));

                settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLPattern, APresetInfo.Pattern.ToString()));
                if (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_WAVE)
                {
                    settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLDirection, APresetInfo.Direction.ToString()));
                }

                if (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_WAVE)
                {
                    settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLDirectionFlag, APresetInfo.DirectionFlag.ToString()));
                }

                if (APresetInfo.Pattern != (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_SOLID)
                {
                    settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLSpeed, APresetInfo.Speed.ToString()));
                }

                settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLSpeedPulsate, APresetInfo.SpeedPulsate.ToString()));
                settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLSpeedBlink, APresetInfo.SpeedBlink.ToString()));

                if ((APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_SOLID) ||
                    (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_WAVE) ||
                    (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_PULSATE) ||
                    (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.ECT_LED_PATTERN_CYCLE))
                {
                    settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLColorLayers, APresetInfo.ColorLayers.ToString()));
                    settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLColorGroups, APresetInfo.ColorGroups.ToString()));

                    // Exactly groups 0 through 7 of layer 0 are written, so LEDColors must have at
                    // least eight groups in layer 0.
                    for (int i = 0; i < 8; i++)
                    {
                        XmlElement color = MyXmlDoc.CreateElement(strXMLColor);
                        color.SetAttribute(strXMLLayer, "0");
                        color.SetAttribute(strXMLGroup, i.ToString());
                        color.SetAttribute(strXMLColorA, APresetInfo.LEDColors[0, i].A.ToString());
                        color.SetAttribute(strXMLColorR, APresetInfo.LEDColors[0, i].R.ToString());
                        color.SetAttribute(strXMLColorG, APresetInfo.LEDColors[0, i].G.ToString());
                        color.SetAttribute(strXMLColorB, APresetInfo.LEDColors[0, i].B.ToString());
                        settings.AppendChild(color);
                    }
                }

                // The loop below trusts this count and reads individualKeyInfo[i] for each i. The
                // array must therefore hold at least nNumIndividualKeys entries, or an exception
                // ends the save and false is returned.
                settings.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLIndivKeyCount, APresetInfo.nNumIndividualKeys.ToString()));

                // individual key
                for (int i = 0; i < APresetInfo.nNumIndividualKeys; i++)
                {
                    XmlElement individualKeyElement = MyXmlDoc.CreateElement(strXMLIndivKey);
                    CTHIDRpALibrary.CTKEYBOARD_LEDIndex arrayIndex = (CTHIDRpALibrary.CTKEYBOARD_LEDIndex)APresetInfo.individualKeyInfo[i].ButtonID;

                    individualKeyElement.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLIndivKeyID, arrayIndex.ToString()));
                    individualKeyElement.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLIndivPattern, APresetInfo.individualKeyInfo[i].Pattern.ToString()));
                    individualKeyElement.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLIndivSpeed, APresetInfo.individualKeyInfo[i].Speed.ToString()));
                    // Layers and groups are always written as 1, whatever the key info holds, and
                    // only colour group 0 of each key is saved.
                    individualKeyElement.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLIndivColorLayers, 1.ToString()));
                    individualKeyElement.AppendChild(CreateChildTextNode(MyXmlDoc, strXMLIndivColorGroups, 1.ToString()));

                    XmlElement indvColor = MyXmlDoc.CreateElement(strXMLIndivColor);
                    indvColor.SetAttribute(strXMLLayer, "0");
                    indvColor.SetAttribute(strXMLGroup, "0");
                    indvColor.SetAttribute(strXMLColorA, APresetInfo.individualKeyInfo[i].LEDColors[0, 0].A.ToString());
                    indvColor.SetAttribute(strXMLColorR, APresetInfo.individualKeyInfo[i].LEDColors[0, 0].R.ToString());
                    indvColor.SetAttribute(strXMLColorG, APresetInfo.individualKeyInfo[i].LEDColors[0, 0].G.ToString());
                    indvColor.SetAttribute(strXMLColorB, APresetInfo.individualKeyInfo[i].LEDColors[0, 0].B.ToString());
                    individualKeyElement.AppendChild(indvColor);

                    settings.AppendChild(individualKeyElement);
                }

                MyXmlDoc.Save(AFilename);
                bSaved = true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug("Error in saving profile name: " + AFilename + ex.ToString());
            }

            // The flag is cleared even when the save failed and false is returned.
            bNeedToSavePersonal = false;

            return bSaved;
        }

        /// <summary>
        /// Returns an element holding a single text child with AValue. Because the value goes into
        /// a text node, characters such as &lt; or &amp; are escaped when the document is saved.
        /// </summary>
        static private XmlElement CreateChildTextNode(XmlDocument AxmlDoc, string ATitle, string AValue)
        {
            XmlElement ANode = AxmlDoc.CreateElement(ATitle);
            XmlText ATextNode = AxmlDoc.CreateTextNode("");
            ATextNode.Value = AValue;
            ANode.AppendChild(ATextNode);
            return ANode;
        }



        #endregion



        #endregion


        #region Add New group

        /// <summary>
        /// Asks for a name; a cancelled prompt saves nothing. The name is compared
        /// case-insensitively with every non-factory preset, and a clash needs Yes in the overwrite
        /// prompt, while a clash with a factory preset alone does not prompt. The sub ID comes from
        /// nSmallestSubID when it is not negative, and that field is then lowered by one. Example:
        /// 119 saves with 119 and leaves 118 for next time. Otherwise GetSuitableUserSavedSubID
        /// picks one.
        /// </summary>
        private void AddNewPreset_Click(object sender, RoutedEventArgs e)
        {
            string AShortName = "";
            bool b_save = false;
            if (MalcolmUtil.GetPresetSaveName(0, 0, MalcolmControl.MaxGeneralProfileChars, MalcolmUtil.InvalidNameChars, ref AShortName))
            {
                bool bNameExisted = false;
                for (int i = 0; i < this.listLEDProfiles.Count; i++)
                {
                    if (this.listLEDProfiles[i].DisplayName.ToLower() == AShortName.ToLower() &&
                        this.listLEDProfiles[i].PresetType != LEDPresetType.PT_FACTORY)
                    {
                        bNameExisted = true;
                    }
                }

                if (bNameExisted)
                {
                    if (Utility.ShowMessageBox(MalcolmUtil.GetResourceString("resStrConfirmOverwriteProfile"),
                        "Sound Blaster Connect 2", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        b_save = true;
                    }
                }
                else
                {
                    b_save = true;
                }
            }

            if (b_save)
            {
                // default is 127
                uint nSubID = 0;
                if (nSmallestSubID < 0)
                {
                    nSubID = GetSuitableUserSavedSubID();
                }
                else
                {
                    nSubID = (uint)nSmallestSubID;
                    nSmallestSubID--;
                }

                SaveLightingProfile(AShortName, 127, nSubID);
            }
        }

        /// <summary>
        /// Variant that stores the preset as XML in UserPresetsPath under a GUID-based file name.
        /// Any existing profile with the same name is deleted first. The list, selection, title and
        /// device IDs are updated only when the XML write succeeded and a device controller exists.
        /// </summary>
        public bool SaveLightingProfile1(string ANewName, uint nLightingMainID, uint nLightingSubID)
        {
            DeleteProfile(ANewName);

            string newFilename = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");

            LEDPresetInfo NewLEDPreset = new LEDPresetInfo(1, 8);
            NewLEDPreset.FileName = newFilename;

            NewLEDPreset.DisplayName = ANewName;
            NewLEDPreset.AvatarFileName = CurrentImageJPGName;
            NewLEDPreset.PresetID = nLightingMainID.ToString();
            NewLEDPreset.SubPresetID = nLightingSubID.ToString();

            NewLEDPreset.PresetType = LEDPresetType.PT_USER;
            GetCurrentPresetInfo(ref NewLEDPreset);
            bool bSuccess = SaveLEDPresetXML(NewLEDPreset, newFilename);

            if (bSuccess && (null != hidCtrl))
            {
                // The new preset is inserted at index 0 before RefreshListBox1, so the refreshed
                // list shows it first and SelectedIndex 0 points at it.
                this.listLEDProfiles.Insert(0, NewLEDPreset);

                bool orgUpdateUI = bUpdateUI;
                bUpdateUI = true;

                RefreshListBox1();
                this.listBox1.SelectedIndex = 0;
                this.listBox1.Items.MoveCurrentToFirst();
                this.listBox1.ScrollIntoView(this.listBox1.Items.CurrentItem);
                Util.PrintDebug("SaveLightingProfile, after Set profile shortname: " + ANewName);
                hidCtrl.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID);
                this.lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(NewLEDPreset.DisplayName).ToUpper();

                bUpdateUI = orgUpdateUI;
            }

            return bSuccess;
        }

        /// <summary>
        /// Builds the preset as SaveLightingProfile1 does, but saves it through profileManager as a
        /// UserDefined profile named from ANewName; no XML file is written here. FileName still
        /// gets a GUID-based path. The return value is true exactly when hidCtrl is not null,
        /// because the profileManager call reports no result here.
        /// </summary>
        public bool SaveLightingProfile(string ANewName, uint nLightingMainID, uint nLightingSubID)
        {
            bool bSuccess = false;
            DeleteProfile(ANewName);

            string newFilename = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");

            LEDPresetInfo NewLEDPreset = new LEDPresetInfo(1, 8);
            NewLEDPreset.FileName = newFilename;

            NewLEDPreset.DisplayName = ANewName;
            NewLEDPreset.AvatarFileName = CurrentImageJPGName;
            NewLEDPreset.PresetID = nLightingMainID.ToString();
            NewLEDPreset.SubPresetID = nLightingSubID.ToString();

            NewLEDPreset.PresetType = LEDPresetType.PT_USER;
            // GetCurrentPresetInfo fills the remaining fields from the page's current state, so
            // the ID, name and avatar set above must already be in place.
            GetCurrentPresetInfo(ref NewLEDPreset);

            string sNewProfileFileName = FWProfileUtil.GenerateProperProfileFileName(ANewName);
            profileManager.SaveNewProfile(LEDPresetInfosToProfile(NewLEDPreset, Profile.ProfileType.UserDefined), sNewProfileFileName);

            if (null != hidCtrl)
            {
                this.listLEDProfiles.Insert(0, NewLEDPreset);

                bool orgUpdateUI = bUpdateUI;
                bUpdateUI = true;

                RefreshListBox1();
                this.listBox1.SelectedIndex = 0;
                this.listBox1.Items.MoveCurrentToFirst();
                this.listBox1.ScrollIntoView(this.listBox1.Items.CurrentItem);
                Util.PrintDebug("SaveLightingProfile, after Set profile shortname: " + ANewName);
                // The device is told the new main and sub IDs only after the list shows the new
                // entry as selected.
                hidCtrl.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID);
                this.lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(NewLEDPreset.DisplayName).ToUpper();

                bSuccess = true;
                bUpdateUI = orgUpdateUI;
            }

            return bSuccess;
        }
        #endregion


        /// <summary>
        /// Linear search from the end of the list; a null list counts as not found.
        /// </summary>
        private bool IsItemFound(List<uint> CustomSubIDs, uint nValue)
        {
            bool bIsItemFound = false;

            if (null != CustomSubIDs)
            {
                for (int i = CustomSubIDs.Count - 1; i >= 0; i--)
                {
                    if (nValue == CustomSubIDs[i])
                    {
                        bIsItemFound = true;
                        break;
                    }

                }

            }

           return bIsItemFound;
        }

        /// <summary>
        /// Gathers the distinct sub IDs of user-created presets, then counts down from nMaxSubID to
        /// 0 and returns the first one not in use. Example: nMaxSubID 127 with 127 and 126 in use
        /// returns 125. An empty preset list returns nMaxSubID at once without scanning.
        /// </summary>
        private uint GetSuitableUserSavedSubID()
        {
            uint nSubID = nMaxSubID;

            if (listLEDProfiles.Count == 0)
            {
                nSubID = nMaxSubID;
                return nSubID;
            }

            // An int is used so the countdown can drop below 0 and end the while loop; a uint
            // would wrap around instead.
            int nCurrentSubID = (int)nMaxSubID;
            bool bFoundSubID = false;
            List<uint> CustomSubIDs = new List<uint>();
            //listLEDProfiles is from top to bottom ( from new save profile to old), start from bottom helps save time & simple
            for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
            {
                if (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID)
                {
                    string strSubPresetId = listLEDProfiles[i].SubPresetID;
                    // Blank sub IDs are skipped. A non-blank but non-numeric one makes
                    // Convert.ToUInt32 throw, and this method does not catch it.
                    if (!String.IsNullOrEmpty(strSubPresetId) && !String.IsNullOrWhiteSpace(strSubPresetId))
                    {
                        uint nSubPresetId = Convert.ToUInt32(strSubPresetId);
                        if (!IsItemFound(CustomSubIDs, nSubPresetId))
                        {
                            CustomSubIDs.Add(nSubPresetId);
                        }       
                    }
                }
            }
            // Each step searches the whole collected list, so the loop stops at the first free
            // value counting down and never returns a value above nMaxSubID.
            while (nCurrentSubID >= 0)
            {
                if (IsItemFound(CustomSubIDs, (uint)nCurrentSubID))
                {
                    nCurrentSubID--;
                    continue;

                }
                else
                {
                    bFoundSubID = true;
                    nSubID = (uint)nCurrentSubID;
                    break;
                }
            }
                 

            //If there are no available subids, set to 256.
            CustomSubIDs.Clear();
            CustomSubIDs = null;
 
            if (!bFoundSubID)
            {
                nSubID = 256;
            }
                
            return nSubID;
        }
    }
}
