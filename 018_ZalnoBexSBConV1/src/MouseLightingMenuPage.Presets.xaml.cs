/*
 * Saves and loads the page's lighting presets. A save takes the current settings through
 * GetCurrentPresetInfo into a new LEDPresetInfo and stores it in one of two ways: as an XML file
 * through SaveLEDPresetXML, or as a Profile handed to profileManager. The new preset is then put
 * into listLEDProfiles, listBoxProfile is refreshed and the new row selected, and the preset IDs
 * usually go to hidCtrl. LoadPresetList scans a folder and parses each XML file with
 * LoadLEDPresetXML, keeping the shared nSmallestSubID counter below every user-created sub-ID it
 * sees. AddNewPreset_Click hands out that counter downward and falls back to
 * GetSuitableUserSavedSubID once it drops below zero. Saves set bUpdateUI to true while the list
 * box is rebuilt, then restore the earlier value.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Lighting.JsonOnly;
using Profile = Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile;
using ZalnoBex.SBConV1.Library;

namespace ZalnoBex.SBConV1
{
    public partial class MouseLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// When the name dialog from MalcolmUtil.GetPresetSaveName returns false, ReadyToSave stays
        /// false and nothing is saved. Otherwise the name is checked against the loaded presets
        /// before a sub-ID is chosen and SaveLightingProfile runs.
        /// </summary>
        private void AddNewPreset_Click(object sender, RoutedEventArgs e)
        {
            string ProfileName = "";
            
            bool ReadyToSave = false;

            if (MalcolmUtil.GetPresetSaveName(0.0, 0.0, Library.MalcolmControl.MaxGeneralProfileChars, MalcolmUtil.InvalidProfileNameChars, ref ProfileName))
            {
                // Names are compared after ToLower, so "Party" and "PARTY" clash. Factory presets
                // are left out of the check, so a user preset can share a factory preset's name
                // without a prompt. The loop does not stop at the first match, because only the
                // flag is used.
                var ExistingName = false;
                for (int idx = 0; idx < listLEDProfiles.Count; idx++)
                {
                    if (listLEDProfiles[idx].DisplayName.ToLower() == ProfileName.ToLower()
                        && listLEDProfiles[idx].PresetType != LEDPresetType.Factory)
                    {                        
                        ExistingName = true;
                    }
                }

                if (ExistingName)
                {
                    // Only a Yes answer lets the save go on. The overwrite happens in
                    // SaveLightingProfile, which calls DeleteProfile with the same name before it
                    // stores the new one.
                    var mbResult = MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrConfirmOverwriteProfile"), "Sound Blaster Connect 2", MessageBoxButton.YesNo);
                    if (mbResult == MessageBoxResult.Yes)
                    {
                        ReadyToSave = true;
                    }
                }
                else
                {
                    ReadyToSave = true;
                }
            }

            if(ReadyToSave)
            {
                // nSmallestSubID is seeded by LoadPresetList and decremented here, so each save
                // gets the next lower ID. For example, with user sub-IDs 10 and 12 loaded and a
                // counter that started at 10 or above, the counter is 9, so saves get 9, then 8,
                // and so on. Once it reaches -1, GetSuitableUserSavedSubID searches for a free ID
                // instead.
                uint subID = 0;
                if (nSmallestSubID < 0)
                {
                    subID = GetSuitableUserSavedSubID();
                }
                else
                {
                    subID = (uint)nSmallestSubID;
                    nSmallestSubID--;
                }
                
                // The main lighting ID is the fixed value 127. SaveLightingProfile writes it and
                // subID into the preset and passes both to hidCtrl.
                SaveLightingProfile(ProfileName, 127, subID);
            }
        }

        /// <summary>
        /// Walks listLEDProfiles from the end and looks only at user-created entries that have a
        /// sub-ID. An entry whose sub-ID equals the current candidate lowers the candidate by one,
        /// and any other sub-ID sets bProceed. Example: with ID 5 and sub-IDs 5, 4 and 7 met in
        /// that order, the candidate goes 5, 4, 3, and 7 sets bProceed, so 3 is returned. The
        /// result depends on list order. Non-numeric sub-ID text throws from Convert.ToUInt32, and
        /// nothing here catches it.
        /// </summary>
        private uint FindSuitableSubIDAfterAddingAndDeletingMax(uint ID)
        {
            uint suitableID = ID;

            bool bProceed = false;
            for (int idx = listLEDProfiles.Count - 1; idx >= 0; idx--)
            {
                if (listLEDProfiles[idx].PresetID == MalcolmUtil.String_UserCreatedProfileID && !string.IsNullOrEmpty(listLEDProfiles[idx].SubPresetID))
                {
                    uint subid = Convert.ToUInt32(listLEDProfiles[idx].SubPresetID);
                    if (suitableID == subid)
                    {
                        suitableID--;
                    }
                    else if (suitableID != subid)
                    {
                        bProceed = true;
                    }
                }
            }

            // When no user-created entry differed from the candidate, including when there are
            // none, the maximum-profiles message is shown and 256 is returned.
            if (!bProceed)
            {
                suitableID = 256;
                MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrProfileMax"), "Sound Blaster Connect 2", MessageBoxButton.OK);
            }
            return suitableID;
        }

        #region Meltazo UI controls
        /// <summary>
        /// Mouse Version of Calling SaveLightingProfile() but ANewName would be "Personal"
        /// </summary>
        public void SavingPersonalXMl()
        {
            // Replaces any preset named "Personal" with a snapshot of the current settings. The
            // snapshot uses the fixed IDs 126 and 63 and is written to a new GUID-named XML file
            // in UserPresetsPath. It is appended to the end of the list and selected.
            Util.PrintDebug("SavingPersonalXMl()");


            string personalName = "Personal";
            bool DeletedPrevious = false;
            // The match ignores case, and DeleteProfile is called once with the name however many
            // entries match.
            for (int i = 0; i < listLEDProfiles.Count; i++)
            {
                if (listLEDProfiles[i].DisplayName.ToLower() == personalName.ToLower())
                {
                    DeletedPrevious = true;                   
                }
            }
            if (DeletedPrevious)
                DeleteProfile(personalName);

            // The list refresh and the selection below run with bUpdateUI set to true. The
            // caller's value is put back at the end of the method.
            bool bPrevState = bUpdateUI;
            bUpdateUI = true;
            // The file name is fixed before the preset is built, so FileName on the list entry
            // points to the file that SaveLEDPresetXML writes.
            string sGuidFileFullName = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");

            //                       uint id, uint nSubPresetID
            LEDPresetInfo NewPreset = new LEDPresetInfo(1, 8);

            uint nSubPresetID = 63;
            uint nLightingID = 126;

            NewPreset.FileName = sGuidFileFullName;
            NewPreset.DisplayName = personalName;
            NewPreset.PresetID = nLightingID.ToString();
            NewPreset.SubPresetID = nSubPresetID.ToString();
            NewPreset.AvatarFileName = CurrentImageJPGName;

            NewPreset.PresetType = LEDPresetType.User;

            // Fills the lighting fields by ref from the page's current state, so the saved file
            // and the list entry carry the same settings.
            GetCurrentPresetInfo(ref NewPreset);

            // The preset is listed and selected whatever SaveLEDPresetXML returns.
            SaveLEDPresetXML(NewPreset, sGuidFileFullName);

            // Count is taken before Insert, so the insert appends. The same number is then used as
            // the list box index, so it selects the new row when the rows follow listLEDProfiles
            // order.
            int PersonalIndex = listLEDProfiles.Count;
            listLEDProfiles.Insert(PersonalIndex, NewPreset);

            Util.PrintDebug("SavingPersonalXMl(), bUpdateUI = " + bUpdateUI);
            RefreshlistBoxProfile();

            listBoxProfile.SelectedIndex = PersonalIndex;
            listBoxProfile.ScrollIntoView(listBoxProfile.Items[PersonalIndex]);

            // Sends the fixed IDs 126 and 63 to the device through hidCtrl.
            hidCtrl.SetKeyboardProfileIDs(nLightingID, nSubPresetID);

            // The title shows the translated display name in upper case.
            lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(NewPreset.DisplayName).ToUpper();
            bUpdateUI = bPrevState;
            // SaveLEDPresetXML has already cleared this flag. Setting it again keeps it false
            // after the UI work.
            bNeedToSavePersonal = false;
        }

        /// <summary>
        /// A missing folder returns without touching AList. Only files with an .xml extension, in
        /// any case, are parsed, and presets whose PresetID is "11" are not listed. A file that
        /// throws is skipped silently and the scan goes on.
        /// </summary>
        public void LoadPresetList(string APresetFolder, List<LEDPresetInfo> AList, bool IsFactory)
        {
            // The log line names the folder and says whether it holds factory or user presets.
            Util.PrintDebug((IsFactory ? "Factory Presets Folder=" : "User Presets Folder=") + APresetFolder);
            if (!System.IO.Directory.Exists(APresetFolder))
                return;
            // The outer catch covers a failing Directory.GetFiles. AList keeps whatever was added
            // before the failure.
            try
            {
                string[] profRefs = System.IO.Directory.GetFiles(APresetFolder);

                for (int idx = 0; idx < profRefs.Length; idx++)
                {
                    try
                    {
                    string ext = System.IO.Path.GetExtension(profRefs[idx]);

                    if (ext.ToLower() == ".xml")
                    {
                        // Each file is parsed into a new LEDPresetInfo, so no values carry over
                        // from the previous file.
                        LEDPresetInfo tProfile = new LEDPresetInfo(1, 8);

                        // LoadLEDPresetXML deletes a file that has no profile-ID element and
                        // returns false, so that file is neither listed nor kept on disk. Presets
                        // with PresetID "11" are parsed but not listed.
                        if (LoadLEDPresetXML(profRefs[idx], ref tProfile) == true && tProfile.PresetID != "11")
                        {
                            tProfile.FileName = profRefs[idx];
                            // The preset type comes from the folder being scanned, not from the
                            // file's contents.
                            if (IsFactory)
                                tProfile.PresetType = LEDPresetType.Factory;
                            else
                                tProfile.PresetType = LEDPresetType.User;

                            if (tProfile.PresetID == MalcolmUtil.String_UserCreatedProfileID && !string.IsNullOrEmpty(tProfile.SubPresetID))
                            {
                                // Non-numeric sub-ID text makes Convert.ToUInt32 throw, and the
                                // catch below then skips this file.
                                uint ID = Convert.ToUInt32(tProfile.SubPresetID);
                                // Keeps nSmallestSubID below every user-created sub-ID seen.
                                // Example: starting at 20, files with sub-IDs 12 and then 10 set
                                // it to 11 and then 9. Had 10 come first, it would be 9 already,
                                // and 12 would leave it alone.
                                if (nSmallestSubID >= ID)
                                {
                                    nSmallestSubID = (int)ID - 1;
                                }
                            }

                            AList.Add(tProfile);
                            // LoadingCount grows by one for each listed preset and is not reset in
                            // this method, so factory and user scans add to the same total.
                            LoadingCount++;

                        }
                    }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Loading/saving of preset profiles
        // internal represent of the computer version of XML
        public bool LoadLEDPresetXML(string ProfileFilePath, ref LEDPresetInfo APresetInfo)
        {
            //Check weather file ProfileFilePath exist, if yes - load it.
            if (System.IO.File.Exists(ProfileFilePath))
            {
                #region read SBC v1.x XML
                // A null XmlResolver stops XmlDocument.Load from resolving external DTDs or
                // entities named in the file. Malformed XML throws out of this method, and
                // LoadPresetList catches it.
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(ProfileFilePath);

                System.Xml.XmlNodeList xmlTempNodList;

                // GetElementsByTagName searches the whole document, and only the first match is
                // used. A missing element leaves the field as it was on entry.
                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLProfileName);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.DisplayName = xmlTempNodList[0].InnerText;
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLProfileID);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.PresetID = xmlTempNodList[0].InnerText;
                }
                else
                {
                    // Without a Profile ID the file is deleted
                    System.IO.File.Delete(ProfileFilePath);
                    // Returning false keeps LoadPresetList from listing the deleted file.
                    return false;
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLSubProfileID);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.SubPresetID = xmlTempNodList[0].InnerText;
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLAvatar);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.AvatarFileName = xmlTempNodList[0].InnerText;
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLOnOff);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    // Only the text "false", in any case, switches the preset off. Any other text,
                    // including an empty element, gives true.
                    if (string.Equals(xmlTempNodList[0].InnerText, "false", StringComparison.OrdinalIgnoreCase))
                    {
                        APresetInfo.OnOff = false;
                    }
                    else
                    {
                        APresetInfo.OnOff = true;
                    }
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLGlobalPattern);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    // Same rule as the on/off flag: only "false", in any case, gives false.
                    if (string.Equals(xmlTempNodList[0].InnerText, "false", StringComparison.OrdinalIgnoreCase))
                    {
                        APresetInfo.GlobalPattern = false;
                    }
                    else
                    {
                        APresetInfo.GlobalPattern = true;
                    }
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLPattern);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    // Non-numeric text throws FormatException out of the method.
                    APresetInfo.Pattern = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }
                else
                {
                    // Unlike the other numeric fields, a missing pattern element does not leave
                    // the current value. Pattern is set to UInt32.MaxValue.
                    APresetInfo.Pattern = UInt32.MaxValue;
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLDirection);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.Direction = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLDirectionFlag);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.DirectionFlag = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLSpeed);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.Speed = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLSpeedPulsate);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.SpeedPulsate = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLColorLayers);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.ColorLayers = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLColorGroups);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    APresetInfo.ColorGroups = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLColor);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    // Only color elements whose layer attribute is "0" are stored, at the group
                    // index given by the group attribute. A missing attribute makes
                    // Attributes[...] null and the .Value access throws. A group index outside the
                    // LEDColors array throws IndexOutOfRangeException.
                    foreach (System.Xml.XmlNode node in xmlTempNodList)
                    {
                        string sTmp = node.Attributes[strXMLLayer].Value;
                        if (sTmp == "0")
                        {
                            APresetInfo.LEDColors[0, Convert.ToUInt32(node.Attributes[strXMLGroup].Value)] =
                                System.Windows.Media.Color.FromArgb(
                                    Convert.ToByte(node.Attributes[strXMLColorA].Value),
                                    Convert.ToByte(node.Attributes[strXMLColorR].Value),
                                    Convert.ToByte(node.Attributes[strXMLColorG].Value),
                                    Convert.ToByte(node.Attributes[strXMLColorB].Value));
                        }
                    }
                }

                // Without the key-count element, nNumIndividualKeys stays 0.
                // CreateIndividualKeyInfo is then skipped, and the key loop below breaks on its
                // first element, since index 0 is not below 0.
                uint nNumIndividualKeys = 0;
                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLIndivKeyCount);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    nNumIndividualKeys = Convert.ToUInt32(xmlTempNodList[0].InnerText);
                    APresetInfo.nNumIndividualKeys = nNumIndividualKeys;
                }

                if (nNumIndividualKeys > 0)
                {
                    APresetInfo.CreateIndividualKeyInfo(nNumIndividualKeys);
                }

                xmlTempNodList = xmlDoc.GetElementsByTagName(strXMLIndivKey);
                if (xmlTempNodList != null && xmlTempNodList.Count > 0)
                {
                    int index = 0;
                    foreach (System.Xml.XmlNode node in xmlTempNodList)
                    {
                        // Key elements beyond the declared count are dropped, with a debug
                        // message.
                        if (index >= nNumIndividualKeys)
                        {
                            Util.PrintDebug("Error! Individual Key Number exceeded!");
                            break;
                        }

                        // A key whose layer or group child is missing gets one layer and one
                        // group. SelectSingleNode with a bare name matches only direct children of
                        // the key element.
                        uint ColorLayers = 1;
                        uint ColorGroups = 1;

                        System.Xml.XmlNode indivChildNode;
                        indivChildNode = node.SelectSingleNode(strXMLIndivColorLayers);
                        if (indivChildNode != null)
                        {
                            ColorLayers = Convert.ToUInt32(indivChildNode.InnerText);
                        }

                        indivChildNode = node.SelectSingleNode(strXMLIndivColorGroups);
                        if (indivChildNode != null)
                        {
                            ColorGroups = Convert.ToUInt32(indivChildNode.InnerText);
                        }

                        // The key info is rebuilt from the parsed sizes, so the colors read below
                        // land in an array sized for this key.
                        APresetInfo.individualKeyInfo[index] = new LEDIndividualKeyInfo(ColorLayers, ColorGroups);
                        APresetInfo.individualKeyInfo[index].ColorLayers = ColorLayers;
                        APresetInfo.individualKeyInfo[index].ColorGroups = ColorGroups;

                        indivChildNode = node.SelectSingleNode(strXMLIndivKeyID);
                        if (indivChildNode != null)
                        {
                            string value = indivChildNode.InnerText;

                            // Enum.Parse takes the member name that SaveLEDPresetXML writes, and
                            // it also takes a numeric string. Names are case-sensitive, and an
                            // unknown name throws ArgumentException.
                            CTHIDRpALibrary.CTMOUSE_LEDIndex tKeyID = (CTHIDRpALibrary.CTMOUSE_LEDIndex)Enum.Parse(typeof(CTHIDRpALibrary.CTMOUSE_LEDIndex), value);
                            APresetInfo.individualKeyInfo[index].ButtonID = (uint)tKeyID;
                        }

                        indivChildNode = node.SelectSingleNode(strXMLIndivPattern);
                        if (indivChildNode != null)
                        {
                            APresetInfo.individualKeyInfo[index].Pattern = Convert.ToUInt32(indivChildNode.InnerText);
                        }

                        indivChildNode = node.SelectSingleNode(strXMLIndivSpeed);
                        if (indivChildNode != null)
                        {
                            APresetInfo.individualKeyInfo[index].Speed = Convert.ToUInt32(indivChildNode.InnerText);
                        }

                        System.Xml.XmlNodeList indivChildNodeList = node.SelectNodes(strXMLIndivColor);
                        if (indivChildNodeList != null && indivChildNodeList.Count > 0)
                        {
                            foreach (System.Xml.XmlNode child in indivChildNodeList)
                            {
                                // Layers 7 and above are skipped without error. A group index
                                // outside the key's color array throws.
                                uint layerIndex = Convert.ToUInt32(child.Attributes[strXMLLayer].Value);
                                if (layerIndex >= 0 && layerIndex < 7)
                                {
                                    APresetInfo.individualKeyInfo[index].LEDColors[layerIndex, Convert.ToUInt32(child.Attributes[strXMLGroup].Value)] =
                                        System.Windows.Media.Color.FromArgb(
                                            Convert.ToByte(child.Attributes[strXMLColorA].Value),
                                            Convert.ToByte(child.Attributes[strXMLColorR].Value),
                                            Convert.ToByte(child.Attributes[strXMLColorG].Value),
                                            Convert.ToByte(child.Attributes[strXMLColorB].Value));
                                }
                            }
                        }

                        index++;
                    }
                }

                #endregion

            }
            // A path that does not exist also reaches this line, so true does not mean a file was
            // read. The only false result is the missing profile-ID case, which also deletes the
            // file.
            return true;
        }

        public void SavingPersonalJson()
        {
            // Follows the same steps as SavingPersonalXMl but stores the preset through
            // profileManager.SaveNewCustomProfile as a Profile built by LEDPresetInfosToProfile.
            // NewPreset.FileName is not set, and no IDs are sent to hidCtrl.
            Util.PrintDebug("SavingPersonalXMl()");
            
            string personalName = "Personal";
            bool DeletedPrevious = false;
            
            // DeletedPrevious becomes true whenever listLEDProfiles has any entry, so
            // DeleteProfile("Personal") runs unless the list is empty.
            for (int i = 0; i < listLEDProfiles.Count; i++)
            {
                DeletedPrevious = true;
            }

            if (DeletedPrevious)
                DeleteProfile(personalName);

            bool bPrevState = bUpdateUI;
            bUpdateUI = true;
            
            Util.GetSaveGuidFullName(UserPresetsPath, ".xml");

            //                       uint id, uint nSubPresetID
            LEDPresetInfo NewPreset = new LEDPresetInfo(1, 8);

            uint nSubPresetID = 63;
            uint nLightingID = 126;

            NewPreset.DisplayName = personalName;
            NewPreset.PresetID = nLightingID.ToString();
            NewPreset.SubPresetID = nSubPresetID.ToString();
            NewPreset.AvatarFileName = CurrentImageJPGName;

            NewPreset.PresetType = LEDPresetType.User;

            GetCurrentPresetInfo(ref NewPreset);

            // User is passed as the profile type, so the converted Profile is stored as a user
            // profile.
            var saveProfile = this.LEDPresetInfosToProfile(NewPreset, Profile.ProfileType.User);
            this.profileManager.SaveNewCustomProfile(saveProfile);        

            // Count is taken before Insert, so the new preset is appended. The same number is used
            // as the list box index, so it selects the new row when the rows follow
            // listLEDProfiles order.
            int PersonalIndex = listLEDProfiles.Count;
            listLEDProfiles.Insert(PersonalIndex, NewPreset);

            Util.PrintDebug("SavingPersonalXMl(), bUpdateUI = " + bUpdateUI);
            RefreshlistBoxProfile();

            listBoxProfile.SelectedIndex = PersonalIndex;
            listBoxProfile.ScrollIntoView(listBoxProfile.Items[PersonalIndex]);


            lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(NewPreset.DisplayName).ToUpper();
            bUpdateUI = bPrevState;
            bNeedToSavePersonal = false;
         
        }

        public bool SaveLEDPresetXML(LEDPresetInfo APresetInfo, string AFilename)
        {
            // Writes the preset as a new XML file at AFilename. Any exception is logged and gives
            // false, and bNeedToSavePersonal is cleared whether the write works or not.
            bool result = false;

            try
            {
                // UserPresetsPath is created even when AFilename points to another folder.
                if (!System.IO.Directory.Exists(UserPresetsPath))
                {
                    System.IO.Directory.CreateDirectory(UserPresetsPath);
                }

                // Any existing file is deleted first, so the Load below always throws
                // FileNotFoundException and the file is rebuilt from an empty root.
                if (System.IO.File.Exists(AFilename))
                {
                    System.IO.File.Delete(AFilename);
                }

                Util.PrintDebug("Writing " + AFilename);
                
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

                try
                {
                    xmlDoc.Load(AFilename);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // Writes an indented UTF-8 skeleton with only the root element, then reloads
                    // it so the DOM calls below have a DocumentElement to append to.
                    System.Xml.XmlTextWriter xmltw = new System.Xml.XmlTextWriter(AFilename, System.Text.Encoding.UTF8);
                    xmltw.Formatting = System.Xml.Formatting.Indented;
                    xmltw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    xmltw.WriteStartElement(strXMLHeader);
                    xmltw.Close();
                    xmlDoc.Load(AFilename);
                }

                System.Xml.XmlElement xmlTempNodeHeader = xmlDoc.DocumentElement;

                // Info Block
                System.Xml.XmlElement xmlTempNodeInfo = xmlDoc.CreateElement(strXMLInfo);
                xmlTempNodeHeader.AppendChild(xmlTempNodeInfo);

                // The Info block holds the version, the avatar file name (folder removed with
                // Path.GetFileName), the device ID, the display name, the profile ID and the
                // sub-profile ID. LoadLEDPresetXML reads back every field except the version and
                // the device ID.
                xmlTempNodeInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLVersion, "1.0"));
                xmlTempNodeInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLAvatar, System.IO.Path.GetFileName(APresetInfo.AvatarFileName)));
                xmlTempNodeInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLDeviceID, "USB_VID_041E_PID_3127"));
                xmlTempNodeInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLProfileName, APresetInfo.DisplayName));
                xmlTempNodeInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLProfileID, APresetInfo.PresetID));
                xmlTempNodeInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLSubProfileID, APresetInfo.SubPresetID));


                // Setting Block
                System.Xml.XmlElement xmlTempNodeSetting = xmlDoc.CreateElement(strXMLSettings);
                xmlTempNodeHeader.AppendChild(xmlTempNodeSetting);

                xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLOnOff, (APresetInfo.OnOff ? "true" : "false")));
                xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLGlobalPattern, (APresetInfo.GlobalPattern ? "true" : "false")));
                // Some fields are written only for certain Pattern values, and on load a missing
                // element leaves the constructed value. Example: Pattern 3 writes the on/off flag,
                // GlobalPattern, Pattern, SpeedPulsate, the layer and group counts and eight
                // colors, but no Speed, Direction or DirectionFlag.
                xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLPattern, APresetInfo.Pattern.ToString()));

                if (APresetInfo.Pattern == 4)
                {
                    xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLDirection, APresetInfo.Direction.ToString()));
                }

                if (APresetInfo.Pattern == 4)
                {
                    xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLDirectionFlag, APresetInfo.DirectionFlag.ToString()));
                }

                if (APresetInfo.Pattern != 3)
                {
                    xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLSpeed, APresetInfo.Speed.ToString()));
                }

                xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLSpeedPulsate, APresetInfo.SpeedPulsate.ToString()));

                if (APresetInfo.Pattern == 3 ||
                   APresetInfo.Pattern == 4 ||
                   APresetInfo.Pattern == 5 ||
                   APresetInfo.Pattern == 1)
                {
                    xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLColorLayers, APresetInfo.ColorLayers.ToString()));
                    xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLColorGroups, APresetInfo.ColorGroups.ToString()));

                    // Always eight groups on layer 0. These are the only main colors
                    // LoadLEDPresetXML keeps, since it ignores other layers.
                    for (int nGroup = 0; nGroup < 8; nGroup++)
                    {
                        System.Xml.XmlElement xmlTempChildNodeColor = xmlDoc.CreateElement(strXMLColor);

                        xmlTempChildNodeColor.SetAttribute(strXMLLayer, "0");
                        xmlTempChildNodeColor.SetAttribute(strXMLGroup, nGroup.ToString());
                        xmlTempChildNodeColor.SetAttribute(strXMLColorA, APresetInfo.LEDColors[0, nGroup].A.ToString()); //Alpha: 00 - FF
                        xmlTempChildNodeColor.SetAttribute(strXMLColorR, APresetInfo.LEDColors[0, nGroup].R.ToString()); //Red:   00 - FF
                        xmlTempChildNodeColor.SetAttribute(strXMLColorG, APresetInfo.LEDColors[0, nGroup].G.ToString()); // Green: 00 - FF
                        xmlTempChildNodeColor.SetAttribute(strXMLColorB, APresetInfo.LEDColors[0, nGroup].B.ToString()); // Blue:  00 - FF

                        xmlTempNodeSetting.AppendChild(xmlTempChildNodeColor);
                    }
                }

                // Key Number Block
                xmlTempNodeSetting.AppendChild(CreateChildTextNode(xmlDoc, strXMLIndivKeyCount, APresetInfo.nNumIndividualKeys.ToString()));

                // Certain keys setting Block
                for (int i = 0; i < APresetInfo.nNumIndividualKeys; i++)
                {
                    // Each key element goes inside the Settings block. The loader finds them by
                    // tag anywhere in the document, in document order.
                    System.Xml.XmlElement xmlTempNodeKeyInfo = xmlDoc.CreateElement(strXMLIndivKey);

                    CTHIDRpALibrary.CTMOUSE_LEDIndex tKeyID;
                    // ButtonID 11 and 12 map to the named LOGO_LED_INDEX and WING_LED_INDEX
                    // members, and other IDs are cast directly. On load, the written name goes
                    // through Enum.Parse, so ButtonID comes back as that member's numeric value.
                    if (APresetInfo.individualKeyInfo[i].ButtonID == 11)
                        tKeyID = CTHIDRpALibrary.CTMOUSE_LEDIndex.LOGO_LED_INDEX;
                    else if (APresetInfo.individualKeyInfo[i].ButtonID == 12)
                        tKeyID = CTHIDRpALibrary.CTMOUSE_LEDIndex.WING_LED_INDEX;
                    else
                        tKeyID = (CTHIDRpALibrary.CTMOUSE_LEDIndex)APresetInfo.individualKeyInfo[i].ButtonID;

                    xmlTempNodeKeyInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLIndivKeyID, tKeyID.ToString()));
                    xmlTempNodeKeyInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLIndivPattern, APresetInfo.individualKeyInfo[i].Pattern.ToString()));
                    xmlTempNodeKeyInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLIndivSpeed, APresetInfo.individualKeyInfo[i].Speed.ToString()));
                    xmlTempNodeKeyInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLIndivColorLayers, APresetInfo.individualKeyInfo[i].ColorLayers.ToString()));
                    xmlTempNodeKeyInfo.AppendChild(CreateChildTextNode(xmlDoc, strXMLIndivColorGroups, APresetInfo.individualKeyInfo[i].ColorGroups.ToString()));

                    // One color element is written per layer, always in group 0. The loader keeps
                    // only layers below 7, so a key with nine layers loses its last two on reload.
                    for (int layers = 0; layers < APresetInfo.individualKeyInfo[i].ColorLayers; layers++)
                    {
                        System.Xml.XmlElement xmlTempChildNodeIndivColor = xmlDoc.CreateElement(strXMLIndivColor);

                        xmlTempChildNodeIndivColor.SetAttribute(strXMLLayer, layers.ToString());
                        xmlTempChildNodeIndivColor.SetAttribute(strXMLGroup, "0");
                        xmlTempChildNodeIndivColor.SetAttribute(strXMLColorA, APresetInfo.individualKeyInfo[i].LEDColors[layers, 0].A.ToString());
                        xmlTempChildNodeIndivColor.SetAttribute(strXMLColorR, APresetInfo.individualKeyInfo[i].LEDColors[layers, 0].R.ToString());
                        xmlTempChildNodeIndivColor.SetAttribute(strXMLColorG, APresetInfo.individualKeyInfo[i].LEDColors[layers, 0].G.ToString());
                        xmlTempChildNodeIndivColor.SetAttribute(strXMLColorB, APresetInfo.individualKeyInfo[i].LEDColors[layers, 0].B.ToString());

                        xmlTempNodeKeyInfo.AppendChild(xmlTempChildNodeIndivColor);
                    }// colorlayers

                    xmlTempNodeSetting.AppendChild(xmlTempNodeKeyInfo);
                }//individual keys 

                // Replaces the skeleton file with the complete document.
                xmlDoc.Save(AFilename);

                result = true;

            }
            catch (Exception ex)
            {
                Util.PrintDebug("Error in saving profile name: " + AFilename + ex.ToString());
            }

            bNeedToSavePersonal = false;
            return result;
        }

        private static System.Xml.XmlElement CreateChildTextNode(System.Xml.XmlDocument AxmlDoc, string ATitle, string AValue)
        {
            // The text goes in through a text node, so XmlDocument escapes characters such as &
            // and < when the file is saved.
            System.Xml.XmlElement xmlChildNode = AxmlDoc.CreateElement(ATitle);
            System.Xml.XmlText xmlText = AxmlDoc.CreateTextNode("");
            xmlText.Value = AValue;
            xmlChildNode.AppendChild(xmlText);
            return xmlChildNode;
        }
        #endregion

        public bool SaveLightingProfile1(string ANewName, uint nLightingMainID, uint nLightingSubID)
        {
            // Calls DeleteProfile with the name, writes a GUID-named XML file through
            // SaveLEDPresetXML, and returns that call's result. Only when the write succeeds and
            // hidCtrl exists is the preset listed, selected and sent to the device.
            DeleteProfile(ANewName);
            string sGuidFileFullName = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");

            #region Initialize a new preset internally(to transfer all the adjusted data)
            //                       uint id, uint nSubPresetID
            LEDPresetInfo NewPreset = new LEDPresetInfo(1, 8);
            NewPreset.FileName = sGuidFileFullName;

            NewPreset.DisplayName = ANewName;
            NewPreset.AvatarFileName = CurrentImageJPGName;
            NewPreset.PresetID = nLightingMainID.ToString();
            uint nSubPresetID = nLightingSubID;

            NewPreset.SubPresetID = nSubPresetID.ToString();
            NewPreset.PresetType = LEDPresetType.User;

            GetCurrentPresetInfo(ref NewPreset);
            #endregion

            bool bSaveRes = SaveLEDPresetXML(NewPreset, sGuidFileFullName);

            if (bSaveRes && hidCtrl != null)
            {
                // Inserting at index 0 puts the new preset first, which is why index 0 is selected
                // below.
                listLEDProfiles.Insert(0, NewPreset);
                bool bPrevState = bUpdateUI;
                bUpdateUI = true;
                RefreshlistBoxProfile();


 
                listBoxProfile.SelectedIndex = 0;
                // Moving the Items view's current item to the first row makes
                // ScrollIntoView(CurrentItem) target the new entry.
                listBoxProfile.Items.MoveCurrentToFirst();

                listBoxProfile.ScrollIntoView(listBoxProfile.Items.CurrentItem);

                Util.PrintDebug("SaveLightingProfile, after Set profile shortname: " + ANewName);
                // Sends the caller's main and sub IDs to the device.
                hidCtrl.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID);

                lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(NewPreset.DisplayName).ToUpper();
                bUpdateUI = bPrevState;
            }
            return bSaveRes;
        }

        /// <summary>
        /// Prepares the preset like SaveLightingProfile1 but stores it through
        /// profileManager.SaveNewProfile, under a file name from GenerateProperProfileFileName. The
        /// GUID path is only recorded in NewPreset.FileName. The result is true only when hidCtrl
        /// is present. Without hidCtrl the profile is still handed to profileManager, but it is not
        /// listed and false is returned.
        /// </summary>
        public bool SaveLightingProfile(string ANewName, uint nLightingMainID, uint nLightingSubID)
        {
            bool bSaveRes = false;
            DeleteProfile(ANewName);
            
            string sGuidFileFullName = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");

            #region Initialize a new preset internally(to transfer all the adjusted data)
            //                       uint id, uint nSubPresetID
            LEDPresetInfo NewPreset = new LEDPresetInfo(1, 8);
            NewPreset.FileName = sGuidFileFullName;

            NewPreset.DisplayName = ANewName;
            NewPreset.AvatarFileName = CurrentImageJPGName;
            NewPreset.PresetID = nLightingMainID.ToString();
            uint nSubPresetID = nLightingSubID;

            NewPreset.SubPresetID = nSubPresetID.ToString();
            NewPreset.PresetType = LEDPresetType.User;

            GetCurrentPresetInfo(ref NewPreset);
            #endregion

            string fileName = Talrerio.Platform.Profiles.FirmwareProfile.FWProfileUtil.GenerateProperProfileFileName(ANewName);
            var saveProfile = this.LEDPresetInfosToProfile(NewPreset, Profile.ProfileType.User);
            this.profileManager.SaveNewProfile(saveProfile, fileName);
            
            if (hidCtrl != null)
            {
                // Inserted at index 0 so the selection, MoveCurrentToFirst and ScrollIntoView
                // calls below all point at the new preset.
                listLEDProfiles.Insert(0, NewPreset);
                bool bPrevState = bUpdateUI;
                bUpdateUI = true;
                RefreshlistBoxProfile();

                listBoxProfile.SelectedIndex = 0;
                listBoxProfile.Items.MoveCurrentToFirst();

                listBoxProfile.ScrollIntoView(listBoxProfile.Items.CurrentItem);

                Util.PrintDebug("SaveLightingProfile, after Set profile shortname: " + ANewName);
                hidCtrl.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID);

                lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(NewPreset.DisplayName).ToUpper();
                bSaveRes = true;
                bUpdateUI = bPrevState;
            }
            return bSaveRes;
        }

        private bool IsItemFound(List<uint> CustomSubIDs, uint nValue)
        {
            // A plain linear search over the list, from the end. A null list gives false.
            bool result = false;
            if (CustomSubIDs != null)
            {
                for (int i = CustomSubIDs.Count - 1; i >= 0; i--)
                {
                    if (nValue == CustomSubIDs[i])
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        private uint GetSuitableUserSavedSubID()
        {
            // Returns nMaxSubID at once when listLEDProfiles is empty. Otherwise it gathers the
            // distinct sub-IDs of user-created entries and counts down from nMaxSubID to 0,
            // returning the first value not taken. Example: nMaxSubID 5 with sub-IDs 5, 4 and 2 in
            // use returns 3.
            uint nResult = nMaxSubID;

            if (this.listLEDProfiles.Count == 0)
            {
                nResult = nMaxSubID;
                return nResult;
            }

            // The countdown uses an int so the loop can reach -1 and end. A uint index would wrap
            // past zero.
            int index = (int)nMaxSubID;
            Boolean bFound = false;

            List<uint> CustomSubIDs = new List<uint>();
            for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
            {
                if (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID)
                {
                    string ProfileSubID = listLEDProfiles[i].SubPresetID;
                    if (!string.IsNullOrEmpty(ProfileSubID) && !string.IsNullOrWhiteSpace(ProfileSubID))
                    {
                        // Non-numeric sub-ID text throws FormatException, and nothing in this
                        // method catches it.
                        uint CustomID = Convert.ToUInt32(ProfileSubID);
                        if (!IsItemFound(CustomSubIDs, CustomID))
                        {
                            CustomSubIDs.Add(CustomID);
                        }
                    }
                }
            }

            while (index >= 0)
            {
                if (!IsItemFound(CustomSubIDs, (uint)index))
                {
                    bFound = true;
                    nResult = (uint)index;
                    break;
                }
                else
                    index--;
            }

            CustomSubIDs.Clear();
            CustomSubIDs = null;

            // 256 is returned when every value from nMaxSubID down to 0 is in use.
            if (!bFound)
            {
                nResult = 256;// Not found, for statistic information only.
            }

            return nResult;
        }
    }
}
