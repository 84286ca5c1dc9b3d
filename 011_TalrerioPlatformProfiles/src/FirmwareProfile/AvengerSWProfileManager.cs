/*
 * Manages software profiles stored as JSON files for a device and ties the current one to the
 * device's firmware scratch slot. The constructor gets the HID control and the firmware profile
 * manager, loads profiles from the application and user directories, and picks the current profile
 * from the slot name the firmware reports. It then registers HID callbacks that re-run that
 * lookup. Saving copies the active firmware slot into the scratch slot, writes a new JSON file,
 * gives it a free custom sub ID, and writes that ID and the short name back to the scratch slot.
 * Switching away from a profile may first save changes made in the scratch slot as a profile.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using Talrerio.Platform.HIDMgr;
using log4net;
using Talrerio.Platform.Lighting;


namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    public class AvengerSWProfileManager : ProfileManager
    {
        private const bool _bDetermineProfileByID = false;
        /// <summary>
        /// Highest custom sub ID, 63; GetSuitableUserSavedSubID searches downward from it.
        /// </summary>
        private const uint nMaxSubID = 0x3F;
        public bool bListenToProfileInfoChange = true;
        /// <summary>
        /// Id last reported through ActiveSWProfileChangedHandler, or set silently by a switch.
        /// Comparing against it keeps UpdateCurrentProfile and SaveNewAvengerSWProfile from
        /// repeating a notification for an unchanged Id.
        /// </summary>
        private string strProfileID = "";


        /// <summary>
        /// Stays 0xFFFFFFFF unless the constructor's device branch reads it from the firmware
        /// profile manager.
        /// </summary>
        private uint nScratchSlotProfileIndex = 0xFFFFFFFF;
        /// <summary>
        /// Next sub ID to hand out without searching. EnumProfileList lowers it to one below the
        /// smallest saved sub ID, and SaveNewProfile counts it down; a value below zero sends
        /// SaveNewProfile to the full search.
        /// </summary>
        private int nSmallestSubID = (int)nMaxSubID; //range from 0-63(0x3F), save-in-play will use 126/0x3F
        private HIDControl hidCtrl = null;
        AvengerFWProfileManager FWProfileManager = null;
        AvengerSWProfile fakeProfile;

        public AvengerSWProfileManager(Device device, IProductFolderLocator locator)
            : base(device, locator)
        {
            this.device = device;
            // Only this device name gets a HID control, a firmware manager and a placeholder. For
            // other devices they stay null, EnumProfileList adds nothing and no callbacks are
            // registered.
            if(device.DeviceName == "Katana")
            {
                hidCtrl = HIDDeviceManager.Instance.GetHIDControl(device.DeviceName); // avenger mainboard hid interface

                FWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device);
                // Read through the firmware manager, so it is that manager's invalid value when
                // the manager has no controller.
                nScratchSlotProfileIndex = FWProfileManager.GetScratchSlotProfileIndex();

                fakeProfile = new AvengerSWProfile();
                // The placeholder's IDs are hex strings, which the decimal Convert.ToUInt32 calls
                // elsewhere cannot parse; the placeholder is never added to ProfileList.
                fakeProfile.ProfileMainID = "0xFFFFFFFF";
                fakeProfile.ProfileSubID = "0xFFFFFFFF";
                fakeProfile.Id = "Talrerio_OtherSlotProfileName";
                fakeProfile.EnglishProfileShortName = "Talrerio_OtherSlotProfileName";
                fakeProfile.LEDProfileIndex = ((uint)etLEDProfileIDs.LEDProfileID_NotAssigned).ToString();
                fakeProfile.ProfileFeatureChangedHandler += new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
            }

            this.ProfileList = null;
            this.ProfileList = new List<Profile>();
            this.EnumProfileList();
            this.InitCurrentProfile();

            // Callbacks are registered only after the list and current profile are set up, so a
            // callback that arrives finds both ready.
            if (hidCtrl != null)
            {
                hidCtrl.SetCBFnActiveProfile(cbActiveProfile);
                hidCtrl.SetCBFnProfileInfo(cbProfileInfo);
                hidCtrl.SetCBFnAudioSlotProfileName(cbProfileName);
            }
        }

        /// <summary>
        /// Indexes strictly between 0 and the scratch index are firmware slots, so the placeholder
        /// becomes current and its Id is reported each time, even if it was already current. Index
        /// 0, the scratch index and anything above re-run the name lookup with notification.
        /// Example: with scratch index 5, indexes 1 to 4 pick the placeholder. If the scratch index
        /// is 0xFFFFFFFF, the int cast makes it -1, so no index passes and each call goes to
        /// UpdateCurrentProfile.
        /// </summary>
        public void cbActiveProfile(uint nActiveProfileIndex)
        {

            if (nActiveProfileIndex > 0 && nActiveProfileIndex < (int)nScratchSlotProfileIndex)
            {
                if (mCurrentProfile != null)
                    mCurrentProfile.Listen(false);
                mCurrentProfile = fakeProfile;
                strProfileID = mCurrentProfile != null ? mCurrentProfile.Id : null;
                if (ActiveSWProfileChangedHandler != null)
                    ActiveSWProfileChangedHandler(mCurrentProfile != null ? mCurrentProfile.Id : null);
                if (mCurrentProfile != null)
                    mCurrentProfile.Listen(true);
            }
            else
            {
                UpdateCurrentProfile(true);
            }
        }

        public event ActiveProfileChangedDelegate ActiveSWProfileChangedHandler;
        public event ProfileListChangedDelegate SWProfileListChangedHandler;

        public void cbProfileInfo(uint nActiveProfileIndex, uint nMainID, uint nSubID)
        {
        }

        /// <summary>
        /// Uses the same range split as cbActiveProfile, but a firmware slot index leaves the
        /// current profile untouched.
        /// </summary>
        public void cbProfileName(uint nActiveProfileIndex)
        {
            if (nActiveProfileIndex > 0 && nActiveProfileIndex < (int)nScratchSlotProfileIndex)
            {

            }
            else
            {
                UpdateCurrentProfile(true);
            }
        }

        /// <summary>
        /// Loads application profiles before user profiles and appends to ProfileList without
        /// clearing it. Files that fail to load are skipped by the empty catch, and only the one
        /// checked device name loads anything.
        /// </summary>
        public override void EnumProfileList()
        {
            List<string> profileDirs = new List<string>(2);
            profileDirs.Add(GetAppProfilePath());
            profileDirs.Add(GetUserProfilePath());

            foreach (string dir in profileDirs)
            {
                if (Directory.Exists(dir))
                {
                    string[] files = Directory.EnumerateFiles(dir, "*.json", SearchOption.TopDirectoryOnly).ToArray();
                    foreach (string file in files)
                    {
                        if (device.DeviceName == "Katana")
                        {
                            try
                            {
                                AvengerSWProfile tmpDroppedNewProfile = AvengerSWProfile.CreateFromJson(device, file);
                                if (tmpDroppedNewProfile != null)
                                {
                                   

                                    // Only manually saved profiles lower the next sub ID, and only
                                    // they may replace a factory profile with the same Id that was
                                    // loaded from the earlier directory.
                                    if (tmpDroppedNewProfile.Type == Profile.ProfileType.UserManuallySaved)
                                    {
                                        //for custom saved, search the smallest custom ID
                                        if (!string.IsNullOrEmpty(tmpDroppedNewProfile.ProfileSubID))
                                        {
                                            uint tmpCutomsubCategory = Convert.ToUInt32(tmpDroppedNewProfile.ProfileSubID);
                                            // Leaves nSmallestSubID one below the smallest sub ID
                                            // seen. Example: starting at 63, sub IDs 50 then 40
                                            // give 49 then 39, and a later 45 changes nothing. A
                                            // sub ID of 0 wraps to 0xFFFFFFFF and becomes -1 after
                                            // the int cast, which ends the countdown.
                                            if (nSmallestSubID >= tmpCutomsubCategory)
                                            {
                                                nSmallestSubID = (int)(tmpCutomsubCategory - 1);
                                            }
                                        }

                                        for (int i = 0; i < ProfileList.Count; i++)
                                        {
                                            // Removes only the first factory entry with the same
                                            // Id, then stops.
                                            if ((ProfileList[i].Id == tmpDroppedNewProfile.Id) && (ProfileList[i].Type == Profile.ProfileType.Factory))//remove duplicated profile
                                            {
                                                ProfileList.RemoveAt(i);
                                                break;
                                            }
                                        }
                                    }

                                    tmpDroppedNewProfile.ProfileFeatureChangedHandler += new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
                                    ProfileList.Add(tmpDroppedNewProfile);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Sorts once for each directory that exists.
                    SortProfileList();
                }
            }
        }

        /// <summary>
        /// The startup lookup runs without notification.
        /// </summary>
        protected override void InitCurrentProfile()
        {
            UpdateCurrentProfile(false);
        }

        /// <summary>
        /// Picks the current profile from the firmware. A successful read with index 0, or an index
        /// at or above the scratch index, leads to a case-insensitive match of the slot's short
        /// name against the list. A failed read, a slot index in between, or no name match falls
        /// back to the placeholder.
        /// </summary>
        private void UpdateCurrentProfile(bool bSendCallback)
        {
            // Without profiles or a HID control, the current profile is left unchanged.
            if (!this.ProfileList.Any())
                return;
            if (hidCtrl == null)
            {
                Util.PrintDebug("update current Av SW Profile failed. because hidCtrl == null or nScratchSlotProfileIndex == null");
                return;
            }
            bool bProfileFound = false;
            uint tmpnActiveProfileIndex = 0xFFFFFFFF;
            bool tmpbIsUnsavedModified = false;
            if (hidCtrl.GetActiveProfile(ref tmpnActiveProfileIndex, ref tmpbIsUnsavedModified))
            {
                if (tmpnActiveProfileIndex > 0 && tmpnActiveProfileIndex < nScratchSlotProfileIndex)
                {

                }
                else
                {
                    string strTmpShortName = "";
                    hidCtrl.GetTalrerioAudioSlotProfileName(tmpnActiveProfileIndex, ref strTmpShortName);
                    // Returns early when the current profile already carries the slot's name, so
                    // no notification is sent and listening is not toggled.
                    if ((mCurrentProfile != null) && string.Equals((mCurrentProfile as AvengerSWProfile).EnglishProfileShortName, strTmpShortName, StringComparison.OrdinalIgnoreCase)) //The called profile is already active profile
                    {
                        Util.PrintDebug("UpdateCurrentProfile, Profile already matched. Return.");
                        return;
                    }
                    for (int i = 0; i < ProfileList.Count; i++)
                    {
                        // Short names are what SaveNewAvengerSWProfile writes into the scratch
                        // slot, so a saved profile is found again by that name.
                        if (string.Equals((ProfileList[i] as AvengerSWProfile).EnglishProfileShortName, strTmpShortName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (mCurrentProfile != null)//release the link to previous active profile's event
                                mCurrentProfile.Listen(false);
                            mCurrentProfile = ProfileList[i];
                            bProfileFound = true;
                            break;
                        }
                    }
                }
            }
            if (bProfileFound == false)
            {
                if (mCurrentProfile != null)//release the link to previous active profile's event
                    mCurrentProfile.Listen(false);
                mCurrentProfile = fakeProfile;
            }

            // Listeners hear only of an Id change, and only when bSendCallback is true.
            // strProfileID is updated either way, so a change found silently at startup is not
            // reported later.
            if (strProfileID != (mCurrentProfile != null ? mCurrentProfile.Id : null))
            {
                strProfileID = mCurrentProfile != null ? mCurrentProfile.Id : null;
                if (bSendCallback == true)
                {
                    if (ActiveSWProfileChangedHandler != null)
                        ActiveSWProfileChangedHandler(mCurrentProfile != null ? mCurrentProfile.Id : null);
                }
            }

            if (mCurrentProfile != null)
                mCurrentProfile.Listen(true);
        }

       

        /// <summary>
        /// Matches only when both stored IDs are non-empty and parse as decimal to the given
        /// numbers.
        /// </summary>
        private bool IsProfileMatched(AvengerSWProfile profile, uint nMainID, uint nSubID)
        {
            bool bMatched = false;
            if ((profile != null)
                && (!string.IsNullOrEmpty(profile.ProfileMainID)) && ((!string.IsNullOrEmpty(profile.ProfileSubID))))
            {
                if ((Convert.ToUInt32(profile.ProfileMainID) == nMainID) && (Convert.ToUInt32(profile.ProfileSubID) == nSubID))//same profile
                    bMatched = true;
            }
            return bMatched;
        }
        /// <summary>
        /// Only custom main IDs, or main ID 126 with sub ID 63, may be deleted; any other ID
        /// returns with bProfileExists false.
        /// </summary>
        public void DeleteProfileByNumericID(uint nProfileMainID, uint nProfileSubID, bool bSendCallback, ref bool bProfileExists)
        {
            bProfileExists = false;
            bool bDeleteable = false;
            if (nProfileMainID == (uint)etProfileTypeID.ProfileTypeID_Custom) //custom saved
                bDeleteable = true;
            else if ((nProfileMainID == 126) && (nProfileSubID == nMaxSubID)) //save in play profile
                bDeleteable = true;
            if (!bDeleteable)
                return;
            AvengerSWProfile profileToBeDeleted = null;
            for (int i = 0; i < ProfileList.Count; i++)
            {
                if (ProfileList[i] as AvengerSWProfile != null)
                {
                    AvengerSWProfile tmpProfile = ProfileList[i] as AvengerSWProfile;
                    // Compares stored strings with the numbers' decimal text, so a stored "07"
                    // would not match 7.
                    if (tmpProfile.ProfileMainID.Equals(nProfileMainID.ToString()) && tmpProfile.ProfileSubID.Equals(nProfileSubID.ToString()))
                    {
                        profileToBeDeleted = tmpProfile;
                        break;
                    }
                }
            }
            // The first match is removed from the list and its file deleted if present. Listeners
            // are told only when bSendCallback is true, and the current profile is not touched.
            if (profileToBeDeleted != null)
            {
                bProfileExists = true;
                Util.PrintDebug("DeleteProfileByNumericID(), Remove from list");
                ProfileList.Remove(profileToBeDeleted);

                if (File.Exists(profileToBeDeleted.FilePath))
                {
                    Util.PrintDebug("DeleteProfileByNumericID(), Delete Physical file");
                    File.Delete(profileToBeDeleted.FilePath);
                }
                if (bSendCallback == true)
                {
                    if (SWProfileListChangedHandler != null)
                        SWProfileListChangedHandler();
                }
            }
        }
        /// <summary>
        /// After the base deletion, the application profile directory is searched for a profile
        /// with the same Id. The first one found is added back and listeners are told, so removing
        /// a saved copy restores the application one; no event is raised when nothing is re-added.
        /// </summary>
        public override void DeleteProfile(string Id)
        {
            base.DeleteProfile(Id);
            string userProfileDir = GetAppProfilePath();
            if (Directory.Exists(userProfileDir))
            {
                string[] files = Directory.EnumerateFiles(userProfileDir, "*.json", SearchOption.TopDirectoryOnly).ToArray();
                foreach (string file in files)
                {
                    if (device.DeviceName == "Katana")
                    {
                        try
                        {
                            AvengerSWProfile tmpReloadedProfile = AvengerSWProfile.CreateFromJson(device, file);

                            if ((tmpReloadedProfile != null) && (tmpReloadedProfile.Id == Id))
                            {
                                
                                tmpReloadedProfile.ProfileFeatureChangedHandler += new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
                                ProfileList.Add(tmpReloadedProfile);
                                SortProfileList();
                                if (SWProfileListChangedHandler != null)
                                    SWProfileListChangedHandler();
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }


        /// <summary>
        /// For each profile in the application directory, a non-factory list entry with the same Id
        /// whose file exists is removed, its file is deleted, and the application copy takes its
        /// place. The list is sorted and listeners are told once, and only if something was
        /// replaced.
        /// </summary>
        public void ResetAllFactoryProfiles()
        {
            bool bNeedToSendNotify = false;
            string userProfileDir = GetAppProfilePath();
            if (Directory.Exists(userProfileDir))
            {
                string[] files = Directory.EnumerateFiles(userProfileDir, "*.json", SearchOption.TopDirectoryOnly).ToArray();
                foreach (string file in files)
                {
                    if (device.DeviceName == "Katana")
                    {
                        try
                        {
                            AvengerSWProfile profileFactory = AvengerSWProfile.CreateFromJson(device, file);
                            if (profileFactory != null)
                            {
                                AvengerSWProfile profile = ProfileList.FirstOrDefault(p => p.Id.Equals(profileFactory.Id) && p.Type != Profile.ProfileType.Factory) as AvengerSWProfile;
                                if (profile != null)
                                {
                                    if (File.Exists(profile.FilePath))
                                    {
                                        ProfileList.Remove(profile);
                                        File.Delete(profile.FilePath);
                                        ProfileList.Add(profileFactory);
                                        bNeedToSendNotify = true;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (bNeedToSendNotify == true)
            {
                SortProfileList();
                if (SWProfileListChangedHandler != null)
                    SWProfileListChangedHandler();
            }
        }

        /// <summary>
        /// The main ID is the low seven bits of the category byte, so 0x85 gives 5; the sub ID is
        /// taken whole.
        /// </summary>
        private void GetProfileIDInfo(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileInfo hidParam, ref uint nMainID, ref uint nSubID)
        {
            nMainID = hidParam.bDefaultCustom1Category7 & 0x7F;
            nSubID = hidParam.bCustomization1Subcategory7;
        }

        /// <summary>
        /// Saves a User-type profile under a fixed name, with a sub ID from the full search rather
        /// than the nSmallestSubID countdown, then writes its IDs into the scratch slot.
        /// </summary>
        private AvengerSWProfile SaveNewCustomProfile()
        {
            uint tmpProfileMainID = (uint)etProfileTypeID.ProfileTypeID_Custom;
            uint tmpProfileSubID = GetSuitableUserSavedSubID();

            AvengerSWProfile tmpSavedProfile = SaveNewAvengerSWProfile("Personal.json", "Personal", "Personal", "", "", "", "", Profile.ProfileType.User, tmpProfileMainID, tmpProfileSubID, (uint)etLEDProfileIDs.LEDProfileID_NotAssigned);
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileInfo hidparam;
            hidparam = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileInfo();
            hidparam.bIndex = (byte)nScratchSlotProfileIndex;
            hidparam.bCategory = (byte)Convert.ToUInt32(tmpSavedProfile.ProfileMainID);
            hidparam.bSubCategory = (byte)Convert.ToUInt32(tmpSavedProfile.ProfileSubID);
            hidCtrl.SetProfileInfo(ref hidparam);

            return tmpSavedProfile;
        }

        /// <summary>
        /// Replaces any profile with the same Id through the three-argument DeleteProfile, then
        /// builds the file path in the user profile directory from a cleaned file name.
        /// </summary>
        private AvengerSWProfile SaveNewAvengerSWProfile(string filename, string id, string name, string descriptionShort, string descriptionLong, string imageSmall, string imageLarge, Profile.ProfileType profileType, uint profileMainID, uint profileSubID, uint nLEDProfileIndex)
        {
            bool bProfileExist = false;
            DeleteProfile(id, false, ref bProfileExist);

            filename = FWProfileUtil.GenerateProperProfileFileName(filename) + ".json"; //ProfileConstructor always carry file name with extension of '.json', whatever it is, named or unnamed

            string tmpConstructedFilePath = null;
            string tmpUserProfileDir = GetUserProfilePath();
            tmpConstructedFilePath = tmpUserProfileDir + Path.DirectorySeparatorChar + filename;

            AvengerSWProfile newProfile = new AvengerSWProfile(device, tmpConstructedFilePath);
            newProfile.Version = "1.0.0.0";
            newProfile.Type = profileType;
            newProfile.Id = id;
            newProfile.Name = name;
            newProfile.DescriptionShort = descriptionShort;
            newProfile.DescriptionLong = descriptionLong;
            newProfile.ImageSmall = imageSmall;
            newProfile.ImageLarge = imageLarge;
            newProfile.Product = this.device?.DeviceName;
            DateTime utcNow = DateTime.UtcNow;
            // Order is the number of milliseconds from DateTime.MinValue to the current UTC time,
            // so a later save gets a larger value.
            newProfile.Order = (long)(utcNow - DateTime.MinValue).TotalMilliseconds;
            newProfile.ProfileMainID = profileMainID.ToString();
            newProfile.ProfileSubID = profileSubID.ToString();
            newProfile.LEDProfileIndex = nLEDProfileIndex.ToString();
            string tmpshortName = name;
            // The short name is capped at 32 characters, so a 40-character name keeps its first
            // 32. UpdateCurrentProfile matches the scratch slot's name against this value.
            if (tmpshortName.Length > 32)
                tmpshortName = tmpshortName.Substring(0, 32);
            newProfile.EnglishProfileShortName = tmpshortName;
            newProfile.initSpeakerFeature(device);
            newProfile.selectCurrentProfileSettings(false);

            // An empty file is created if none exists after Retrieve, before ConfigIO writes the
            // profile into it.
            newProfile.Retrieve();
            if (File.Exists(newProfile.FilePath) == false)
            {
                File.Create(newProfile.FilePath).Close();
            }
            ConfigIO configIO = new ConfigIO(newProfile.FilePath);
            configIO.Save(newProfile);


            ProfileList.Add(newProfile);
            SortProfileList();
            // The short name goes to the scratch slot so the name lookup in UpdateCurrentProfile
            // finds this profile when the firmware reports that slot.
            if (hidCtrl != null)
                hidCtrl.SetTalrerioAudioSlotProfileName(nScratchSlotProfileIndex, newProfile.EnglishProfileShortName);
            if (mCurrentProfile != null)
                mCurrentProfile.Listen(false);
            // The new profile becomes current here. The list-changed event is raised before the
            // active-changed one, and the active-changed event is raised only if the Id differs
            // from strProfileID.
            mCurrentProfile = newProfile;
            UserManager.Instance.UserSettingsIO.SetSelectedProfile(device.DeviceName, mCurrentProfile != null ? mCurrentProfile.Id : null);
            if (mCurrentProfile != null)
                mCurrentProfile.Listen(true);

            if (SWProfileListChangedHandler != null)
                SWProfileListChangedHandler();




            if (strProfileID != (mCurrentProfile != null ? mCurrentProfile.Id : null))
            {
                strProfileID = mCurrentProfile != null ? mCurrentProfile.Id : null;
                if (ActiveSWProfileChangedHandler != null)
                    ActiveSWProfileChangedHandler(mCurrentProfile != null ? mCurrentProfile.Id : null);
            }
            return newProfile;

        }

        public override Profile SaveNewProfile(string filename, string id, string name, string descriptionShort, string descriptionLong, string imageSmall, string imageLarge, uint nLEDProfileIndex = (uint)etLEDProfileIDs.LEDProfileID_NotAssigned)
        {
            return SaveNewProfile(filename, id, name, descriptionShort, descriptionLong, imageSmall, imageLarge, nLEDProfileIndex, Profile.ProfileType.UserManuallySaved);
        }
        /// <summary>
        /// Uses hidCtrl and FWProfileManager without null checks, so it needs the constructor's
        /// device branch to have run. When another slot is active, its contents are copied into the
        /// scratch slot and the scratch slot is selected, so the new profile is tied to the scratch
        /// slot either way.
        /// </summary>
        private Profile SaveNewProfile(string filename, string id, string name, string descriptionShort, string descriptionLong, string imageSmall, string imageLarge, uint nLEDProfileIndex, Profile.ProfileType profileType)
        {
            uint tmpSourceSlot = 0;
            uint nActiveIndex = FWProfileManager.GetCurrentActiveProfileIndex();
            if (nActiveIndex != nScratchSlotProfileIndex)
            {
                tmpSourceSlot = nActiveIndex;
                hidCtrl.CopyProfile(tmpSourceSlot, nScratchSlotProfileIndex);
                FWProfileManager.SelectFWSavedProfileByProfileIndex(nScratchSlotProfileIndex);
            }
            else
            {
                tmpSourceSlot = nScratchSlotProfileIndex;
            }

            //check the suitable custom ID
            uint tmpProfileMainID = (uint)etProfileTypeID.ProfileTypeID_Custom;
            uint tmpProfileSubID = 0;
            // Takes the countdown value while it is 0 or more, for example 39 now and 38 next
            // time; once it drops below zero, the full search decides.
            if (nSmallestSubID < 0)
            {
                tmpProfileSubID = GetSuitableUserSavedSubID();
            }
            else
            {
                tmpProfileSubID = (uint)nSmallestSubID;
                nSmallestSubID--;
            }

            AvengerSWProfile tmpSavedProfile = SaveNewAvengerSWProfile(filename, id, name, descriptionShort, descriptionLong, imageSmall, imageLarge, profileType, tmpProfileMainID, tmpProfileSubID, nLEDProfileIndex);
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileInfo hidparam;
            hidparam = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileInfo();
            hidparam.bIndex = (byte)nScratchSlotProfileIndex;
            hidparam.bCategory = (byte)Convert.ToUInt32(tmpSavedProfile.ProfileMainID);
            hidparam.bSubCategory = (byte)Convert.ToUInt32(tmpSavedProfile.ProfileSubID);
            hidCtrl.SetProfileInfo(ref hidparam);

            return tmpSavedProfile;
        }

        /// <summary>
        /// Searches from the end; a null list counts as not found.
        /// </summary>
        private bool IsItemFound(List<uint> CustomSubIDs, uint nValue)
        {
            bool bFound = false;
            if (CustomSubIDs != null)
            {
                for (int j = CustomSubIDs.Count - 1; j >= 0; j--)
                {
                    if (nValue == CustomSubIDs[j])
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Returns the highest free custom sub ID from 63 down to 0, or 0x100 when all are taken.
        /// Example: with custom sub IDs 63, 62 and 60 in use, the result is 61; an empty list gives
        /// 63 without scanning.
        /// </summary>
        private uint GetSuitableUserSavedSubID()
        {
            uint nSuitableID = nMaxSubID;
            if (ProfileList.Count == 0)
                nSuitableID = nMaxSubID;
            else
            {
                int i = (int)nMaxSubID;
                bool bFoundID = false;
                // Collects each distinct sub ID of profiles whose main ID is the custom type.
                List<uint> CustomSubIDs = new List<uint>();
                for (int nIndex = ProfileList.Count - 1; nIndex >= 0; nIndex--)
                {
                    var profile = ProfileList[nIndex] as AvengerSWProfile;
                    // This converts every non-empty main ID, so a profile whose main ID is in
                    // hex would throw here.
                    if (!string.IsNullOrEmpty(profile.ProfileMainID) && Convert.ToUInt32(profile.ProfileMainID) == (uint)etProfileTypeID.ProfileTypeID_Custom)
                    {
                        string sSubId = profile.ProfileSubID;
                        if (!string.IsNullOrEmpty(sSubId) && !string.IsNullOrWhiteSpace(sSubId))
                        {
                            uint nSubIndex = Convert.ToUInt32(sSubId);
                            if (!IsItemFound(CustomSubIDs, nSubIndex))
                            {
                                CustomSubIDs.Add(nSubIndex);
                            }
                        }
                    }
                }

                while (i >= 0)
                {
                    if (IsItemFound(CustomSubIDs, (uint)i))
                        i--;
                    else
                    {
                        bFoundID = true;
                        //found
                        nSuitableID = (uint)i;
                        break;
                    }
                }
                CustomSubIDs.Clear();
                CustomSubIDs = null;
                if (!bFoundID)
                    nSuitableID = 0x100;
            }
            return nSuitableID;
        }

        /// <summary>
        /// Feature-change notifications wired up from the profiles reach this override, which does
        /// nothing with them.
        /// </summary>
        protected override void ProfileFeatureChangedHandler()
        {
        }

        /// <summary>
        /// Does nothing when no profile has the Id; otherwise the first match installs itself to
        /// the slot.
        /// </summary>
        public void InstallToFirmware(string strProfileID, uint nDestinationSlot, bool bSetActive)
        {
            Profile tmpProfile = ProfileList.FirstOrDefault(p => p.Id == strProfileID);
            if (tmpProfile != null)
                (tmpProfile as AvengerSWProfile).InstallToFirmware(nDestinationSlot, bSetActive);
        }

        /// <summary>
        /// Returns the Name of the first profile whose decimal main and sub IDs match, or an empty
        /// string.
        /// </summary>
        public string GetAppSavedProfileNameByCategoryID(etProfileTypeID AProfileTypeID, uint AMainIndex, uint ASubIndex)
        {
            string strResult = "";
            for (int i = 0; i < ProfileList.Count; i++)
            {
                string tmpstrMainID = (ProfileList[i] as AvengerSWProfile).ProfileMainID;
                string tmpstrSubID = (ProfileList[i] as AvengerSWProfile).ProfileSubID;

                if (!string.IsNullOrEmpty(tmpstrMainID) && !string.IsNullOrEmpty(tmpstrSubID))
                {
                    uint tmpMainID = Convert.ToUInt32(tmpstrMainID);
                    uint tmpSubID = Convert.ToUInt32(tmpstrSubID);
                    if ((tmpMainID == AMainIndex) && (tmpSubID == ASubIndex))
                    {
                        strResult = (ProfileList[i] as AvengerSWProfile).Name;
                        break;
                    }
                }
            }
            Util.PrintDebug("xxxxx GetAppSavedProfileNameByCategoryID, strName = " + strResult);
            return strResult;
        }

        /// <summary>
        /// Leaving a real profile first lets SaveProfileIfDirty store scratch-slot changes. That
        /// path runs SaveNewAvengerSWProfile, which makes the saved profile current and raises list
        /// and active events before this method assigns the requested profile. The placeholder is
        /// recognised by Id, so it must exist; strProfileID is then updated here without notifying
        /// anyone.
        /// </summary>
        protected override void SwitchCurrentProfile(Profile profile, bool bSetValue = true)
        {
            if (mCurrentProfile != null)
            {
                mCurrentProfile.Listen(false);
               

                if (mCurrentProfile.Id != fakeProfile.Id)
                    SaveProfileIfDirty(mCurrentProfile as AvengerSWProfile);
            }
            mCurrentProfile = profile;
            strProfileID = mCurrentProfile != null ? mCurrentProfile.Id : null;
            if (mCurrentProfile != null)
                mCurrentProfile.SetDevice(device);
            // Commit runs only when bSetValue is true; the selection is stored either way.
            if (bSetValue==true)
            {
                if (mCurrentProfile != null)
                    mCurrentProfile.Commit();
            }
            UserManager.Instance.UserSettingsIO.SetSelectedProfile(device.DeviceName, mCurrentProfile != null ? mCurrentProfile.Id : null);
            if (mCurrentProfile != null)
                mCurrentProfile.Listen(true);
        }

        /// <summary>
        /// Treats the scratch slot as changed only when it is the active slot, or the active slot
        /// could not be read, and its stored main and sub IDs both read back as 0. It then saves it
        /// under the given profile's Id and name, which replaces that profile through the delete in
        /// SaveNewAvengerSWProfile.
        /// </summary>
        public void SaveProfileIfDirty(AvengerSWProfile profile)
        {
            uint tmpnOldActiveProfileIndex = 0xFFFFFFFF;
            bool tmpbIsUnsavedModified = false;
            if (hidCtrl.GetActiveProfile(ref tmpnOldActiveProfileIndex, ref tmpbIsUnsavedModified))
            {
                if(tmpnOldActiveProfileIndex != nScratchSlotProfileIndex)
                {
                    //avoid restore ProfileID by system sound profiles
                    return;
                }
            }

            uint nOldMainID = 0xFFFFFFFF;
            uint nOldSubID = 0xFFFFFFFF;
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileInfo tmpOldProfileInfo;
            tmpOldProfileInfo = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileInfo();
            tmpOldProfileInfo.bIndex = (byte)nScratchSlotProfileIndex;
            if (hidCtrl.GetProfileInfo(ref tmpOldProfileInfo))
            {
                GetProfileIDInfo(tmpOldProfileInfo, ref nOldMainID, ref nOldSubID);
                if ((nOldMainID == 0) && (nOldSubID == 0))//will check if it's modified. gethardwareinfo is only valid when no profile is activated.
                {
                    Util.PrintDebug("Profile Dirty, save the new one");
                    uint tmpLEDProfileIndex = (uint)etLEDProfileIDs.LEDProfileID_NotAssigned;
                    // Falls back to the unassigned LED index when the profile has none.
                    if (!string.IsNullOrEmpty(profile.LEDProfileIndex))
                        tmpLEDProfileIndex = Convert.ToUInt32(profile.LEDProfileIndex);
                    SaveNewProfile(profile.Name + ".json", profile.Id, profile.Name, profile.DescriptionShort,
                        profile.DescriptionLong, "", "", tmpLEDProfileIndex);
                }
            }
        }

       

    }
}
