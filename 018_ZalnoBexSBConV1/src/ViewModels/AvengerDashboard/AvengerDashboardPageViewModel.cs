/*
 * Runs a dashboard page for a device that keeps two kinds of profiles: software profiles, held by
 * the base class's profile manager, and firmware slot profiles, held by a firmware profile manager
 * taken from the pool. The constructor builds the firmware list and subscribes to change events
 * from both managers. It then works out one combined selection, SelectedOverallProfile, which
 * prefers a real firmware profile, then a real software profile, then a placeholder. User
 * selection, add, delete and install-to-slot commands push changes to the managers and to the
 * lighting page, while the managers' events rebuild the lists and rerun the same selection logic.
 * bFW records which kind last became the overall selection.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.MB.Utilities;
using ZalnoBex.SBConV1.ViewModels.Sound;
using ZalnoBex.MB.ViewModels.Sound;
using ZalnoBex.SBConV1.ViewModels.Dashboard;
using Talrerio.Platform.Profiles.FirmwareProfile;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles;
using Profile = Talrerio.Platform.Profiles.FirmwareProfile.Profile;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework.Events;
using ProfileManagerPool = Talrerio.Platform.Profiles.FirmwareProfile.ProfileManagerPool;
using Platform = Talrerio.Platform;


namespace ZalnoBex.SBConV1.ViewModels.AvengerDashboard
{
    /// <summary>
    /// Extends the base dashboard with firmware slot handling. Throughout, the OtherSlot id means
    /// "no real profile" and is skipped by every selection path, while the DeleteSlot id marks an
    /// emptied firmware slot.
    /// </summary>
    public class AvengerDashboardPageViewModel : DashboardPageViewModel
    {
        /// <summary>
        /// Stays null when the device is null or the pool returns no manager. In that case no
        /// firmware handlers are subscribed and FWProfileList is never built, so the firmware
        /// commands fall through their null checks.
        /// </summary>
        private AvengerFWProfileManager FWProfileManager = null;
        private Profile selectedFWProfile = null;
        protected Profile selectedOverallProfile = null;
        /// <summary>
        /// Placeholder used as the overall selection when neither a firmware nor a software
        /// selection is real. Its OtherSlot id makes the SelectedProfile and SelectedFWProfile
        /// setters ignore it if it is bound back.
        /// </summary>
        private AvengerSWProfile fakeProfile;
        private AvengerFWProfile fakeFWProfile;
        /// <summary>
        /// Computed once in the constructor from the first firmware list. Later list rebuilds do
        /// not recompute it.
        /// </summary>
        public bool isFWProfileAvailable { get; set; } = false;
        private HIDControl hidCtrl;
        /// <summary>
        /// True when the overall selection last came from a firmware slot, false when it came from
        /// a software profile or the placeholder.
        /// </summary>
        private bool bFW;
        /// <summary>
        /// Default limit on the length of a new profile name, replaced by the device-reported
        /// maximum when that query succeeds. It is passed to the save-name prompt in
        /// AddProfile_Click.
        /// </summary>
        private int nProfileNameMaxLen = 16;
        /// <summary>
        /// Slot index given to the placeholder firmware profile. GetNextVisibleSlot also falls back
        /// to it when no other slot is usable.
        /// </summary>
        private uint nScratchSlotProfileIndex = 5;
        /// <summary>
        /// Carries the chosen software profile id from InstallToFW_Click, which opens the slot
        /// menu, to InstallToFirmware, which runs on a menu click. It is reset to empty after each
        /// install.
        /// </summary>
        private string strProfileIDToFW = "";

        /// <summary>
        /// Parameterless delegate type so RefreshSelectedFWProfileHandler can be queued on the WPF
        /// dispatcher.
        /// </summary>
        private delegate void funcRefreshSelectedFWProfile();

        public AcousticEnginePageViewModel AcousticEnginePageViewModel { get; set; }
        public Lighting.LightingPageViewModel LightingPageViewModel { get; set; }
        public Sound.FentetiaPageViewModel FentetiaPageViewModel { get; set; }

        public Voice.VoiceClarityPageViewModel VoiceClarityPageViewModel { get; set; }

        public ObservableCollection<Profile> FWProfileList
        {
            get; set;
        }
        public RelayCommand AddNewProfileCommand { get; set; }

        /// <summary>
        /// Lets the owner attach the lighting view model after construction. Until then every
        /// lighting step in this class is skipped, because each one checks LightingPageViewModel
        /// for null.
        /// </summary>
        public void SetLightingPageViewModel(Lighting.LightingPageViewModel lightingPageViewModel)
        {
            LightingPageViewModel = lightingPageViewModel;
        }

        /// <summary>
        /// With a null device only the placeholders and AddNewProfileCommand are set up. With a
        /// device, the firmware list must exist before the handlers are subscribed and before the
        /// overall selection is computed, because all of them read FWProfileList.
        /// </summary>
        public AvengerDashboardPageViewModel(Device device)
            : base(device)
        {
            fakeProfile = new AvengerSWProfile();
            fakeProfile.ProfileMainID = "0xFFFFFFFF";
            fakeProfile.ProfileSubID = "0xFFFFFFFF";
            fakeProfile.Name = "";
            fakeProfile.CreatorName = "";
            fakeProfile.CreatorProfession = "";
            fakeProfile.Id = "Talrerio_OtherSlotProfileName";

            fakeFWProfile = new AvengerFWProfile();
            fakeFWProfile.nFWSlotProfileIndex = nScratchSlotProfileIndex;
            fakeFWProfile.Name = "";
            fakeFWProfile.CreatorName = "";
            fakeFWProfile.CreatorProfession = "";
            fakeFWProfile.Id = "Talrerio_OtherSlotProfileName";

            if (device != null)
            {
                // Fixed VID/PID pair used to look up the HID control that reports the name length
                // limit.
                uint ulVID = 1054;
                uint ulPID = 12871;
                hidCtrl = Talrerio.Platform.HIDMgr.HIDDeviceManager.Instance.GetHIDControl(ulVID, ulPID, false);

                int max_length = 0;
                // nProfileNameMaxLen keeps its default of 16 unless the device query returns true.
                if (hidCtrl.GetTalrerioLedSlotProfileNameMaxLength(ref max_length))
                {
                    nProfileNameMaxLen = max_length;
                }

                VoiceClarityPageViewModel = new Voice.VoiceClarityPageViewModel(device);

                ClickToNavigatingCommand = new RelayCommand<MouseButtonEventArgs>(Navigating);
                FentetiaPageViewModel = new Sound.FentetiaPageViewModel(device);

                FWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device);
                if (FWProfileManager != null)
                {
                    BuildFWProfileList();
                    // Starts from the manager's active profile directly.
                    // ActiveFWProfileChangedHandler, by contrast, maps an index through the list
                    // and blanks DeleteSlot entries.
                    selectedFWProfile = FWProfileManager.GetActiveProfile();
                    isFWProfileAvailable = (FWProfileList.Count > 0) ? true : false;
                    RaisePropertyChanged(() => isFWProfileAvailable);

                    // The same rebuild handler is attached to both list-change events of the
                    // firmware manager, so either event refreshes the list, the firmware selection
                    // and the overall selection.
                    FWProfileManager.ProfileListChangedHandler += FWProfileListChangedHandler;
                    FWProfileManager.ActiveFWProfileChangedHandler += ActiveFWProfileChangedHandler;
                    FWProfileManager.FWProfileListChangedHandler += FWProfileListChangedHandler;

                    // The direct casts assume the base profileManager is an
                    // AvengerSWProfileManager. Any other type throws InvalidCastException here and
                    // in every other cast of it in this class.
                    if (profileManager != null)
                    {
                        ((AvengerSWProfileManager)profileManager).ActiveSWProfileChangedHandler += ActiveProfileChangedHandler;
                        ((AvengerSWProfileManager)profileManager).SWProfileListChangedHandler += ProfileListChangedHandler;
                    }
                    // Runs after both managers are known, so the initial overall selection can
                    // fall back from firmware to software to the placeholder.
                    UpdateSelectedOverallProfile();
                }
            }

            AddNewProfileCommand = new RelayCommand(AddProfile_Click);
        }

        /// <summary>
        /// Replaces the base acoustic page with the device-specific AcousticEnginePageViewModel.
        /// </summary>
        protected override void InitAcousticPage(Device device)
        {
            AcousticEnginePageViewModel = new AcousticEnginePageViewModel(device);     
        }

        /// <summary>
        /// Only clicks whose source is a Grid are handled. Known panel names raise the navigation
        /// event with resource keys, other grid names go to the base handler, and non-grid sources
        /// are ignored.
        /// </summary>
        private void Navigating(MouseButtonEventArgs e)
        {
            if (e.Source is Grid)
            {
                switch (((Grid)e.Source).Name)
                {
                    case "gridLightingPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resLighting", "resLighting");
                        break;
                    case "gridFentetiaPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resStrFentetia");
                        break;
                    default:
                        base.Navigating(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces the whole collection instead of updating it in place. Bindings learn of the new
        /// instance through the property change raised at the end of GetFWProfileNames.
        /// </summary>
        private void BuildFWProfileList()
        {
            //build firmware profile list
            FWProfileList = new ObservableCollection<Profile>(FWProfileManager?.GetProfileList());
            //Set Profile Name
            GetFWProfileNames();
        }

        /// <summary>
        /// Relabels only immutable profiles and the one with id "Personal". Customized firmware
        /// profiles keep the names the manager gave them.
        /// </summary>
        protected void GetFWProfileNames()
        {
            foreach (Profile p in FWProfileList)
            {
                if (p.Type == Profile.ProfileType.Immutable || p.Id == "Personal")
                {
                    // Emptied slots show blank text so the slot reads as free. InstallToFW_Click
                    // also checks for an empty name to choose the "save to slot" menu text.
                    if (p.Id == "Talrerio_DeleteSlotProfileName")
                    {
                        p.Name = "";
                        p.DescriptionShort = "";
                    }
                    else
                    {
                        // Falls back to the id itself when the resource is missing. For example,
                        // id "Movie" with no resource entry is shown as "Movie".
                        var name = Utility.GetResourceString(p.Id, "");
                        p.Name = string.IsNullOrEmpty(name) ? p.Id : name;

                        // The description tries three sources in order: a resource named id +
                        // "ShortDiscription", then the existing description, then the generic
                        // personal description.
                        var shortDesc = Utility.GetResourceString(p.Id + "ShortDiscription", "");
                        if (string.IsNullOrEmpty(shortDesc))
                        {
                            shortDesc = p.DescriptionShort;
                        }
                        if (string.IsNullOrEmpty(shortDesc))
                        {
                            shortDesc = Utility.GetResourceString("PersonalShortDiscription", "");
                        }
                        p.DescriptionShort = shortDesc;
                    }
                }
            }

            RaisePropertyChanged(() => FWProfileList);
        }

        /// <summary>
        /// Bound to the firmware slot picker. The setter switches the device's active slot, saves
        /// pending software and lighting edits first, and updates the overall selection.
        /// </summary>
        public Profile SelectedFWProfile
        {
            get
            {
                return selectedFWProfile; 
            }
            set
            {
                // Null and unchanged values are ignored. The operator is a non-short-circuit AND,
                // but both sides are plain reference comparisons.
                if (value != selectedFWProfile & value != null)
                {
                    // Picking an emptied slot is refused: the binding is cleared now, and the
                    // dispatcher later rereads the device's actual active slot. Queuing the
                    // refresh lets the current binding update finish before the picker is set
                    // back.
                    if (value.Id == "Talrerio_DeleteSlotProfileName")
                    {
                        selectedFWProfile = null;
                        RaisePropertyChanged(() => SelectedFWProfile);

                        funcRefreshSelectedFWProfile RefreshSelectedFWProfileMethod = new funcRefreshSelectedFWProfile(RefreshSelectedFWProfileHandler);
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, RefreshSelectedFWProfileMethod);
                        return;
                    }
                    else if(value.Id != "Talrerio_OtherSlotProfileName")
                    {
                        if (selectedProfile != null && selectedProfile.Id != "Talrerio_OtherSlotProfileName")
                        {
                            //force to save current profile if dirty.
                            ((AvengerSWProfileManager)profileManager).SaveProfileIfDirty(selectedProfile as AvengerSWProfile);
                            // The lighting edits are saved only in the same case as the software
                            // profile, while a real software profile is still selected.
                            if (LightingPageViewModel != null)
                            {
                                LightingMenuPage pg = LightingPageViewModel.GetLightingMenuPage();
                                if(pg != null)
                                    pg.SaveCurrentProfileIfDirty();
                            }
                        }
                        // Send Google Analytics Event
                        GoogleAnalyticsTracker.Instance.SendEvent("Profile Selection", device.DeviceName + " - Change FW profile", value.Id, 0);

                        // Notifies other listeners that a profile switch happened. This fires
                        // before the new slot is applied to the device.
                        SimpleEventDispatcher.Fire(SimpleEventType.ProfileSwitched, null);

                        // Select the new profile
                        selectedFWProfile = value;

                        MalcolmUtil.ClearLastEQPresetOption(device);

                        //Set the new profile to be the FW profile
                        uint ulID = (value as AvengerFWProfile).nFWSlotProfileIndex;
                        FWProfileManager?.SetActiveFWProfileIndex(ulID);

                        // A slot whose LED profile is the "off" value also switches the lighting
                        // page off.
                        if ((value as AvengerFWProfile).LEDProfileIndex == etLEDProfileIDs.TalrerioSoundBlasterConnectOff)
                        {
                            LightingMenuPage pgLight = LightingPageViewModel?.GetLightingMenuPage();
                            pgLight?.SetLEDOnOFF(false, false);
                        }

                        SelectedOverallProfile = selectedFWProfile;

                        // The overall selection is now firmware-backed. The next software
                        // selection sets this back to false.
                        bFW = true;
                    }
                }

            }
        }

        /// <summary>
        /// Reads the active slot back from the device and resolves it as if the manager had
        /// reported a change. Queued from the SelectedFWProfile setter after an emptied slot is
        /// picked.
        /// </summary>
        protected void RefreshSelectedFWProfileHandler()
        {
            uint ulCurFWProfileID = FWProfileManager.GetCurrentActiveProfileIndex();
            ActiveFWProfileChangedHandler(ulCurFWProfileID);
        }

        /// <summary>
        /// Finds the list entry whose slot index matches the reported index. Example: index 2
        /// selects the entry with nFWSlotProfileIndex 2, while an index with no entry, or an entry
        /// with the DeleteSlot id, leaves the firmware selection null. In both cases the overall
        /// selection falls back to the software profile or the placeholder.
        /// </summary>
        private void ActiveFWProfileChangedHandler(uint AProfileIndex)
        {
            bool bExisted = false;
            for (int nIndex = 0; nIndex < FWProfileList.Count; nIndex++)
            {
                AvengerFWProfile p = FWProfileList[nIndex] as AvengerFWProfile;
                if (p.nFWSlotProfileIndex == AProfileIndex)
                {
                    if (p.Id == "Talrerio_DeleteSlotProfileName")
                    {
                        selectedFWProfile = null;
                        break;
                    }
                    selectedFWProfile = p;
                    bExisted = true;
                    break;
                }
            }
            if (!bExisted)
            {
                selectedFWProfile = null;
            }

            RaisePropertyChanged(() => SelectedFWProfile);

            UpdateSelectedOverallProfile();
        }

        /// <summary>
        /// Called for both firmware list-change events. It rebuilds and relabels the list, then
        /// takes the active profile from the manager again, because the previous selection may
        /// refer to an entry of the old collection.
        /// </summary>
        private void FWProfileListChangedHandler()
        {
            BuildFWProfileList();
            selectedFWProfile = FWProfileManager.GetActiveProfile();
            RaisePropertyChanged(() => SelectedFWProfile);
            UpdateSelectedOverallProfile();
        }

        /// <summary>
        /// Priority: a real firmware selection, then a real software selection, then the
        /// placeholder. Because the placeholder is never null, the overall selection is always
        /// replaced here, and bFW matches the branch taken.
        /// </summary>
        private void UpdateSelectedOverallProfile()
        {
            if (selectedFWProfile != null && selectedFWProfile.Id != "Talrerio_OtherSlotProfileName")
            {
                SelectedOverallProfile = selectedFWProfile;
                bFW = true;
            }
            else if(selectedProfile != null && selectedProfile.Id != "Talrerio_OtherSlotProfileName")
            {
                SelectedOverallProfile = selectedProfile;
                bFW = false;
            }
            else
            {
                SelectedOverallProfile = fakeProfile;
                bFW = false;
            }
        }

        /// <summary>
        /// Labels software profiles the same way GetFWProfileNames does, but for every profile, not
        /// only immutable ones. It also fills in creator details that are missing.
        /// </summary>
        protected override void GetProfileNames()
        {
            foreach (Profile p in ProfileList)
            {
                var name = Utility.GetResourceString(p.Id, "");
                p.Name = string.IsNullOrEmpty(name) ? p.Id : name;

                // make a lookup here for the string id 
                var shortDesc = Utility.GetResourceString(p.Id + "ShortDiscription", "");
                if (string.IsNullOrEmpty(shortDesc))
                {
                    shortDesc = p.DescriptionShort;
                }
                if (string.IsNullOrEmpty(shortDesc))
                {
                    shortDesc = Utility.GetResourceString("PersonalShortDiscription", "");
                }
                p.DescriptionShort = shortDesc;

                // The creator lookup uses the device name and the display name just assigned
                // above. That lookup name is therefore the localized one when a resource string
                // exists.
                if (string.IsNullOrEmpty(p.CreatorName))
                {
                    var profileInfo = new FWProfileUtil.ProfileInfo();
                    FWProfileUtil.GetSBConV2ProfileID(device.DeviceName, p.Name, ref profileInfo);
                    p.CreatorName = profileInfo.txtCreatorName;
                    p.CreatorProfession = profileInfo.txtCreatorProf;
                }
            }

            RaisePropertyChanged(() => ProfileList);
        }

        /// <summary>
        /// Reapplies the base localization and also relabels the firmware list, which the base does
        /// not manage.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            base.OnUILanguageChanged();
            GetFWProfileNames();
        }

        /// <summary>
        /// Bound to the software profile picker. A real selection becomes the device's active
        /// software profile and the overall selection, and its lighting preset is applied.
        /// </summary>
        public override Profile SelectedProfile
        {
            get
            {
                return selectedProfile;
            }
            set
            {
                // Setting null clears the field without raising a property change and without
                // updating the overall selection.
                if (value != selectedProfile)
                {
                    selectedProfile = value;

                    if (value != null)
                    {
                        // Send Google Analytics Event
                        GoogleAnalyticsTracker.Instance.SendEvent("Profile Selection", device.DeviceName + " - Change profile", value.Id, 0);
                        
                        SimpleEventDispatcher.Fire(SimpleEventType.ProfileSwitched, null);
                        
                        // The placeholder is stored in selectedProfile but not activated, so the
                        // overall selection stays where it was.
                        if (value.Id != "Talrerio_OtherSlotProfileName")
                        {
                            MalcolmUtil.ClearLastEQPresetOption(device);
                            profileManager?.SetActiveProfileId(value.Id);
                            SelectedOverallProfile = selectedProfile;

                            bFW = false;
                            // LEDProfileIndex is a string holding a decimal number.
                            // Convert.ToUInt32 throws FormatException if it is not numeric.
                            var LightProfileIndex = (value as AvengerSWProfile).LEDProfileIndex;
                            if (!string.IsNullOrEmpty(LightProfileIndex) && LightingPageViewModel != null)
                            {
                                LightingMenuPage pg = LightingPageViewModel.GetLightingMenuPage();
                                if (pg != null)
                                {
                                    etLEDProfileIDs Profile = (etLEDProfileIDs)Convert.ToUInt32(LightProfileIndex);
                                    // An unsaved LED profile means the lighting is a custom preset
                                    // stored under the profile's own name. Any other value maps to
                                    // a named default preset.
                                    if (Profile == etLEDProfileIDs.TalrerioSoundBlasterConnectUnsaved)
                                    {
                                        pg.SetLightingProfile(((value as AvengerSWProfile).Name), LEDPresetType.Custom);                                        
                                    }
                                    else
                                    {
                                        string LightProfile = FWProfileUtil.GetLightingProfileString(Profile);
                                        pg.SetLightingProfile(LightProfile, LEDPresetType.Default);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the software manager reports a new active id. An id missing from ProfileList
        /// leaves selectedProfile null, so the overall selection falls to firmware or the
        /// placeholder.
        /// </summary>
        protected override void ActiveProfileChangedHandler(string Id)
        {
            selectedProfile = ProfileList.FirstOrDefault(p=>p.Id == Id);
            RaisePropertyChanged(() => SelectedProfile);
            UpdateSelectedOverallProfile();
        }

        /// <summary>
        /// Null is never stored, so bindings always see the last non-null profile.
        /// </summary>
        public virtual Profile SelectedOverallProfile
        {
            get
            {
                return selectedOverallProfile;
            }
            set
            {
                if (value!=null && value != selectedOverallProfile)
                {
                    selectedOverallProfile = value;
                    RaisePropertyChanged(() => SelectedOverallProfile);
                }
            }
        }

        /// <summary>
        /// Left empty on purpose, to override the base behaviour with no video path update.
        /// </summary>
        protected override void UpdateVideoPath()
        {
            //Do nothing
        }

        /// <summary>
        /// Save-as flow: prompt for a name and confirm any overwrite, let the lighting page veto,
        /// save pending edits, create the software profile, then save lighting under the same name
        /// with the new sub id. Each gate returns early when it fails.
        /// </summary>
        private void AddProfile_Click()
        {
            bool bCanProceedToSave = false;
            bool bIsOverwrite = false;
            string strProfileName = "";

            // A false return from the name prompt leaves bCanProceedToSave false, so nothing is
            // saved.
            if (MalcolmUtil.GetPresetSaveName(0, 0, nProfileNameMaxLen, MalcolmUtil.InvalidProfileNameChars, ref strProfileName))
            {
                // Only customized or default profiles count as a clash. A matching name on another
                // profile type is saved without any overwrite prompt.
                if (ProfileList.FirstOrDefault(p => p.Name == strProfileName && (p.Type == Profile.ProfileType.Customized || p.Type == Profile.ProfileType.Default)) != null)
                {
                    var resultOverwriteProfile = Utility.ShowMessageBox(MalcolmUtil.GetResourceString("resStrConfirmOverwriteProfile"), "Sound Blaster Connect 2", MessageBoxButton.YesNo);
                    if (resultOverwriteProfile == MessageBoxResult.Yes)
                    {
                        bCanProceedToSave = true;
                        bIsOverwrite = true;
                    }
                }
                else
                {
                    bCanProceedToSave = true;
                }
            }
            if (!bCanProceedToSave)
                return;

            bool IsReadyToSave = false;
            LightingMenuPage LightPage = null;

            if (LightingPageViewModel != null)
            {
                LightPage = LightingPageViewModel.GetLightingMenuPage();
                // If the lighting view model exists but has no menu page, or the page refuses the
                // name, the save stops here. Only a missing lighting view model skips this check.
                if (LightPage != null && LightPage.CanProceedToSaveProfile(strProfileName, 125u, bIsOverwrite))
                {
                    IsReadyToSave = true;
                }
            }
            else
            {
                IsReadyToSave = true;
            }
            if (!IsReadyToSave)
                return;

            // Default sub id passed to the lighting save, replaced by the new profile's
            // ProfileSubID when it is not empty. A non-numeric sub id throws in Convert.ToUInt32.
            uint uSubId = 0x3F;
            if (profileManager != null)
            {
                if(selectedProfile!=null && selectedProfile.Id != "Talrerio_OtherSlotProfileName")
                {
                    ((AvengerSWProfileManager)profileManager).SaveProfileIfDirty(selectedProfile as AvengerSWProfile);
                }
                if (LightPage != null)
                {
                    LightPage.SaveCurrentProfileIfDirty();
                }

                // The profile is stored under the name plus ".json", with the name also used as
                // the id and display name, and the generic personal short description.
                var newProfile = profileManager.SaveNewProfile(strProfileName + ".json", strProfileName, strProfileName,
                    Utility.GetResourceString("PersonalShortDiscription", ""), "", "", "", uint.MaxValue);

                if (!string.IsNullOrEmpty((newProfile as Platform.Profiles.FirmwareProfile.AvengerSWProfile).ProfileSubID))
                {
                    uSubId = Convert.ToUInt32((newProfile as Platform.Profiles.FirmwareProfile.AvengerSWProfile).ProfileSubID);
                }

                // Assigns the field directly, not through the SelectedProfile setter. This skips
                // the analytics event, the switch event and SetActiveProfileId for the new
                // profile.
                selectedProfile = newProfile;
                RaisePropertyChanged(() => SelectedProfile);
                SelectedOverallProfile = selectedProfile;
            }

            if(LightPage!=null)
            {
                // Runs even when profileManager is null; in that case it uses the default sub id.
                LightPage.SaveLightingProfile(strProfileName, 125u, uSubId, true);
            }
        }

        private ICommand onDeleteProfileButtonClickCommand;
        public ICommand OnDeleteProfileButtonClickCommand
        {
            get
            {
                // Created on first access and reused afterwards. The command parameter is the id
                // of the software profile to delete.
                return onDeleteProfileButtonClickCommand ??
                       (onDeleteProfileButtonClickCommand = new RelayCommand<string>(DeleteProfile_Click));
            }
        }

        /// <summary>
        /// The next selection is worked out before deletion, while the list positions are still
        /// valid. Example: with profiles [A, B, C] and B selected, deleting B selects C, while
        /// deleting C or an unselected profile leaves the selection unchanged.
        /// </summary>
        private void DeleteProfile_Click(string strProfileID)
        {
            Util.PrintDebug("DeleteProfile_Click, delete " + strProfileID);

            int nCurProIndex = -1;
            string strNewProfileID = "";
            string strProfileName = "";
            for (int i=0;i< ProfileList.Count;i++)
            {
                if (ProfileList[i].Id == strProfileID)
                {
                    nCurProIndex = i;
                    strProfileName = ProfileList[i].Name;
                    break;
                }
            }
            if (selectedProfile != null && selectedProfile.Id != "Talrerio_OtherSlotProfileName")
            {
                if (selectedProfile.Id == strProfileID)
                {
                    int nNextProIndex = nCurProIndex + 1;
                    if (nNextProIndex < ProfileList.Count)
                    {
                        strNewProfileID = ProfileList[nNextProIndex].Id;
                    }
                }
            }


            // Confirmation text built from the profile's display name. The name is empty if the id
            // was not found in the list.
            var titleResult = string.Format(MalcolmUtil.GetResourceString("resStrDeleteThisPresetName"), strProfileName);
            var result = Utility.ShowMessageBox(
                          titleResult,
                          "Sound Blaster Connect 2",
                          MessageBoxButton.YesNo
                          );

            if (result == MessageBoxResult.Yes)
            {
                if (profileManager != null)
                {
                    ((AvengerSWProfileManager)profileManager).DeleteProfile(strProfileID);
                }

                // Resets the EQ preset tied to this profile id, whether or not profileManager is
                // null.
                MalcolmUtil.RevertFactoryEQPreset(device, strProfileID);

                if(LightingPageViewModel!=null)
                {
                    LightingMenuPage pg = LightingPageViewModel.GetLightingMenuPage();
                    if(pg!=null)
                    {
                        // Lighting is deleted twice: once under the profile's own name, for custom
                        // presets, and once under the lighting preset string resolved for that
                        // name.
                        pg.DeleteProfile(strProfileName);
                        FWProfileUtil.ProfileInfo profileInfo = new FWProfileUtil.ProfileInfo();
                        FWProfileUtil.GetSBConV2ProfileID(device.DeviceName, strProfileName, ref profileInfo);
                        string LightProfile = FWProfileUtil.GetLightingProfileString((etLEDProfileIDs)profileInfo.LEDProfileIndex);
                        pg.DeleteProfile(LightProfile);
                    }
                }
                
                if (!string.IsNullOrEmpty(strNewProfileID))
                {
                    // Goes through the full setter, so the next profile is activated on the device
                    // and its lighting is applied.
                    SelectedProfile = ProfileList.FirstOrDefault(p => p.Id == strNewProfileID);
                    RaisePropertyChanged(() => SelectedProfile);
                    UpdateSelectedOverallProfile();
                }
            }
        }

        private ICommand onInstallToFWButtonClickCommand;
        public ICommand OnInstallToFWButtonClickCommand
        {
            get
            {
                return onInstallToFWButtonClickCommand ??
                       (onInstallToFWButtonClickCommand = new RelayCommand<string>(InstallToFW_Click));
            }
        }

        /// <summary>
        /// Remembers the chosen software profile id and opens a menu with one entry per firmware
        /// slot. Entries map to slot indices 0 through 3.
        /// </summary>
        private void InstallToFW_Click(string strProfileID)
        {
            Util.PrintDebug("InstallToFW_Click, install " + strProfileID);
            if (FWProfileManager != null)
            {
                strProfileIDToFW = strProfileID;

                ContextMenu MenuSlotOptions = new ContextMenu();
                MenuItem MenuItemSlotSaveAs1 = new MenuItem();
                MenuItem MenuItemSlotSaveAs2 = new MenuItem();
                MenuItem MenuItemSlotSaveAs3 = new MenuItem();
                MenuItem MenuItemSlotSaveAs4 = new MenuItem();

                MenuItemSlotSaveAs1.Click += (sender, e) => menuItemSaveToSlot_Click(sender, e, 0u);
                MenuItemSlotSaveAs2.Click += (sender, e) => menuItemSaveToSlot_Click(sender, e, 1u);
                MenuItemSlotSaveAs3.Click += (sender, e) => menuItemSaveToSlot_Click(sender, e, 2u);
                MenuItemSlotSaveAs4.Click += (sender, e) => menuItemSaveToSlot_Click(sender, e, 3u);


                MenuItemSlotSaveAs1.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle"); 
                MenuItemSlotSaveAs2.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle"); 
                MenuItemSlotSaveAs3.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle"); 
                MenuItemSlotSaveAs4.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle"); 


                // Headers are filled only when the list holds at least four entries; otherwise the
                // four entries are shown without text. An empty slot name gives "save to slot"
                // text, and a named slot gives "install and replace" text with that name.
                if (FWProfileList.Count >= 4)
                {
                    if (string.IsNullOrEmpty((FWProfileList[0] as AvengerFWProfile).Name))
                    {
                        MenuItemSlotSaveAs1.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot1");
                    }
                    else
                    {
                        MenuItemSlotSaveAs1.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), (FWProfileList[0] as AvengerFWProfile).Name);
                    }

                    if (string.IsNullOrEmpty((FWProfileList[1] as AvengerFWProfile).Name))
                    {
                        MenuItemSlotSaveAs2.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot2");
                    }
                    else
                    {
                        MenuItemSlotSaveAs2.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), (FWProfileList[1] as AvengerFWProfile).Name);
                    }

                    if (string.IsNullOrEmpty((FWProfileList[2] as AvengerFWProfile).Name))
                    {
                        MenuItemSlotSaveAs3.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot3");
                    }
                    else
                    {
                        MenuItemSlotSaveAs3.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), (FWProfileList[2] as AvengerFWProfile).Name);
                    }

                    if (string.IsNullOrEmpty((FWProfileList[3] as AvengerFWProfile).Name))
                    {
                        MenuItemSlotSaveAs4.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot4");
                    }
                    else
                    {
                        MenuItemSlotSaveAs4.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), (FWProfileList[3] as AvengerFWProfile).Name);
                    }
                }

                MenuSlotOptions.Items.Add(MenuItemSlotSaveAs1);
                MenuSlotOptions.Items.Add(MenuItemSlotSaveAs2);
                MenuSlotOptions.Items.Add(MenuItemSlotSaveAs3);
                MenuSlotOptions.Items.Add(MenuItemSlotSaveAs4);
                // Opening the menu returns at once; the chosen entry later calls InstallToFirmware
                // through menuItemSaveToSlot_Click.
                MenuSlotOptions.IsOpen = true;
            }
        }

        private void menuItemSaveToSlot_Click(object sender, RoutedEventArgs e, uint nEnumedSlotIndex)
        {
            InstallToFirmware(nEnumedSlotIndex);
        }

        /// <summary>
        /// Writes the remembered software profile to a device slot, then copies its lighting to the
        /// same slot. The slot index passed in is zero-based and the manager receives it plus one,
        /// so the first menu entry, 0, installs to slot 1.
        /// </summary>
        private void InstallToFirmware(uint ASlotIndex)
        {
            if (profileManager == null)
                return;

            bool bSame = false;
            // force to save current profile if dirty.
            if (selectedProfile != null && selectedProfile.Id == strProfileIDToFW)
            {
                bSame = true;
                ((AvengerSWProfileManager)profileManager).SaveProfileIfDirty(selectedProfile as AvengerSWProfile);
            }

            uint uSlotIndex = ASlotIndex + 1;
            (profileManager as AvengerSWProfileManager).InstallToFirmware(strProfileIDToFW, uSlotIndex, false);

            var profile = ProfileList.FirstOrDefault(p => p.Id == strProfileIDToFW);
            if (profile != null)
            {
                var LightProfileIndex = (profile as AvengerSWProfile).LEDProfileIndex;
                if (!string.IsNullOrEmpty(LightProfileIndex) && LightingPageViewModel != null)
                {
                    LightingMenuPage pg = LightingPageViewModel.GetLightingMenuPage();
                    if (pg != null)
                    {
                        // Pending lighting edits are likewise saved only for the currently
                        // selected profile.
                        if (bSame)
                        {
                            pg.SaveCurrentProfileIfDirty();
                        }

                        etLEDProfileIDs Profile = (etLEDProfileIDs)Convert.ToUInt32(LightProfileIndex);
                        // Same preset choice as the SelectedProfile setter, using the name for
                        // unsaved lighting and the default preset string otherwise, but written to
                        // the chosen slot.
                        if(Profile == etLEDProfileIDs.TalrerioSoundBlasterConnectUnsaved)
                        {
                            pg.SaveLightingProfileToSomeSlot(uSlotIndex, ((profile as AvengerSWProfile).Name), LEDPresetType.Custom);
                        }
                        else
                        {
                            string LightProfile = FWProfileUtil.GetLightingProfileString(Profile);
                            pg.SaveLightingProfileToSomeSlot(uSlotIndex, LightProfile, LEDPresetType.Default);
                        }
                    }
                }
            }

            // Cleared after each install attempt, including when the profile was not found in
            // ProfileList.
            strProfileIDToFW = "";
        }

        private ICommand onDeleteFWSlotButtonClickCommand;
        public ICommand OnDeleteFWSlotButtonClickCommand
        {
            get
            {
                return onDeleteFWSlotButtonClickCommand ??
                       (onDeleteFWSlotButtonClickCommand = new RelayCommand<uint>(DeleteFWSlot_Click));
            }
        }

        /// <summary>
        /// The active slot is read before deletion, because deleting may change what the device
        /// reports. Only when the deleted slot was the active one does the device move to another
        /// slot.
        /// </summary>
        private void DeleteFWSlot_Click(uint nFWSlotProfileIndex)
        {
            if (FWProfileManager != null)
            {
                uint curActiveID = FWProfileManager.GetCurrentActiveProfileIndex();

                FWProfileManager.DeleteFirmwareSlot(nFWSlotProfileIndex);

                if (curActiveID == nFWSlotProfileIndex)
                {
                    //Get next avaible slot index
                    uint ulNextSlotIndex = GetNextVisibleSlot(curActiveID);
                    FWProfileManager?.SetActiveFWProfileIndex(ulNextSlotIndex);
                }
            }
        }

        /// <summary>
        /// Walks FWProfileList as a ring, starting at position nActiveID modulo the list count. It
        /// returns the slot index of the first entry that is neither emptied nor the active slot,
        /// or the scratch slot if none qualifies. Example: four entries and nActiveID 1 check
        /// positions 1, 2, 3 and 0 in that order.
        /// </summary>
        private uint GetNextVisibleSlot(uint nActiveID)
        {
            uint ulSlotIndex = nActiveID + 1;

            int ulIndex = (int)(nActiveID % FWProfileList.Count);
            /* Find next slot match the precondition:	
            *   1, Don't exceed the valid range 
            *   2, IDs are not in deleted list 
            *   3, not duplicated id 
            */
            int nTotal = 0;
            bool bFound = false;
            for (; nTotal < FWProfileList.Count; nTotal++)
            {
                AvengerFWProfile p = FWProfileList[ulIndex] as AvengerFWProfile;
                if ((p.Id != "Talrerio_DeleteSlotProfileName") && p.nFWSlotProfileIndex != nActiveID)
                {
                    ulSlotIndex = p.nFWSlotProfileIndex;
                    bFound = true;
                    break;
                }
                // Wraps around so each entry is checked exactly once within the Count iterations.
                ulIndex = (ulIndex + 1) % FWProfileList.Count;
            }

            if (!bFound)
            {
                // No usable slot was found in a full pass, so the device is pointed at the scratch
                // slot.
                ulSlotIndex = nScratchSlotProfileIndex;
            }

            return ulSlotIndex;
        }
    }
}
