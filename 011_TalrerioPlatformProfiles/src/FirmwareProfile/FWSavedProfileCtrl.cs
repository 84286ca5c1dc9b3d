/*
 * Keeps an in-memory list of the profile slots saved in device firmware, read through HIDControl,
 * and reports changes to subscribers through the FWSavedProfileStatusChanged event. The
 * constructor registers callbacks on HIDControl, and each callback refreshes either the selection,
 * one slot, or the whole list through InitializeProfileList. Two index spaces run through the
 * class: the position of an entry in FWSavedProfileList, called the enum index, and the firmware
 * slot number held in each entry's ProfileIndex. The ByEnumIndex and ByProfileIndex methods
 * convert between them. On MalHWIDAvenger hardware, slot 0 is left out of the list and the last
 * listed slot is treated as a scratch slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    class FWSavedProfileCtrl
    {
        /// <summary>
        /// Entries are kept in the order they were read from firmware, and a position in this list
        /// is the enum index. Each entry's ProfileIndex holds the firmware slot, so on hardware
        /// that skips slot 0, enum index 0 holds slot 1.
        /// </summary>
        List<FWSavedProfileObject> FWSavedProfileList;
        /// <summary>
        /// Cleared at the start of every InitializeProfileList, and nothing else in this class
        /// reads or fills it.
        /// </summary>
        private Hashtable CurrentValueList = new Hashtable();
        /// <summary>
        /// Enum index of the entry that matches the device's active slot, or -1 when no entry does.
        /// It is set through the CurrentFWSavedProfileIndex property or written directly by
        /// UpdateCurrentFWSavedProfileIndex.
        /// </summary>
        private int _currentFWSavedProfileindex = -1;
        HIDControl hidCtrl;
        Device device = null;
        /// <summary>
        /// The starting value is replaced in the constructor. Comparing it with the HardWareIDs
        /// constants decides the slot-0 skip, the scratch slot and the fallback profile names.
        /// </summary>
        private string strHardwareID = "USB_VID_041E_PID_3247";

        public event FWSavedProfileStatusChangedEventHandler FWSavedProfileStatusChanged;

        /// <summary>
        /// Both arguments are dereferenced here, so neither may be null at construction, even
        /// though later methods accept a null hidCtrl after Uninitialize. The list starts empty,
        /// and InitializeProfileList must be called to fill it.
        /// </summary>
        public FWSavedProfileCtrl(HIDControl hidCtrlTemp, Device deviceTemp)
        {
            hidCtrl = hidCtrlTemp;
            device = deviceTemp;
            strHardwareID = FWProfileUtil.GetHardWareID(device.DeviceName);

            FWSavedProfileList = new List<FWSavedProfileObject>();

            hidCtrl.SetCBFnActiveProfile(new HIDControl.PFNActiveProfile(cbActiveProfile));
            hidCtrl.SetCBFnProfileInfo(new HIDControl.PFNProfileInfo(cbProfileInfo));
            hidCtrl.SetCBFnRestoreProfile(new HIDControl.PFNRestoreProfile(cbRestoreProfile));
            // Restore-default reuses cbRestoreProfile, so both restore notifications rebuild the
            // whole list.
            hidCtrl.SetCBFnRestoreDefault(new HIDControl.PFNRestoreDefault(cbRestoreProfile));
        }

        /// <summary>
        /// Rebuilds the cache from nothing: it clears the list, queries the slot count, then reads
        /// the info, firmware name and visibility of each slot. If hidCtrl is null or the count
        /// query fails, the list stays empty and only the selection reset can raise an event.
        /// </summary>
        public void InitializeProfileList(bool bSendCallback = true)
        {
            ClearCurrentValueList();

            // Goes through the property setter, so ProfileSelectedChanged fires here whenever a
            // previous selection existed.
            CurrentFWSavedProfileIndex = -1;
            FWSavedProfileList.Clear();

            if (hidCtrl == null)
                return;
            UInt32 NumProfileTemp = 0;
            if (hidCtrl.GetNumProfile(ref NumProfileTemp))
            {
                for (int i = 0; i < NumProfileTemp; i++)
                {
                    if (strHardwareID == HardWareIDs.MalHWIDAvenger && i == 0)
                        continue;//Avenger firmware index 0 is for Default profile which cannot be shown to UI and should not be counted.
                    GETDEVICECONTROLPARAM_GetProfileInfo GetProfileinfoParam = new GETDEVICECONTROLPARAM_GetProfileInfo();
                    GetProfileinfoParam.bIndex = (byte)i;
                    // A slot whose info read fails is left out, so list positions can differ from
                    // slot numbers even without the slot-0 skip.
                    if (hidCtrl.GetProfileInfo(ref GetProfileinfoParam))
                    {
                        FWSavedProfileObject FWSavedProfileInfo = new FWSavedProfileObject();

                        GetFWSavedProfileInfo(GetProfileinfoParam, ref FWSavedProfileInfo);

                        // Get Profile Name from Firmware
                        string FWCustomProfileName = "";
                        if (hidCtrl.GetTalrerioAudioSlotProfileName((uint)i, ref FWCustomProfileName))
                        {
                            FWSavedProfileInfo.strProfileNameFromFW = FWCustomProfileName;
                        }

                        // Get Slot Visibility
                        Boolean bSlotVisibility = true;
                        // The return of this call is not checked, so the entry keeps the starting
                        // value true unless the call sets the flag.
                        hidCtrl.GetFWSlotVisibility((uint)i, ref bSlotVisibility);
                        FWSavedProfileInfo.IsVisible = bSlotVisibility;

                        FWSavedProfileList.Add(FWSavedProfileInfo);
                    }
                }

                if (bSendCallback)
                {
                    CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileInfoChanged, true);
                }
                // Because the index was reset to -1 above, this raises ProfileSelectedChanged
                // again with the flag true whenever the active slot is found in the new list.
                UpdateCurrentFWSavedProfileIndex(true);
            }
        }

        /// <summary>
        /// The reported index is not used; the active slot is read again from the device and
        /// matched against the cache.
        /// </summary>
        public void cbActiveProfile(UInt32 nActiveProfileIndex)
        {
            UpdateCurrentFWSavedProfileIndex(false);
        }

        /// <summary>
        /// Refreshes one cached entry and ignores slot 0 and every slot from the scratch slot
        /// upward. Without a scratch slot the bound is UInt32.MaxValue, so every nonzero slot
        /// passes. Example: with slots 1 to 5 listed on scratch-slot hardware, the bound is 5, so
        /// only slots 1 to 4 are refreshed.
        /// </summary>
        public void cbProfileInfo(UInt32 nActiveProfileIndex, UInt32 nMainID, UInt32 nSubID)
        {
            if ((nActiveProfileIndex > 0) && (nActiveProfileIndex < GetScratchSlotProfileIndex()))
            {
                UpdateFWSavedProfileInfo((int)nActiveProfileIndex, false);
            }
        }

        // HIDControl.PFNRestoreProfile
        public void cbRestoreProfile()
        {
            InitializeProfileList(true);
        }

        /// <summary>
        /// After this call hidCtrl is null, so the methods that query the device return -1 or
        /// false, or do nothing. The cached list is kept.
        /// </summary>
        public void Uninitialize()
        {
            if (hidCtrl != null)
            {
                hidCtrl.SetCBFnActiveProfile_UnRegister(new HIDControl.PFNActiveProfile(cbActiveProfile));
            }

            hidCtrl = null;
        }

        /// <summary>
        /// Decodes the packed info bytes. Bit 7 of the category byte is the factory-default flag,
        /// and its low 7 bits are MainIndex. Bit 7 of the autosave byte is the autosave flag. Bit 7
        /// of the subcategory byte marks a profile as not customizable and is stripped from
        /// SubIndex. Example: category 0x85 and subcategory 0x8B give MainIndex 5, IsFactoryDefault
        /// true, SubIndex 11 and IsCustomizable false.
        /// </summary>
        private void GetFWSavedProfileInfo(GETDEVICECONTROLPARAM_GetProfileInfo hidParam, ref FWSavedProfileObject FWSavedProfile)
        {
            FWSavedProfile.ProfileIndex = hidParam.bIndex;
            FWSavedProfile.MainIndex = (hidParam.bDefaultCustom1Category7 & 0x7f);
            FWSavedProfile.SubIndex = (hidParam.bCustomization1Subcategory7);

            FWSavedProfile.IsFactoryDefault = (((hidParam.bDefaultCustom1Category7 >> 7) & 0x1) != 0);
            FWSavedProfile.IsAutoSave = (((hidParam.bAutosave1Reserved7 >> 7) & 0x1) != 0);

            // specific profile
            if ((FWSavedProfile.SubIndex & 0x80) != 0)
            {
                FWSavedProfile.IsCustomizable = false;
                FWSavedProfile.SubIndex = FWSavedProfile.SubIndex & 0x7f;
            }
            else
            {
                FWSavedProfile.IsCustomizable = true;
            }
        }

        /// <summary>
        /// Writes the field directly rather than through the property, so ProfileSelectedChanged
        /// carries the caller's AUpdateProfileDetailNow instead of false. No event is raised when
        /// the position is unchanged.
        /// </summary>
        public void UpdateCurrentFWSavedProfileIndex(bool AUpdateProfileDetailNow)
        {
            int idxOld = _currentFWSavedProfileindex;

            _currentFWSavedProfileindex = GetCurrentActiveProfileEnumIndex();
            if (idxOld != _currentFWSavedProfileindex)
            {
                CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileSelectedChanged, AUpdateProfileDetailNow);
            }
        }

        //get enum index of current profile
        public int GetCurrentActiveProfileEnumIndex()
        {
            // Stays -1 if hidCtrl is null, the device read fails, or the active slot is not
            // cached, for example slot 0 on hardware whose list skips it.
            int nIndex = -1;

            if (hidCtrl != null)
            {
                UInt32 currentIndex = UInt32.MaxValue;
                Boolean bCurrentIndexFix = false;
                if (hidCtrl.GetActiveProfile(ref currentIndex, ref bCurrentIndexFix))
                {
                    for (int i = 0; i < FWSavedProfileList.Count; i++)
                    {
                        if (FWSavedProfileList[i].ProfileIndex == currentIndex)
                        {
                            nIndex = i;
                            break;
                        }
                    }
                }
            }

            return nIndex;
        }

        // get index in firmware of current profile
        public int GetCurrentActiveProfileIndex()
        {
            // Returns the raw firmware slot without checking the cache, so the result can be a
            // slot that has no list entry. It is -1 only when hidCtrl is null or the read fails.
            int nIndex = -1;

            if (hidCtrl != null)
            {
                UInt32 currentIndex = UInt32.MaxValue;
                Boolean bCurrentIndexFix = false;
                if (hidCtrl.GetActiveProfile(ref currentIndex, ref bCurrentIndexFix))
                {
                    nIndex = (int)currentIndex;
                }
            }

            return nIndex;
        }

        /// <summary>
        /// Linear search for the first entry with this slot number; -1 when none matches.
        /// </summary>
        public int GetEnumIndexByProfileIndex(UInt32 AProfileIndex)
        {
            int index = -1;
            for (int i = 0; i < FWSavedProfileList.Count; i++)
            {
                if (FWSavedProfileList[i].ProfileIndex == AProfileIndex)
                {
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Finds a name in three steps: the fixed category table, then the name stored in firmware
        /// for the slot, then a fixed word. An out-of-range index returns the empty string. For
        /// hardware outside the table's two IDs the table returns empty, so the firmware name
        /// decides.
        /// </summary>
        public string GetProfileNameByEnumIndex(int AIndex)
        {
            Util.PrintDebug("GetProfileNameByEnumIndex: " + AIndex.ToString());
            string strProfileName = "";
            if (AIndex >= 0 && AIndex < FWSavedProfileList.Count)
            {
                UInt32 mIndex = FWSavedProfileList[AIndex].MainIndex;
                UInt32 sIndex = FWSavedProfileList[AIndex].SubIndex;
                strProfileName = MalcolmFWSavedProfileUtil.GetProfileNameByCategoryID(etProfileTypeID.PROFILETYPEID_Device, mIndex, sIndex, strHardwareID);
                Util.PrintDebug("mIndex=" + mIndex.ToString() + ", sIndex=" + sIndex.ToString()+ ", strName=" + strProfileName);

                // The stored name is read live from the device here rather than taken from the
                // strProfileNameFromFW value in the cache.
                if(strProfileName == "")
                {
                    string FWCustomProfileName = "";
                    if (hidCtrl != null && hidCtrl.GetTalrerioAudioSlotProfileName(FWSavedProfileList[AIndex].ProfileIndex, ref FWCustomProfileName))
                    {
                        if(!string.IsNullOrEmpty(FWCustomProfileName))
                            strProfileName = FWCustomProfileName;
                    }
                }

                // Example: on scratch-slot hardware, a slot with no table name and an empty
                // firmware name is shown as "Personal", and other hardware shows "Custom".
                if (strProfileName == "")
                {
                    // when HW has no name stored
                    if (strHardwareID == HardWareIDs.MalHWIDAvenger)
                        return "Personal";
                    else
                        strProfileName = "Custom";
                }
            }
            return strProfileName;
        }

        /// <summary>
        /// AProfileIndex is a firmware slot number. The entry is replaced with a freshly read
        /// object, and its firmware name and visibility are read again as InitializeProfileList
        /// reads them.
        /// </summary>
        public void UpdateFWSavedProfileInfo(int AProfileIndex, bool AUpdateProfileDetailNow, bool bSendCallback = true)
        {
            Util.PrintDebug("UpdateFWSavedProfileInfo(), AProfileIndex=" + AProfileIndex.ToString() + ", AUpdateProfileDetailNow=" + AUpdateProfileDetailNow.ToString());
            // The slot must already be cached. A slot that is not in the list, such as one skipped
            // by InitializeProfileList, is ignored and no event fires.
            int FWSavedProfileListIndex = GetEnumIndexByProfileIndex((UInt32)AProfileIndex);

            if (FWSavedProfileListIndex >= 0 && FWSavedProfileListIndex < FWSavedProfileList.Count && hidCtrl != null)
            {
                GETDEVICECONTROLPARAM_GetProfileInfo GetProfileinfoParam = new GETDEVICECONTROLPARAM_GetProfileInfo();
                GetProfileinfoParam.bIndex = (byte)AProfileIndex;

                if (hidCtrl.GetProfileInfo(ref GetProfileinfoParam))
                {
                    FWSavedProfileObject FWSavedProfileInfo = new FWSavedProfileObject();

                    GetFWSavedProfileInfo(GetProfileinfoParam, ref FWSavedProfileInfo);

                    string FWCustomProfileName = "";
                    if (hidCtrl.GetTalrerioAudioSlotProfileName((uint)AProfileIndex, ref FWCustomProfileName))
                    {
                        FWSavedProfileInfo.strProfileNameFromFW = FWCustomProfileName;
                    }
                    Boolean bSlotVisibility = true;
                    hidCtrl.GetFWSlotVisibility((uint)AProfileIndex, ref bSlotVisibility);
                    FWSavedProfileInfo.IsVisible = bSlotVisibility;

                    FWSavedProfileList[FWSavedProfileListIndex] = null;
                    FWSavedProfileList[FWSavedProfileListIndex] = FWSavedProfileInfo;

                    if (FWSavedProfileListIndex == GetScratchSlotProfileIndex())
                    {
                        Util.PrintDebug("UpdateFWSavedProfileInfo(), ScratchSlot Profileinfo change, do not reset FW listbox!");
                    }
                    else
                    {
                        Util.PrintDebug("UpdateFWSavedProfileInfo(), Profileinfo change, Reset FW listbox!");
                        CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileInfoChanged, AUpdateProfileDetailNow);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a list position, not a slot number. It marks that entry for reloading and asks
        /// subscribers to refresh its detail, and out-of-range positions are ignored.
        /// </summary>
        private void ResetFWSavedProfileIndex(int AProfileIndex, bool AUpdateProfileDetailNow)
        {
            if (AProfileIndex >= 0 && AProfileIndex < FWSavedProfileList.Count)
            {
                FWSavedProfileList[AProfileIndex].HasInitialized = false;
                CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileDetailChanged, AUpdateProfileDetailNow);
            }
        }

        /// <summary>
        /// Returns the live list that this class clears and refills, so a held reference sees later
        /// rebuilds, and changes made through it change the cache.
        /// </summary>
        public List<FWSavedProfileObject> GetFWSavedProfileList()
        {
            return FWSavedProfileList;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void CallFWSavedProfileStatusChanged(FWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            if (FWSavedProfileStatusChanged != null)
            {
                FWSavedProfileStatusChanged(this, AID, AUpdateProfileDetailNow);
            }
        }

        private void ClearCurrentValueList()
        {
            CurrentValueList.Clear();
        }

        /// <summary>
        /// Null when no active slot is matched or the list is empty.
        /// </summary>
        public FWSavedProfileObject CurrentFWSavedProfile
        {
            get
            {
                if ((CurrentFWSavedProfileIndex >= 0) && (CurrentFWSavedProfileIndex < FWSavedProfileList.Count))
                {
                    return FWSavedProfileList[CurrentFWSavedProfileIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// The setter raises ProfileSelectedChanged with false, and only when the value changes.
        /// </summary>
        private int CurrentFWSavedProfileIndex
        {
            get
            {
                return _currentFWSavedProfileindex;
            }
            set
            {
                if (_currentFWSavedProfileindex != value)
                {
                    _currentFWSavedProfileindex = value;
                    CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileSelectedChanged, false);
                }
            }
        }

        #region "Scratch slot"
        /// <summary>
        /// Only MalHWIDAvenger hardware has a scratch slot. The same comparison decides the slot-0
        /// skip in InitializeProfileList.
        /// </summary>
        public Boolean HasScratchSlotInFWProfile()
        {
            if (strHardwareID == HardWareIDs.MalHWIDAvenger)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the cached selection without querying the device;
        /// UpdateCurrentFWSavedProfileIndex refreshes it.
        /// </summary>
        public int GetEnumIndexOfCurrentActiveProfile()
        {
            return CurrentFWSavedProfileIndex;
        }

        /// <summary>
        /// The scratch slot is the last cached entry, but only when at least two entries exist;
        /// otherwise UInt32.MaxValue means there is no scratch slot. Example: listed slots 1 to 5
        /// give 5.
        /// </summary>
        public UInt32 GetScratchSlotProfileIndex()
        {
            if (HasScratchSlotInFWProfile() && (FWSavedProfileList.Count > 1))
                return FWSavedProfileList[FWSavedProfileList.Count - 1].ProfileIndex;
            else
                return UInt32.MaxValue;
        }

        /// <summary>
        /// Leaves the scratch slot out of the count on that hardware, so an empty list there gives
        /// -1.
        /// </summary>
        public int FWSavedProfileCount
        {
            get
            {
                if (HasScratchSlotInFWProfile())
                    return FWSavedProfileList.Count - 1;
                else
                    return FWSavedProfileList.Count;
            }
        }

        /// <summary>
        /// Counts every cached entry, the scratch slot included.
        /// </summary>
        public Boolean HasFWSavedProfile
        {
            get
            {
                return (FWSavedProfileList.Count > 0);
            }
        }
        #endregion

        /// <summary>
        /// Maps a list position to its slot and selects that slot; an out-of-range position does
        /// nothing.
        /// </summary>
        public Boolean SelectFWSavedProfileByEnumIndex(int AIndex)
        {
            bool bIsFWProfiletoBeSelected = false;

            if (AIndex >= 0 && AIndex < FWSavedProfileList.Count)
            {
                SelectFWSavedProfileByProfileIndex(FWSavedProfileList[AIndex].ProfileIndex);
            }

            return bIsFWProfiletoBeSelected;
        }

        /// <summary>
        /// ProfileLoadStarted is raised before the device switches. The cached selection is not
        /// changed here; UpdateCurrentFWSavedProfileIndex, run by the registered cbActiveProfile
        /// callback, updates it.
        /// </summary>
        public Boolean SelectFWSavedProfileByProfileIndex(UInt32 AProfileIndex)
        {
            if (hidCtrl != null)
            {
                CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileLoadStarted, false);
                hidCtrl.SetActiveProfile(AProfileIndex);

                // if profile is not visible, make it visible (to work around the case when curr settings are updated by kratos audio mgr => profile is set visible)
                Boolean isVisible = true;
                // If the visibility read fails, the slot is left as it is.
                if (hidCtrl.GetFWSlotVisibility(AProfileIndex, ref isVisible))
                {
                    if (isVisible == false)
                    {
                        // set it visible
                        SetFWSlotVisibility(AProfileIndex, true);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// On success the first cached entry with that slot is updated, and ProfileInfoChanged is
        /// raised even when no entry matched. On failure nothing changes and false is returned.
        /// </summary>
        public Boolean SetFWSlotVisibility(UInt32 AProfileIndex, bool isVisible)
        {
            bool result = false;

            if (hidCtrl != null)
            {
                result = hidCtrl.SetFWSlotVisibility(AProfileIndex, isVisible);
                if (result)
                {               
                    // update result in the cache list
                    for(int i=0;i<FWSavedProfileList.Count;i++)
                    {
                        if (FWSavedProfileList[i].ProfileIndex == AProfileIndex)
                        {
                            FWSavedProfileList[i].IsVisible = isVisible;
                            break;
                        }
                    }

                    CallFWSavedProfileStatusChanged(FWSavedProfileStatusID.ProfileInfoChanged, false);                    
                }
            }

            return result;
        }

        /// <summary>
        /// Restores every slot the device reports, slot 0 included, and makes each one visible. It
        /// then picks the active slot and rebuilds the cache, which raises ProfileInfoChanged. If
        /// the count query fails the count stays 0, so no slot is touched, but the list is still
        /// rebuilt.
        /// </summary>
        public void RestoreAllProfiles()
        {
            if (hidCtrl != null)
            {
                UInt32 NumProfileTemp = 0;
                hidCtrl.GetNumProfile(ref NumProfileTemp);

                // restore
                for (UInt32 i = 0; i < NumProfileTemp; ++i)
                {
                    hidCtrl.RestoreProfile(i);
                    hidCtrl.SetFWSlotVisibility(i, true);
                }

                // active profile behavior
                if (NumProfileTemp > 1)
                {
                    // because user has invisible profile option, therefore, we have default profile flag
                    Boolean defProfileSupported = false;
                    // With more than one slot, a reported default slot is made active unless it
                    // already is. If the default read fails, slot 0 is activated instead. If the
                    // default is reported but the active-slot read fails, no slot is switched.
                    UInt32 defProfileIndex = 0;
                    UInt32 activeProfileIndex = 0;

                    // get default profile flag
                    if (hidCtrl.GetDefaultProfile(ref defProfileIndex))
                    {
                        // set default profile
                        defProfileSupported = true;

                        // get curr active profile
                        Boolean isFix = false;
                        if (hidCtrl.GetActiveProfile(ref activeProfileIndex, ref isFix))
                        {
                            // update active profile
                            if (defProfileIndex != activeProfileIndex)
                            {
                                hidCtrl.SetActiveProfile(defProfileIndex);
                            }
                        }
                    }

                    // no default profile flag at beg. restore factory default profile
                    if (defProfileSupported == false)
                    {
                        hidCtrl.SetActiveProfile(0);
                    }
                }

                // Rebuilds after the device changes, so the cache, selection and visibility match
                // the restored state.
                InitializeProfileList(true);
            }
        }
    }
}
