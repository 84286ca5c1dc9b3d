/*
 * Presents the device's firmware-stored profile slots as a list of profile objects and keeps that
 * list and the current profile in step with the firmware. Construction and each enumeration
 * create, on first need, a saved-profile controller over the device's HID control and subscribe to
 * its status events. The controller's last list entry is kept out of ProfileList and stood in for
 * by a separate placeholder profile. Status events either rebuild the list or switch the current
 * profile, and then raise this class's own list-changed or active-slot event. The other public
 * methods forward slot selection, info updates, deletion and restore to the controller, and do
 * nothing or return the invalid index when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using Talrerio.Platform.HIDMgr;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    public class AvengerFWProfileManager : ProfileManager
    {
        /// <summary>
        /// Returned by the index getters when no saved-profile controller exists.
        /// </summary>
        private const uint nInvalidProfileIndex = 0xFFFFFFFF;
        /// <summary>
        /// Null until InitDeviceInfo finds a HID control, and set back to null by Uninitialize;
        /// each method that uses it checks for null first.
        /// </summary>
        private FWSavedProfileCtrl FWSavedProfileCtrl = null;
        /// <summary>
        /// This is used to notify from which profile(FirmwareProfile) is currently activated.
        /// FirmwareProfile's index will have same value. While for CoreAudioProfile, its index is set to 0xFFFFFFFF.
        /// </summary>
        /// <param name="nProfileSlotIndex"></param>
        public delegate void ActiveFWProfileChangedDelegate(uint nProfileSlotIndex);
        public event ActiveFWProfileChangedDelegate ActiveFWProfileChangedHandler;
        public event ProfileListChangedDelegate FWProfileListChangedHandler;

        /// <summary>
        /// Set by EnumProfileList to the firmware list's entry count, and given to the placeholder
        /// profile as its slot index.
        /// </summary>
        private uint nScratchSlotProfileIndex = nInvalidProfileIndex;

        /// <summary>
        /// The list is created before enumeration because EnumProfileList clears and fills it, and
        /// InitCurrentProfile needs the filled list to choose a current profile.
        /// </summary>
        public AvengerFWProfileManager(Device device, IProductFolderLocator locator)
            : base(device, locator)
        {
            this.device = device;
            this.ProfileList = new List<Profile>();
            this.EnumProfileList();
            this.InitCurrentProfile();
        }
      
        /// <summary>
        /// Only the controller is released. hidCtrl stays set, so a later EnumProfileList skips
        /// InitDeviceInfo, finds no controller and leaves the list empty.
        /// </summary>
        public void Uninitialize()
        {
            if (FWSavedProfileCtrl != null)
            {
                FWSavedProfileCtrl.Uninitialize();
                FWSavedProfileCtrl.FWSavedProfileStatusChanged -= OnFWSavedProfileStatusChanged;
            }
            FWSavedProfileCtrl = null;
        }

        HIDControl hidCtrl = null;
        AvengerFWProfile fakeProfile;
        protected void InitDeviceInfo(Device device)
        {
            if (hidCtrl != null)//the hidCtrl has been initialized before.
                return;
            // Only the one device name checked here gets a HID control. For any other device
            // hidCtrl stays null and no controller is made, so each EnumProfileList call retries
            // this lookup.
            if (device.DeviceName == "Katana")
                hidCtrl = HIDDeviceManager.Instance.GetHIDControl(device.DeviceName);
            if (hidCtrl != null)
            {
                FWSavedProfileCtrl = new FWSavedProfileCtrl(hidCtrl, device);
                // The handler is attached before InitializeProfileList, so any status event raised
                // while the controller loads its list reaches OnFWSavedProfileStatusChanged.
                FWSavedProfileCtrl.FWSavedProfileStatusChanged += new FWSavedProfileStatusChangedEventHandler(OnFWSavedProfileStatusChanged);
                FWSavedProfileCtrl.InitializeProfileList();
            }
        }

        public override void EnumProfileList()
        {
            // The list is rebuilt with new profile objects on each call, so references to earlier
            // entries no longer point into the list after a rebuild.
            ProfileList.Clear();

            if(hidCtrl == null)
                InitDeviceInfo(device);
            if (FWSavedProfileCtrl != null)
            {
                List<FWSavedProfileObject> tmpFWSavedProfileList = FWSavedProfileCtrl.GetFWSavedProfileList();
                // With five firmware entries, entries 0 to 3 become list items. A profile's list
                // position therefore equals its enumeration index, which InitCurrentProfile and
                // the selection handler rely on.
                for (int i = 0; i < tmpFWSavedProfileList.Count; i++)
                {
                    if (i == tmpFWSavedProfileList.Count - 1)
                    {
                        //last one is for save-in-play handling, not a real profile in profile list, just for profile setting usings,
                        break;
                    }
                    AvengerFWProfile tmpConvertedProfile = new AvengerFWProfile();
                    tmpConvertedProfile.nFWSlotProfileIndex = tmpFWSavedProfileList[i].ProfileIndex;
                    string strFWProfileName = tmpFWSavedProfileList[i].strProfileNameFromFW;
                    if (string.IsNullOrEmpty(strFWProfileName))
                    {
                        strFWProfileName = FWSavedProfileCtrl.GetProfileNameByEnumIndex(i);//The value in ResGen is not really correct now, use the enumerate index to get the name
                    }
                    FWProfileUtil.ProfileInfo tmpProfileInfo = new FWProfileUtil.ProfileInfo();
                    // Looks up display metadata by device and firmware name; the results are
                    // applied only to visible slots.
                    FWProfileUtil.GetSBConV2ProfileID(device.DeviceName, strFWProfileName, ref tmpProfileInfo);
                    // Hidden slots get the same placeholder Id and cleared fields that
                    // DeleteFirmwareSlot writes, so a deleted slot looks the same before and after
                    // re-enumeration.
                    if (tmpFWSavedProfileList[i].IsVisible == true)
                    {
                        tmpConvertedProfile.Id = tmpProfileInfo.SBConV2ProfileID;
                        tmpConvertedProfile.LEDProfileIndex = (etLEDProfileIDs)tmpProfileInfo.LEDProfileIndex;
                        tmpConvertedProfile.CreatorName = tmpProfileInfo.txtCreatorName;
                        tmpConvertedProfile.CreatorProfession = tmpProfileInfo.txtCreatorProf;
                        tmpConvertedProfile.DescriptionLong = tmpProfileInfo.txtDec;
                    }
                    else
                    {
                        tmpConvertedProfile.Id = "Talrerio_DeleteSlotProfileName";
                        tmpConvertedProfile.LEDProfileIndex = etLEDProfileIDs.LEDProfileID_NotAssigned;
                        tmpConvertedProfile.CreatorName = "";
                        tmpConvertedProfile.CreatorProfession = "";
                        tmpConvertedProfile.DescriptionLong = "";
                    }
                    tmpConvertedProfile.ProfileFeatureChangedHandler += new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
                    ProfileList.Add(tmpConvertedProfile);
                }
                // The scratch index is the full entry count, not the last entry's position: five
                // entries give 5. The placeholder is built only here, so it stays null when no
                // controller exists, and it is never added to ProfileList.
                nScratchSlotProfileIndex = (uint)tmpFWSavedProfileList.Count;
                fakeProfile = new AvengerFWProfile();
                fakeProfile.nFWSlotProfileIndex = nScratchSlotProfileIndex;
                fakeProfile.Id = "Talrerio_OtherSlotProfileName";
                fakeProfile.ProfileFeatureChangedHandler += new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
            }
        }

        /// <summary>
        /// With an empty list the current profile is left as it was. An enumeration index outside
        /// the list, including the skipped last entry, selects the placeholder instead.
        /// </summary>
        protected override void InitCurrentProfile()
        {
            if (!this.ProfileList.Any())
                return;
            int nCurrentEnumIndex = FWSavedProfileCtrl == null ? -1 : FWSavedProfileCtrl.GetEnumIndexOfCurrentActiveProfile();
            if (nCurrentEnumIndex >= 0 && nCurrentEnumIndex < ProfileList.Count)
                mCurrentProfile = ProfileList[nCurrentEnumIndex];
            else
                mCurrentProfile = fakeProfile;
            if (mCurrentProfile != null)
                mCurrentProfile.Listen(true);
        }

        /// <summary>
        /// bSetValue false means the change came from the firmware, so the controller is not asked
        /// to select the slot again. The cast relies on the profile being an AvengerFWProfile.
        /// </summary>
        protected override void SwitchCurrentProfile(Profile profile, bool bSetValue = true)
        {
            // A null profile falls back to the placeholder and clears the stored selection,
            // returning before either Listen call below runs.
            if (profile == null)
            {
                mCurrentProfile = fakeProfile;
                UserManager.Instance.UserSettingsIO.SetSelectedProfile(device.DeviceName, "");
                return;
            }
            if (mCurrentProfile != null)
                mCurrentProfile.Listen(false);
            mCurrentProfile = profile;
            if (bSetValue)
            {
                if (FWSavedProfileCtrl != null)
                {
                    AvengerFWProfile tmpCurrentAvengerProfile = mCurrentProfile as AvengerFWProfile;
                    FWSavedProfileCtrl.SelectFWSavedProfileByProfileIndex(tmpCurrentAvengerProfile.nFWSlotProfileIndex);
                }
            }
            UserManager.Instance.UserSettingsIO.SetSelectedProfile(device.DeviceName, mCurrentProfile.Id);
            mCurrentProfile.Listen(true);
        }

        /// <summary>
        /// ProfileInfoChanged rebuilds the list and current profile before listeners are told, so
        /// they see the new list. ProfileSelectedChanged maps the firmware's active enumeration
        /// index to a list entry, or to the placeholder when it is out of range.
        /// </summary>
        private void OnFWSavedProfileStatusChanged(object Sender, FWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            if (FWSavedProfileCtrl == null)
                return;
            switch(AID)
            {
                case FWSavedProfileStatusID.ProfileInfoChanged:
                    {
                        //Re-load profile info from firmware and notify the new Profile Info Constructor
                        EnumProfileList();
                        InitCurrentProfile();
                        if (FWProfileListChangedHandler != null)
                            FWProfileListChangedHandler();
                    }
                    break;
                case FWSavedProfileStatusID.ProfileSelectedChanged:
                    {
                        if (ProfileList != null && ProfileList.Count > 0)
                        {
                            AvengerFWProfile tmpCurrentAvengerProfile = null;
                            int nCurrentEnumIndex = FWSavedProfileCtrl.GetEnumIndexOfCurrentActiveProfile();
                            if (nCurrentEnumIndex >= 0 && nCurrentEnumIndex < ProfileList.Count)
                                tmpCurrentAvengerProfile = ProfileList[nCurrentEnumIndex] as AvengerFWProfile;
                            else
                                tmpCurrentAvengerProfile = fakeProfile;
                            // Passing false keeps SwitchCurrentProfile from sending the selection
                            // back to the firmware that just reported it. Listeners then get the
                            // slot index, which for the placeholder is the scratch index.
                            SwitchCurrentProfile(tmpCurrentAvengerProfile, false);
                            if (ActiveFWProfileChangedHandler != null)
                                ActiveFWProfileChangedHandler(tmpCurrentAvengerProfile.nFWSlotProfileIndex);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks the controller on each call rather than returning nScratchSlotProfileIndex.
        /// </summary>
        public uint GetScratchSlotProfileIndex()
        {
            if (FWSavedProfileCtrl != null)
                return FWSavedProfileCtrl.GetScratchSlotProfileIndex();
            return nInvalidProfileIndex;
        }

        /// <summary>
        /// The controller's int result is cast to uint, so -1 would come back as 0xFFFFFFFF, the
        /// same value as the invalid index.
        /// </summary>
        public uint GetCurrentActiveProfileIndex()
        {
            if (FWSavedProfileCtrl != null)
                return (uint)FWSavedProfileCtrl.GetCurrentActiveProfileIndex();
            return nInvalidProfileIndex;
        }

        /// <summary>
        /// This is used to set the active profile index (from JPEA UI), after inform KCHW.
        /// </summary>
        /// <param name="AProfileIndex"></param>
        /// <returns></returns>
        public bool SelectFWSavedProfileByProfileIndex(uint AProfileIndex)
        {
            if (FWSavedProfileCtrl != null)
                return FWSavedProfileCtrl.SelectFWSavedProfileByProfileIndex(AProfileIndex);
            return false;
        }

        public void UpdateFWSavedProfileInfo(int AProfileIndex, bool AUpdateProfileDetailNow, bool bSendCallback)
        {
            if (FWSavedProfileCtrl != null)
                FWSavedProfileCtrl.UpdateFWSavedProfileInfo(AProfileIndex, AUpdateProfileDetailNow, bSendCallback);
        }

        //When user select another on profile list, AvengerProfile will be activated in JPEA, use this api to inform Profile Info Manager.
        public void SetActiveFWProfileIndex(uint AProfileIndex)
        {
            // Unlike SelectFWSavedProfileByProfileIndex, this discards the controller's result.
            if (FWSavedProfileCtrl != null)
                FWSavedProfileCtrl.SelectFWSavedProfileByProfileIndex(AProfileIndex);
        }

        /// <summary>
        /// Does nothing unless a HID control was found. The slot is hidden in firmware, and the
        /// first matching list entry is reset in place to the values EnumProfileList gives hidden
        /// slots, so the list matches without re-enumerating; this method raises no list-changed
        /// event itself.
        /// </summary>
        public void DeleteFirmwareSlot(uint AProfileIndex)
        {
            if (hidCtrl != null)
            {
                if (FWSavedProfileCtrl != null)
                    FWSavedProfileCtrl.SetFWSlotVisibility(AProfileIndex, false);

                for (int i = 0; i < ProfileList.Count; i++)
                {
                    if ((ProfileList[i] as AvengerFWProfile).nFWSlotProfileIndex == AProfileIndex)
                    {
                        (ProfileList[i] as AvengerFWProfile).Id = "Talrerio_DeleteSlotProfileName";
                        (ProfileList[i] as AvengerFWProfile).LEDProfileIndex = etLEDProfileIDs.LEDProfileID_NotAssigned;
                        (ProfileList[i] as AvengerFWProfile).CreatorName = "";
                        (ProfileList[i] as AvengerFWProfile).CreatorProfession = "";
                        (ProfileList[i] as AvengerFWProfile).DescriptionLong = "";
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no controller exists.
        /// </summary>
        public void RestoreAllProfiles()
        {
            FWSavedProfileCtrl?.RestoreAllProfiles();
        }
    }
}
