/*
 * Presents a device's audio profiles as one sorted list and keeps a headphone selection and a
 * speaker selection next to the active profile. The constructor gets the device's profile manager,
 * builds the list, and subscribes to the manager's events and to speaker-configuration changes, so
 * outside changes either rebuild the list or reselect a profile. Choosing a profile goes through
 * the SelectedProfile setter. That setter saves the outgoing profile when sync is on, makes the
 * new profile active in the manager, then mirrors the choice into the headphone and speaker
 * selections, which are stored per device in user settings. Context-menu commands create,
 * duplicate, import, export, rename, revert and delete profiles through the manager and then
 * rebuild the list.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;


namespace ZalnoBex.UI.Framework.CMDViewModels.SBX
{
    /// <summary>
    /// Base view model for the profile page. Subclasses can override the image key prefixes,
    /// InitAEPageViewModel, InitFeature, GetOutputMode, GetProfileNames and
    /// UpdateHpSpSelectedPreset.
    /// </summary>
    public class BaseSBXPageViewModel : ViewModels.ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Mirror of selectedProfile for the name list. Each path that changes selectedProfile
        /// recomputes it with GetSelectedIdNamePair.
        /// </summary>
        private IdNamePair selectedIdNamePair;
        /// <summary>
        /// The profile remembered for headphone output. InitHPSPSelectedProfile falls back to
        /// selectedProfile when no stored id matches.
        /// </summary>
        protected AudioProfile selectedHPProfile;
        protected AudioProfile selectedSPProfile;

        /// <summary>
        /// Stays null when the constructor receives a null device. Calls without the ?. operator
        /// assume it is set.
        /// </summary>
        protected AudioProfileManager profileManager;
        protected AudioProfile selectedProfile;
        /// <summary>
        /// Non-factory profiles, sorted by name and then by Id.
        /// </summary>
        protected List<AudioProfile> UserProfileList;
        /// <summary>
        /// Factory profiles, sorted by Order and then by Id.
        /// </summary>
        protected List<AudioProfile> FactoryProfileList;
        /// <summary>
        /// Users first, then factory profiles. This list is handed to the create/rename dialog and
        /// becomes the source of ProfileList.
        /// </summary>
        protected List<AudioProfile> CombineProfileList;
        protected AudioProfile focusedProfile;
        /// <summary>
        /// Subscribed in InitFeature. Its change event drives OnSpeakerConfigFeatureChange.
        /// </summary>
        protected AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;

        /// <summary>
        /// Replaced by a new collection on every rebuild, never edited in place, so bindings rely
        /// on the PropertyChanged raised in GetProfileNames.
        /// </summary>
        public ObservableCollection<AudioProfile> ProfileList { get; set; }

        public BaseAcousticEnginePageViewModel AcousticEnginePageViewModel { get; set; }

        public RelayCommand ProfileMoreButtonCommand { get; set; }

        public ViewModels.RelayCommand PopUpInfoCommand { get; set; }

        public RelayCommand ProfileAddButtonCommand { get; set; }

        /// <summary>
        /// Built from ProfileList in the same order, so an index in this list is also an index in
        /// ProfileList. The SelectedIdNamePair setter depends on that.
        /// </summary>
        public List<IdNamePair> ProfileIdNamePair => profileIdNamePair;

        public RelayCommand ProfileDuplicateButtonCommand { get; set; }

        public RelayCommand ProfileMatchOutputBtnCommand { get; set; }

        public AudioProfile SelectedProfile
        {
            get => selectedProfile;
            set
            {
                // Null and the already-selected instance are ignored, so setting the same profile
                // again has no side effects.
                if (value != null && (value != selectedProfile))
                {
                    // With sync on, both Settings entries of the outgoing profile take the
                    // acoustic engine page's enabled state and are saved before the switch.
                    if (isSyncSPHP)
                    {
                        selectedProfile.Settings[0].SBXMaster.Enable = AcousticEnginePageViewModel.IsEnabled;
                        selectedProfile.Settings[1].SBXMaster.Enable = AcousticEnginePageViewModel.IsEnabled;

                        profileManager?.SaveProfile(selectedProfile);
                    }

                    selectedProfile = value;

                    var profileType = SelectedProfile.Type;
                    // Factory profiles report the English string for their Id, and every other
                    // type reports the fixed text "Personal".
                    string profileName = profileType == ProfileType.FACTORY ? Utility.GetEnglishString(selectedProfile.Id, string.Empty) : "Personal";
                    GoogleAnalyticsTracker.Instance.SendEvent("BlasterX Experience", "Preset Selection", profileName, 0);
                    SimpleEventDispatcher.Fire(SimpleEventType.CommittableEvent);
                    // The false argument is passed through to the manager. If the manager answers
                    // with ActiveProfileChangedHandler, that handler assigns the field rather than
                    // this property, so this setter does not run again.
                    profileManager?.SetActiveProfileId(value.Id, false);
                    
                    RaisePropertyChanged(() => SelectedProfile);
                    // Recomputed after the field changes, because GetSelectedIdNamePair looks up
                    // SelectedProfile.Id.
                    selectedIdNamePair = GetSelectedIdNamePair();
                    RaisePropertyChanged(() => SelectedIdNamePair);

                    // Pushes the new choice into the headphone and speaker selections, according
                    // to the sync flag and the output mode.
                    UpdateHpSpSelectedPreset();
                }
            }
        }

        /// <summary>
        /// Maps a chosen id/name pair back to its profile by position. For example, with pairs [A,
        /// B, C], choosing B finds index 1 and selects ProfileList[1].
        /// </summary>
        public IdNamePair SelectedIdNamePair
        {
            get => selectedIdNamePair;
            set
            {
                if (value != selectedIdNamePair && value != null)
                {
                    selectedIdNamePair = value;

                    var selectedIndex = ProfileIdNamePair.FindIndex(p => p.Id == selectedIdNamePair.Id);
                    if (selectedIndex < 0)
                    {
                        // A missing id is only logged here.
                        Logger.Info("Cannot find selectedIdNamePair in profile list.");
                    }

                    // Assigns through the property, so saving, analytics, activation and the HP/SP
                    // update all run.
                    SelectedProfile = ProfileList[selectedIndex];
                    RaisePropertyChanged(() => SelectedProfile);
                    RaisePropertyChanged(() => SelectedIdNamePair);
                }
            }
        }

        /// <summary>
        /// Tracks the profile that has focus in the view. Changing it only raises a notification
        /// and is not stored or sent to the manager.
        /// </summary>
        public AudioProfile FocusedProfile
        {
            get => focusedProfile;
            set
            {
                if (value != null && (value != focusedProfile))
                {
                    focusedProfile = value;
                    RaisePropertyChanged(() => FocusedProfile);
                }
            }
        }

        /// <summary>
        /// Image resource keys are built as prefix plus profile Id. The "Personal" variants below
        /// are the fallback images for profiles without their own image.
        /// </summary>
        public virtual string LIMGPREFIX => "ImageLargeProfileAE9";

        public virtual string SIMGPREFIX => "ImageSmallProfileAE9";

        public virtual string LIMGNEWPROFILE => LIMGPREFIX + "Personal";

        public virtual string SIMGNEWPROFILE => SIMGPREFIX + "Personal";

       
        public virtual ViewModels.FeatureGroup.Feature SBXMasterFeature { get; set; }

        /// <summary>
        /// True when no feature is assigned, so the page counts as available by default.
        /// </summary>
        public bool IsSBXAvailable => (SBXMasterFeature == null)|| SBXMasterFeature.Available;

        /// <summary>
        /// Has no setter, so it stays null unless a subclass overrides it.
        /// </summary>
        public virtual string SBXDisabledInfo { get;}
        /// <summary>
        /// Defaults to true. The constructor overwrites it from product settings, which store the
        /// opposite "unsynced" flag.
        /// </summary>
        protected bool isSyncSPHP = true;
        public bool IsSyncSPHP {
            get => isSyncSPHP;
            set {
                if (isSyncSPHP != value)
                {
                    isSyncSPHP = value;
                    RaisePropertyChanged(() => IsSyncSPHP);
                    // Settings store the negated value. For example, turning sync off writes true
                    // as the unsynced flag.
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetIsUnSynSPHPProfile(!isSyncSPHP);
                    // Turning sync on makes both selections equal to selectedProfile. Turning it
                    // off keeps whichever selection does not match the current output.
                    UpdateHpSpSelectedPreset();
                    }
            }
        }
        public AudioProfile SelectedHPProfile {
            get => selectedHPProfile;
            set
            {
                if (selectedHPProfile != value)
                {
                    Logger.Info($"SelectedHPProfile changed, valueId = {value?.Id}");
                    // Null falls back to the active profile. The resulting Id is then written to
                    // product settings.
                    selectedHPProfile = value ?? selectedProfile;
                    RaisePropertyChanged(() => SelectedHPProfile);
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetHPSelectedProfileId(selectedHPProfile.Id);
                }
            }
        }
        public AudioProfile SelectedSPProfile {
            get => selectedSPProfile;
            set { 
                if (selectedSPProfile != value)
                    {
                    Logger.Info($"SelectedSPProfile changed, valueId = {value?.Id}");
                    // Null falls back to the active profile, the same way as the headphone
                    // selection.
                    selectedSPProfile = value ?? selectedProfile;
                    RaisePropertyChanged(() => SelectedSPProfile);
                    UserManager.Instance.GetProductSettings(device.DeviceName).SetSPSelectedProfileId(selectedSPProfile.Id);
                }

            }
        }

        protected bool isHeadphone;
        /// <summary>
        /// Set by GetOutputMode from the speaker configuration. IsSpeakerMode is derived from it,
        /// so both notifications are raised.
        /// </summary>
        public virtual bool IsHeadphone {
            get => isHeadphone;
            set {
                if (isHeadphone != value)
                {
                    isHeadphone = value;
                    RaisePropertyChanged(() => IsHeadphone);
                    RaisePropertyChanged(() => IsSpeakerMode);
                }
            }
        }

        public virtual bool IsX3HPLineOut { get; set; }

        /// <summary>
        /// readonly
        /// </summary>
        public virtual bool IsSpeakerMode => !IsHeadphone;
        protected List<IdNamePair> profileIdNamePair = new List<IdNamePair>();

        /// <summary>
        /// Order matters. The manager and the active profile must exist before BuildProfileList,
        /// which looks up the active profile's pair and the HP/SP selections. With a null device,
        /// no field, list or command is initialized.
        /// </summary>
        public BaseSBXPageViewModel(Device device) : base(device)
        {
            if (device != null)
            {
                profileManager = ProfileManagerPool.Instance.GetAudioProfileManager(device, null);
                // Cast because the manager returns a general profile type.
                selectedProfile = (AudioProfile)profileManager.GetActiveProfile();
                focusedProfile = selectedProfile;
                BuildProfileList();

                // Subscribes only after the first build, so the handlers always find a populated
                // ProfileList.
                profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
                profileManager.ProfileListChangedHandler += ProfileListChangedHandler;

                InitAEPageViewModel();
                ProfileMoreButtonCommand = new RelayCommand(ProfileMoreButton);
                PopUpInfoCommand = new ViewModels.RelayCommand(PopUpInfoAction);
                ProfileAddButtonCommand = new RelayCommand(ProfileAddButton);
                // Assigns the field directly, so the stored value is not written back and
                // UpdateHpSpSelectedPreset does not run.
                isSyncSPHP = !UserManager.Instance.GetProductSettings(device.DeviceName).GetIsUnSynSPHPProfile();
                // Reads the current speaker configuration, which sets isHeadphone before any
                // output-change event arrives.
                InitFeature();
                ProfileDuplicateButtonCommand = new RelayCommand(ProfileDuplicate);
                ProfileMatchOutputBtnCommand = new RelayCommand(ProfileMatchOutput);

            }
        }
        protected virtual void InitAEPageViewModel()
        {
            // If need diff BaseAcousticEnginePageViewModel, need child class override it
            AcousticEnginePageViewModel = new BaseAcousticEnginePageViewModel(device);
        }

        /// <summary>
        /// Fetches a fresh profile list from the manager and resets the three sorted lists.
        /// GetProfileNames then replaces this temporary ProfileList with the sorted, combined one.
        /// </summary>
        private void BuildProfileList()
        {
            ProfileList = new ObservableCollection<AudioProfile>(profileManager?.GetProfileList()?.Cast<AudioProfile>().ToList());

            UserProfileList = new List<AudioProfile>();
            FactoryProfileList = new List<AudioProfile>();
            CombineProfileList = new List<AudioProfile>();

            GetProfileNames();
        }

        /// <summary>
        /// Also runs when the UI language changes, which is why it clears the lists first. For each
        /// profile it sets names and images, then sorts, combines, rebuilds the pairs, raises
        /// notifications and re-resolves the HP/SP selections.
        /// </summary>
        protected virtual void GetProfileNames()
        {
            FactoryProfileList.Clear(); 
            UserProfileList.Clear();
            CombineProfileList.Clear();

            foreach (var iter in ProfileList)
            {
                if (iter.Type != ProfileType.FACTORY)
                {
                    // A non-factory profile without a creator name gets the localized default
                    // creator name.
                    if (string.IsNullOrEmpty(iter.CreatorName))
                        iter.CreatorName = Utility.GetLocalizedValue("resStrProfilePersonal");
                    UserProfileList.Add(iter);
                }
                else
                {
                    // A factory profile takes its display name from localization, keyed by its Id.
                    // When no localized value exists, the Id itself becomes the name.
                    var localizedName = Utility.GetLocalizedValue(iter.Id);
                    iter.Name = string.IsNullOrEmpty(localizedName) ? iter.Id : localizedName;
                    FactoryProfileList.Add(iter);
                }


                // Image resolution order: first a resource keyed by prefix plus Id, then the
                // profile's own value, then the new-profile default. For example, a custom profile
                // with no matching resource and an empty ImageSmall ends up with the resource
                // named SIMGPREFIX + "Personal".
                var tempSmall = Utility.GetResourceString(SIMGPREFIX + iter.Id);
                iter.ImageSmall = string.IsNullOrEmpty(tempSmall) ? iter.ImageSmall : tempSmall;
                iter.ImageSmall = string.IsNullOrEmpty(iter.ImageSmall) ? Utility.GetResourceString(SIMGNEWPROFILE) : iter.ImageSmall;


                var tempLarge = Utility.GetResourceString(LIMGPREFIX + iter.Id);
                iter.ImageLarge = string.IsNullOrEmpty(tempLarge) ? iter.ImageLarge : tempLarge;
                iter.ImageLarge = string.IsNullOrEmpty(iter.ImageLarge) ? Utility.GetResourceString(LIMGNEWPROFILE) : iter.ImageLarge;
            }

            SortProfileList_Alphabetical();
            SortProfileList();

            // Users come first. For example, users [Bass, Game] and factory [F1 (Order 1), F2
            // (Order 2)] give ProfileList [Bass, Game, F1, F2].
            CombineProfileList.AddRange(UserProfileList);
            CombineProfileList.AddRange(FactoryProfileList);
            ProfileList = new ObservableCollection<AudioProfile>(CombineProfileList);

            // Rebuilt in ProfileList order so that indices in the two lists match.
            profileIdNamePair = ProfileList.Select(c => new IdNamePair { Id = c.Id, Name = c.Name }).ToList();

            RaisePropertyChanged(() => ProfileList);
            RaisePropertyChanged(() => ProfileIdNamePair);

            // Assigns the field directly, so the SelectedIdNamePair setter and its side effects do
            // not run.
            selectedIdNamePair = GetSelectedIdNamePair();
            RaisePropertyChanged(() => SelectedIdNamePair);
            RaisePropertyChanged(() => SelectedProfile);
            // Re-resolves the HP/SP selections by Id against the rebuilt list.
            InitHPSPSelectedProfile();
        }

        protected void SortProfileList_Alphabetical()
        {
            // String.CompareTo compares names by the current culture. Equal names are ordered by
            // Id, so the result does not depend on the input order when Ids differ.
            UserProfileList.Sort((a, b) =>
            {
                int compareResult = a.Name.CompareTo(b.Name);
                if (compareResult != 0)
                    return compareResult;
                return a.Id.CompareTo(b.Id);
            });
        }
        protected void SortProfileList()
        {
            // Factory profiles follow their numeric Order. Equal Orders are ordered by Id.
            FactoryProfileList.Sort((a, b) =>
            {
                int compareResult = a.Order.CompareTo(b.Order);
                if (compareResult != 0)
                    return compareResult;
                return a.Id.CompareTo(b.Id);
            });
        }
        
         /// <summary>
         /// Called by the manager when the active profile changes. It assigns the field directly,
         /// so nothing is saved, no analytics event is sent and the manager is not called back.
         /// SelectedProfile is raised only when the Id exists in ProfileList.
         /// </summary>
         void ActiveProfileChangedHandler(string Id)
        {
            selectedProfile = ProfileList.FirstOrDefault(p => p.Id == Id);
            
            if (selectedProfile != null)
            {
                RaisePropertyChanged(() => SelectedProfile);
            }

            selectedIdNamePair = GetSelectedIdNamePair();
            RaisePropertyChanged(() => SelectedIdNamePair);

            UpdateHpSpSelectedPreset();
        }

        /// <summary>
        /// Any list change reported by the manager causes a full rebuild, including re-sorting and
        /// re-resolving the HP/SP selections.
        /// </summary>
        void ProfileListChangedHandler()
        {
            BuildProfileList();
        }

        /// <summary>
        /// Builds a new context menu on each click. Factory profiles get Revert, CUSTOM profiles
        /// get Delete and Rename, and every profile gets Export.
        /// </summary>
        void ProfileMoreButton()
        {
            var selected = selectedProfile;

            ContextMenu cmenu = new ContextMenu();
            cmenu.Style = Utility.GetResource<Style>("SBC2Style_ContextMenu");

            if (selected.Type.Equals(ProfileType.FACTORY))
            {
                System.Windows.Controls.MenuItem revertMenuItem = new System.Windows.Controls.MenuItem();
                revertMenuItem.Header = Utility.GetLocalizedValue("resRevert");
                revertMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                revertMenuItem.Click += RevertProfile;
                cmenu.Items.Add(revertMenuItem);

            }
            else if (selected.Type.Equals(ProfileType.CUSTOM))
            {
                System.Windows.Controls.MenuItem deleteMenuItem = new System.Windows.Controls.MenuItem();
                deleteMenuItem.Header = Utility.GetLocalizedValue("resStrDelete");
                deleteMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                deleteMenuItem.Click += DeleteProfile;
                cmenu.Items.Add(deleteMenuItem);

                System.Windows.Controls.MenuItem renameMenuItem = new System.Windows.Controls.MenuItem();
                renameMenuItem.Header = Utility.GetLocalizedValue("resStrRename");
                renameMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                renameMenuItem.Click += RenameProfile;
                cmenu.Items.Add(renameMenuItem);

            }

            System.Windows.Controls.MenuItem exportMenuItem = new System.Windows.Controls.MenuItem();
            exportMenuItem.Header = Utility.GetLocalizedValue("resStrExPortProfile");
            exportMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
            exportMenuItem.Click += ExportProfile;
            cmenu.Items.Add(exportMenuItem);


            cmenu.IsOpen = true;
        }

        /// <summary>
        /// Proposes a unique default name and lets the user edit it in a dialog. It then saves the
        /// manager's base profile under that name with the default large image and rebuilds the
        /// list.
        /// </summary>
        void CreatNewProfile(object sender, RoutedEventArgs e)
        {
            string imgLarge = LIMGNEWPROFILE;
            string creatorName = Utility.GetLocalizedValue("resNewProfile");
            // For example, if non-factory profiles named "X" and "X 1" exist, the suggestion
            // becomes "X 2".
            CreateNewProfileName(ref creatorName);
            // The edited name comes back through the ref argument. A false result means the user
            // did not create the profile, so nothing is saved.
            var hasCreated = Utility.CreateRenameProfilePreset(true, "resStrAddNew", "resEnterProfileName", ref creatorName, CombineProfileList, null, null, null);

            if (!hasCreated)
                return;

            var newProfile = profileManager.GetBaseProfile();

            profileManager.SaveNewProfile(creatorName, string.Empty, imgLarge, newProfile);

            BuildProfileList();

            RaisePropertyChanged(() => ProfileList);
            RaisePropertyChanged(() => ProfileIdNamePair);
        }
        /// <summary>
        /// Tries the base name first, then the base name plus " 1", " 2" and so on. Each candidate
        /// is compared case-insensitively against non-factory profiles only, so a factory profile's
        /// name can be reused. The first free candidate is written back through ref.
        /// </summary>
        private void CreateNewProfileName(ref string profileName)
        {
            bool profileExist = false;
            int profileNameIndex = 0;
            do
            {
                string candidateName = profileName;

                if (profileNameIndex > 0)
                {
                    candidateName = profileName + " " + profileNameIndex;
                }

                profileExist = false;
                foreach (AudioProfile profile in ProfileList)
                {
                    if (profile.Name.ToLower() == candidateName.ToLower() && profile.Type != ProfileType.FACTORY)
                    {
                        profileExist = true;
                        // Moves to the next numbered candidate and restarts the scan over the
                        // whole list.
                        profileNameIndex++;
                        break;
                    }
                }

                if (!profileExist)
                    profileName = candidateName;

            } while (profileExist);
        }

        /// <summary>
        /// Asks for confirmation, deletes the selected profile, then takes whatever profile the
        /// manager reports as active. HP/SP selections that pointed at the deleted Id fall back to
        /// that profile. These are field assignments, so the stored ids in product settings are not
        /// changed here.
        /// </summary>
        void DeleteProfile(object sender, RoutedEventArgs e)
        {
            var result = Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue("resDeletProfileWarning"), Utility.GetLocalizedValue("resStrDelete"), Utility.GetLocalizedValue("resStrDelete"), MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.Cancel)
                return;

            var profile = selectedProfile;
            profileManager.DeleteProfile(profile.Id);

            selectedProfile = (AudioProfile)profileManager.GetActiveProfile();
            RaisePropertyChanged(() => SelectedProfile);
            selectedIdNamePair = GetSelectedIdNamePair();
            RaisePropertyChanged(() => SelectedIdNamePair);

            if (selectedSPProfile.Id == profile.Id || selectedSPProfile == null)
            {
                selectedSPProfile = selectedProfile;
                RaisePropertyChanged(() => SelectedSPProfile);
            }

            if (selectedHPProfile.Id == profile.Id || selectedHPProfile == null)
            {
                selectedHPProfile = selectedProfile;
                RaisePropertyChanged(() => SelectedHPProfile);
            }
        }

        /// <summary>
        /// Asks for confirmation, then has the manager revert the selected profile. It rereads the
        /// active profile and resets the acoustic engine page's remembered states so they match the
        /// reverted values.
        /// </summary>
        void RevertProfile(object sender, RoutedEventArgs e)
        {
            var result = Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue("resReverProfileWarning"), Utility.GetLocalizedValue("resConfirm"), Utility.GetLocalizedValue("resRevert"), MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.Cancel)
                return;

            var profile = selectedProfile;
            profileManager.RevertProfile(profile.Id, false);

            selectedProfile = (AudioProfile)profileManager.GetActiveProfile();

            RaisePropertyChanged(() => SelectedProfile);
            selectedIdNamePair = GetSelectedIdNamePair();
            RaisePropertyChanged(() => SelectedIdNamePair);
            AcousticEnginePageViewModel.ResetLastStates();
        }

        /// <summary>
        /// Opens the rename dialog with the current name. Only a changed name is applied, both to
        /// the in-memory profile and, along with the profile's other info, to the manager.
        /// </summary>
        void RenameProfile(object sender, RoutedEventArgs e)
        {
            string creatorName = selectedProfile.Name;
            var hasCreated = Utility.CreateRenameProfilePreset(true, "resStrRename", "resRenameProfile", ref creatorName, CombineProfileList, null, null, null);

            if (!hasCreated)
                return;

            if (creatorName != selectedProfile.Name)
            {
                SelectedProfile.Name = creatorName;
                profileManager.UpdateProfileInfo(SelectedProfile.Id, SelectedProfile.ImageSmall, SelectedProfile.ImageLarge, SelectedProfile.Name, SelectedProfile.DescriptionShort, SelectedProfile.DescriptionLong);

                RaisePropertyChanged(() => SelectedProfile);
                selectedIdNamePair = GetSelectedIdNamePair();
                RaisePropertyChanged(() => SelectedIdNamePair);
            }
        }

        /// <summary>
        /// Rebinds the profile manager to the device after its selected endpoints change. A missing
        /// manager is only logged.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            Logger.Debug("SBXPageViewModel OnSelectedEndpointsChanged start");
            profileManager?.SetDevice(device);
            if (profileManager == null)
            {
                Logger.Info("profileManager is null.");
            }
            
            Logger.Debug("SBXPageViewModel OnSelectedEndpointsChanged done");
        }

        /// <summary>
        /// Re-localizes profile names and the pair list, then reselects the pair for the active
        /// profile.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            GetProfileNames();
            selectedIdNamePair = GetSelectedIdNamePair();
            RaisePropertyChanged(() => SelectedIdNamePair);
        }

        /// <summary>
        /// The command parameter picks the message: "SBX" shows the lock info, "AE" shows five
        /// localized feature texts separated by blank lines. Any other value does nothing.
        /// </summary>
        private void PopUpInfoAction(object parameters)
        {

            switch (parameters as string)
            {
                case "SBX":
                    Utility.ShowMessageBox(Utility.GetLocalizedValue("resSBXLockInfo"), Utility.GetLocalizedValue("resLockInfoBoxTitle"), MessageBoxButton.OK);
                    break;
                case "AE":
                    string msg = Utility.GetLocalizedValue("resSurroundEX");
                    msg += "\n\n";
                    msg += Utility.GetLocalizedValue("resCrystalizerEX");
                    msg += "\n\n";
                    msg += Utility.GetLocalizedValue("resBassEX");
                    msg += "\n\n";
                    msg += Utility.GetLocalizedValue("resSVMEX");
                    msg += "\n\n";
                    msg += Utility.GetLocalizedValue("resDialogPEX");
                    msg += "\n";

                    Utility.ShowMessageBox(msg, Utility.GetLocalizedValue("resStrAcousticEngine"), MessageBoxButton.OK);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens a context menu with two items, Add New and Import.
        /// </summary>
        private void ProfileAddButton()
        {
            var selected = selectedProfile;
            ContextMenu cmenu = new ContextMenu();

            cmenu.Style = Utility.GetResource<Style>("SBC2Style_ContextMenu");

            System.Windows.Controls.MenuItem addNewMenuItem = new System.Windows.Controls.MenuItem();
            addNewMenuItem.Header = Utility.GetLocalizedValue("resStrAddNew");
            addNewMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
            addNewMenuItem.Click += CreatNewProfile;
            cmenu.Items.Add(addNewMenuItem);

            System.Windows.Controls.MenuItem importMenuItem = new System.Windows.Controls.MenuItem();
            importMenuItem.Header = Utility.GetLocalizedValue("resStrImport");
            importMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
            importMenuItem.Click += ImportProfile;
            cmenu.Items.Add(importMenuItem);
            cmenu.IsOpen = true;
        }

        /// <summary>
        /// Copies the selected profile's file to the chosen path, overwriting any existing file. It
        /// then reads the copy back, marks it CUSTOM with a new Guid Id, names it after the file
        /// name without its extension, gives it the default images and saves it through the
        /// manager.
        /// </summary>
        void ExportProfile(object sender, RoutedEventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Title = Utility.GetLocalizedValue("resStrExPortProfile");
            fileDialog.DefaultExt = Constants.DEFAULTFILEEXT;
            fileDialog.Filter = Constants.FILEFILTER;
            fileDialog.RestoreDirectory = true;
            fileDialog.FileName = selectedProfile.Name;

            var result = fileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed.
            if (result == true && !string.IsNullOrWhiteSpace(fileDialog.FileName))
            {
                File.Copy(selectedProfile.FilePath, fileDialog.FileName, true);
                // reset preset base info
                AudioProfile exportedProfile = AudioProfile.FromJson(device, fileDialog.FileName, false);
                // These settings are applied to the copy that was read back from the exported
                // file.
                exportedProfile.Type = ProfileType.CUSTOM;
                exportedProfile.ImageLarge = LIMGNEWPROFILE;
                exportedProfile.ImageSmall = SIMGNEWPROFILE;
                exportedProfile.Id = Guid.NewGuid().ToString();
                exportedProfile.Name = Path.GetFileNameWithoutExtension(fileDialog.FileName);
                profileManager.SaveProfile(exportedProfile);
            }
        }

        /// <summary>
        /// Parses the chosen file and asks the manager to classify it. BEYOND_VERSION,
        /// OTHER_DEVICE_FOUND and ERROR show a failure message. ID_CONFLICT and EXIST reload the
        /// profile from a temp file in the same folder. ID_CONFLICT saves it as a new custom
        /// profile, and EXIST asks whether to replace the profile with the same name.
        /// </summary>
        void ImportProfile(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = Utility.GetLocalizedValue("resStrImport");
            fileDialog.DefaultExt = Constants.DEFAULTFILEEXT;
            fileDialog.Filter = Constants.FILEFILTER;
            fileDialog.RestoreDirectory = true;

            var result = fileDialog.ShowDialog();
            if (result == true)
            {
                string importPath = fileDialog.FileName;

                var folder = System.IO.Path.GetDirectoryName(importPath);
                // Temp file path: TempProfilName inside the imported file's folder, or the bare
                // name when the path has no folder part.
                string tempFilePath = string.IsNullOrWhiteSpace(folder) ? ProfileConstants.TempProfilName : folder + System.IO.Path.DirectorySeparatorChar + ProfileConstants.TempProfilName;
                AudioProfile profile = null;

                try
                {
                    profile = AudioProfile.FromJson(device, importPath, false);

                    var status = profileManager.CheckImportProfile(profile);
                    switch (status)
                    {
                        case ImportProfileStatusCode.BEYOND_VERSION:
                            ShowImportFailMsgBox();
                            break;
                        case ImportProfileStatusCode.OTHER_DEVICE_FOUND:
                            ShowImportFailMsgBox();
                            break;
                        case ImportProfileStatusCode.ID_CONFLICT:
                            importPath = tempFilePath;
                            profile = AudioProfile.FromJson(device, importPath, false);
                            SaveAsNewProfile(profile);
                            break;
                        case ImportProfileStatusCode.EXIST:
                            importPath = tempFilePath;
                            profile = AudioProfile.FromJson(device, importPath, false);
                            // First throws when no profile has this name. The catch below turns
                            // that into the failure message.
                            var conflict = ProfileList.First(p => p.Name == profile.Name);
                            var message = string.Format(Utility.GetLocalizedValue("resReplaceProfileWarning"), conflict.Name);
                            // Any answer except Cancel counts as consent to replace.
                            if (Utility.ShowMessageBoxWithSpecificBtn(message, Utility.GetLocalizedValue("resReplace"), Utility.GetLocalizedValue("resReplaceProfileTitle"), MessageBoxButton.OKCancel) != MessageBoxResult.Cancel)
                            {
                                profileManager.ReplaceExistProfile( profile);
                            }
                            break;
                        case ImportProfileStatusCode.ERROR:
                            ShowImportFailMsgBox();
                            break;
                    }
                }
                catch (Exception)
                {
                    // After any exception, the first manager profile with the parsed profile's
                    // name, if there is one, is deleted.
                    ShowImportFailMsgBox();
                    if (profile != null)
                    {
                        var existing = profileManager.GetProfileList().Cast<AudioProfile>().ToList().Find(p => p.Name == profile.Name);
                        if (existing != null)
                        {
                            profileManager.DeleteProfile(existing.Id);
                        }
                    }
                }

                // Runs after both the handled-success and the handled-failure paths, so a temp
                // file left at that path is always removed.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        void ShowImportFailMsgBox()
        {
            Utility.ShowMessageBox(Utility.GetLocalizedValue("resImportFailMsg"), Utility.GetLocalizedValue("resImportFailTitle"), MessageBoxButton.OK);
        }

        /// <summary>
        /// Forces the profile to CUSTOM and makes its name unique, starting from its own name or
        /// the localized default. Empty images are filled with the default images before saving and
        /// rebuilding.
        /// </summary>
        void SaveAsNewProfile(AudioProfile newProfile)
        {

            newProfile.Type = ProfileType.CUSTOM;

            var creatorName = string.IsNullOrWhiteSpace(newProfile.Name) ? Utility.GetLocalizedValue("resNewProfile") : newProfile.Name;
            CreateNewProfileName(ref creatorName);
            newProfile.Name = creatorName;
            newProfile.ImageLarge = string.IsNullOrEmpty(newProfile.ImageLarge) ? LIMGNEWPROFILE : newProfile.ImageLarge;
            newProfile.ImageSmall = string.IsNullOrEmpty(newProfile.ImageSmall) ? SIMGNEWPROFILE : newProfile.ImageSmall;

            profileManager.SaveNewProfile(creatorName, newProfile.ImageSmall, newProfile.ImageLarge, newProfile);

            BuildProfileList();
            RaisePropertyChanged(() => ProfileList);
        }
        /// <summary>
        /// Returns null when the selected profile's Id is not in the pair list.
        /// </summary>
        IdNamePair GetSelectedIdNamePair()
        {
            return ProfileIdNamePair.FirstOrDefault(p => p.Id == SelectedProfile.Id);
        }

        /// <summary>
        /// Init HPSP selected profile by device's active profile 
        /// If user doesn't set it yet.
        /// </summary>
        private void InitHPSPSelectedProfile()
        {
            // For each output, an Id stored in product settings is matched against ProfileList.
            // When nothing matches, the active profile is used and its Id is stored. For example,
            // a stored headphone Id that no longer exists gives null, so the selection and the
            // stored Id both become the active profile's.
            string hpId = UserManager.Instance.GetProductSettings(device.DeviceName).GetHPSelectedProfileId();
            string spId = UserManager.Instance.GetProductSettings(device.DeviceName).GetSPSelectedProfileId();
            if (!string.IsNullOrEmpty(hpId))
            {
                selectedHPProfile = ProfileList.FirstOrDefault(p => p.Id == hpId);
            }
            // When no Id is stored, the field keeps its previous value and is replaced only if it
            // is null.
            if (selectedHPProfile == null)
            {
                selectedHPProfile = selectedProfile;
                UserManager.Instance.GetProductSettings(device.DeviceName).SetHPSelectedProfileId(selectedHPProfile.Id);
            }
            if (!string.IsNullOrEmpty(spId))
            {
                selectedSPProfile = ProfileList.FirstOrDefault(p => p.Id == spId);
            }
            if (selectedSPProfile == null)
            {
                selectedSPProfile = selectedProfile;
                UserManager.Instance.GetProductSettings(device.DeviceName).SetSPSelectedProfileId(selectedSPProfile.Id);
            }
            RaisePropertyChanged(() => SelectedHPProfile);
            RaisePropertyChanged(() => SelectedSPProfile);
        }

        /// <summary>
        /// Unsubscribes from the previous feature before replacing it, so calling this again does
        /// not register the handler twice.
        /// </summary>
        protected virtual void InitFeature() {
            if(aggregatedSpeakerConfigFeature!= null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }
            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            }
            GetOutputMode();
        }
        /// <summary>
        /// HEADPHONE and BLUETOOTH modes count as headphone, and every other mode counts as
        /// speaker. A null configuration leaves isHeadphone unchanged and raises no notifications.
        /// </summary>
        protected virtual void GetOutputMode() {
            SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return;
            }
            if (speakerConfig.SpeakerMode == SpeakerMode.HEADPHONE || speakerConfig.SpeakerMode == SpeakerMode.BLUETOOTH)
            {
                isHeadphone = true;
            }
            else
            {
                isHeadphone = false;
            }
            RaisePropertyChanged(() => IsHeadphone);
            RaisePropertyChanged(() => IsSpeakerMode);
        }
        /// <summary>
        /// After the output mode is updated, the stored selection for that output becomes the
        /// active profile through the SelectedProfile setter. The setter does nothing when that
        /// profile is already selected.
        /// </summary>
        protected virtual void OnSpeakerConfigFeatureChange(object parameters)
        {
            GetOutputMode();
            if (isHeadphone && selectedHPProfile != null)
            {
                SelectedProfile = selectedHPProfile;
                return;
            }
            else if (!isHeadphone && selectedSPProfile != null)
            {
                SelectedProfile = selectedSPProfile;
            }
        }

        /// <summary>
        /// Asks for confirmation, then copies settings between the headphone and speaker
        /// selections.
        /// </summary>
        protected void ProfileMatchOutput()
        {

            var result = Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue("resMatchSBXInfo"), Utility.GetLocalizedValue("resConfirm"), Utility.GetLocalizedValue("resMatchSBXTitle"), MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.Cancel)
                return;
            MatchOutputProcessing();
        }
        /// <summary>
        /// Works like creating a new profile, but the content comes from the current headphone and
        /// speaker selections instead of the manager's base profile.
        /// </summary>
        protected void ProfileDuplicate()
        {

            string imgLarge = LIMGNEWPROFILE;
            string creatorName = Utility.GetLocalizedValue("resNewProfile");
            CreateNewProfileName(ref creatorName);
            var hasCreated = Utility.CreateRenameProfilePreset(true, "resDuplicate", "resEnterProfileName", ref creatorName, CombineProfileList, null, null, null);

            if (!hasCreated)
                return;
            var newProfile = CreateProfileFromUsersettings();

            profileManager.SaveNewProfile(creatorName, string.Empty, imgLarge, newProfile);

            BuildProfileList();

            RaisePropertyChanged(() => ProfileList);
            RaisePropertyChanged(() => ProfileIdNamePair);
        }


        /// <summary>
        /// In headphone mode, the HEADPHONE-type settings of the headphone selection are passed to
        /// PropertyCopy on Settings[1] of the speaker selection, which is then saved. Speaker mode
        /// does the mirror case with Settings[0]. If the saved profile is the active one, its Id is
        /// set active again.
        /// </summary>
        protected void MatchOutputProcessing()
        {
            if (isHeadphone)
            {
                AudioProfileSettings targetSetting = selectedHPProfile.Settings.FirstOrDefault(p => p.Type == AudioProfileSettings.OutputType.HEADPHONE);
                selectedSPProfile.Settings[1].PropertyCopy(targetSetting);
                profileManager.SaveProfile(selectedSPProfile);
                if (selectedProfile.Id == selectedSPProfile.Id)
                {
                    profileManager.SetActiveProfileId(selectedProfile.Id, false);
                }
            }
            else
            {
                AudioProfileSettings targetSetting = selectedSPProfile.Settings.FirstOrDefault(p => p.Type == AudioProfileSettings.OutputType.SPEAKER);
                selectedHPProfile.Settings[0].PropertyCopy(targetSetting);
                profileManager.SaveProfile(selectedHPProfile);
                if (selectedProfile.Id == selectedHPProfile.Id)
                {
                    profileManager.SetActiveProfileId(selectedProfile.Id, false);
                }
            }
        }
        /// <summary>
        /// Starts from an empty profile for this device. Slot 0 takes the headphone selection's
        /// HEADPHONE settings and slot 1 takes the speaker selection's SPEAKER settings.
        /// </summary>
        private AudioProfile CreateProfileFromUsersettings()
        {
            AudioProfile profile = AudioProfile.CreateEmptyFile(device.DeviceName);
            AudioProfileSettings headphoneSetting = selectedHPProfile.Settings.FirstOrDefault(p => p.Type == AudioProfileSettings.OutputType.HEADPHONE);
            AudioProfileSettings SpeakerSetting = selectedSPProfile.Settings.FirstOrDefault(p => p.Type == AudioProfileSettings.OutputType.SPEAKER);
            profile.Settings[0] = headphoneSetting;
            profile.Settings[1] = SpeakerSetting;

            return profile;
        }
        /// <summary>
        /// With sync on, both selections follow selectedProfile. Otherwise only the selection for
        /// the current output follows it. For example, unsynced in headphone mode, choosing P sets
        /// HP to P and leaves SP unchanged. The property setters store any changed Id.
        /// </summary>
        protected virtual void UpdateHpSpSelectedPreset()
        {
            
            if (isSyncSPHP)
            {
                SelectedHPProfile = selectedProfile;
                SelectedSPProfile = selectedProfile;
            }
            else
            {
                SelectedHPProfile = isHeadphone ? selectedProfile : selectedHPProfile;
                SelectedSPProfile = isHeadphone ? selectedSPProfile : selectedProfile;
            }
        }
    }
}
