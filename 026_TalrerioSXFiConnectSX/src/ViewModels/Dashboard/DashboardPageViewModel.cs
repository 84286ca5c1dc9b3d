/*
 * Backs the device dashboard: it lists the device's profiles, tracks the active one and turns
 * panel clicks into page navigation. The constructor takes the device's ProfileManager from a
 * shared pool, builds the list, reads the active profile and subscribes to the manager's
 * active-profile and list-changed events, so later changes arrive through those handlers. Each
 * rebuild localizes names and images, sorts user profiles by name and factory profiles by order,
 * and shows user profiles first. Select, rename, create, delete and revert actions are passed to
 * the manager, and the view is then told to refresh the selected profile.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Talrerio.SXFiConnect.SX.ViewModels.Equalizer;
using Talrerio.SXFiConnect.SX.ViewModels.Lighting;
using Talrerio.SXFiConnect.SX.ViewModels.Settings;
using Talrerio.SXFiConnect.SX.ViewModels.Sound;
using static Talrerio.Platform.Profiles.Profile;

namespace Talrerio.SXFiConnect.SX.ViewModels.Dashboard
{
    /// <summary>
    ///  Dashboard ViewModel for wrapping dashboard model data.
    /// </summary>
    public class DashboardPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Invoked by Navigating with a page key and a sub-page key; while unset, panel clicks do
        /// nothing.
        /// </summary>
        public ProductPageNavigatingDelegate ProductPageNavigatingEventHandler;

        protected bool editingProfileName;

        // Model
        protected ProfileManager profileManager;
        protected Profile selectedProfile;
        /// <summary>
        /// Joined with a profile id to form resource keys for the small and large profile images.
        /// </summary>
        protected const string IMGPREFIX = "ImageProfile";
        protected const string LIMGPREFIX = "ImageLargeProfile";
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Reused across rebuilds: GetProfileNames clears and refills all three lists, and
        /// CombineProfileList becomes the source of ProfileList.
        /// </summary>
        protected List<Profile> UserProfileList;
        protected List<Profile> FactoryProfileList;
        protected List<Profile> CombineProfileList;
        public static int MaxGeneralProfileChars = 256;

        protected const string IMGNEWPROFILE = "ImageProfilePersonal";
        protected const string LIMGNEWPROFILE = "ImageLargeProfilePersonal";
        public ObservableCollection<Profile> ProfileList
        {
            get; set;
        }
        public EqPageViewModel EqPageViewModel
        {
            get; set;
        }
        public GalaSoft.MvvmLight.Command.RelayCommand<Object> ClickToNavigatingCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand CreatNewProfileCommand { get; set; }
        public RelayCommand ProfileMoreButtonCommand { get; set; }
        public RelayCommand RenameProfileCommand { get; set; }
        public RelayCommand FocusGridCommand { get; set; }


        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        /// <value>The selected profile.</value>
        public Profile SelectedProfile
        {
            get => this.selectedProfile;
            set
            {
                // Null and the current profile are ignored, so picking the same item again sends
                // no analytics event, no reset event and no active-id change.
                if (value != null && value != this.selectedProfile)
                {
                    this.selectedProfile = value;
                    // Send tag to Ga
                    string label = (this.SelectedProfile.Type == Profile.ProfileType.Factory) ? Utility.GetEnglishString(selectedProfile.Id) : "Personal";
                    GoogleAnalyticsTracker.Instance.SendEvent("BlasterX Experience", "Preset Selection", label, 0L);

                    SimpleEventDispatcher.Fire(SimpleEventType.ResetToDefaultEvent, null);
                    // If the manager then raises its active-profile change,
                    // ActiveProfileChangedHandler finds this profile again by id and assigns the
                    // field directly, so the setter logic does not run a second time.
                    this.profileManager?.SetActiveProfileId(value.Id);
                    this.RaisePropertyChanged<Profile>(() => this.SelectedProfile);
                }
            }
        }

        public string DeviceName { get; private set; }

        public LightingColorPageViewModel LightingPageViewModel { get; set; }

        public SuperXFiPageViewModel SXFiPageViewModel { get; set; }


        public DashboardPageViewModel(Device device) : base(device)
        {
            // With a null device, no manager, child view models or commands are created, so every
            // command property stays null.
            if (device != null)
            {
                this.profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
                Debug.Assert(this.profileManager != null);

                this.BuildProfileList();
                // The field is set directly, bypassing the setter, so startup sends no analytics
                // or reset event and does not write the active id back to the manager.
                this.selectedProfile = this.profileManager.GetActiveProfile();
                Debug.Assert(this.selectedProfile != null);

                this.profileManager.ActiveProfileChangedHandler += this.ActiveProfileChangedHandler;
                this.profileManager.ProfileListChangedHandler += this.ProfileListChangedHandler;

                this.EqPageViewModel = new EqPageViewModel(device);

                // The offline device name skips the lighting and SXFi pages, leaving both
                // properties null.
                if (device.DeviceName != "SXFiOffline")
                {
                    try
                    {
                        // A lighting failure is logged and leaves LightingPageViewModel null
                        // without stopping the rest of construction.
                        this.LightingPageViewModel = new LightingColorPageViewModel(device);
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Error initializing Lighting ViewModel", e);
                    }
                    this.SXFiPageViewModel = new SuperXFiPageViewModel(device);
                }
 
                this.ClickToNavigatingCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Object>(this.Navigating);

                this.CreatNewProfileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.CreatNewProfile);

                this.ProfileMoreButtonCommand = new RelayCommand(this.ProfileMoreButton);

                this.RenameProfileCommand = new RelayCommand(this.RenameProfile);

                this.FocusGridCommand = new RelayCommand(this.MouseDown);

                this.DeviceName = device.DeviceName;
            }
        }

        private void BuildProfileList()
        {
            // ProfileList first holds the manager's order; GetProfileNames then replaces it with
            // the sorted, combined list.
            this.ProfileList = new ObservableCollection<Profile>(this.profileManager?.GetProfileList());
            this.UserProfileList = new List<Profile>();
            this.FactoryProfileList = new List<Profile>();
            this.CombineProfileList = new List<Profile>();
            this.GetProfileNames();
        }

        /// <summary>
        /// Works only on the current ProfileList and edits the shared Profile objects themselves,
        /// which is why a UI language change can call it without refetching from the manager.
        /// </summary>
        private void GetProfileNames()
        {
            this.FactoryProfileList.Clear();
            this.UserProfileList.Clear();
            this.CombineProfileList.Clear();

            foreach (Profile profile in this.ProfileList)
            {
                if (profile.Type == Profile.ProfileType.Factory)
                {
                    string localized = Utility.GetLocalizedValue<string>(profile.Id);
                    // A factory name falls back to the raw id when no translation is found. The
                    // short description uses the key id + "ShortDiscription" and keeps its old
                    // text when that lookup is empty.
                    profile.Name = string.IsNullOrEmpty(localized) ? profile.Id : localized;

                    string localizedDesc = Utility.GetLocalizedValue<string>(profile.Id + "ShortDiscription");
                    profile.DescriptionShort = string.IsNullOrEmpty(localizedDesc) ? profile.DescriptionShort : localizedDesc;

                    this.FactoryProfileList.Add(profile);
                }
                else {
                    this.UserProfileList.Add(profile);
                }

                string imgStrSmall = Utility.GetResourceString(IMGPREFIX + profile.Id);
                // The small image keeps the resource key itself, while the large image keeps the
                // looked-up string value; an empty lookup leaves either one unchanged.
                profile.ImageSmall = string.IsNullOrEmpty(imgStrSmall) ? profile.ImageSmall : IMGPREFIX + profile.Id;


                string imgStrLarge = Utility.GetResourceString(LIMGPREFIX + profile.Id);
                profile.ImageLarge = string.IsNullOrEmpty(imgStrLarge) ? profile.ImageLarge : imgStrLarge;
            }
            // Both groups are sorted before they are joined, so the list shows all user profiles
            // from A to Z, then the factory profiles by Order.
            this.SortProfileList_Alphabetical();
            this.SortProfileList();
            this.CombineProfileList.AddRange(UserProfileList);
            this.CombineProfileList.AddRange(FactoryProfileList);
            // A new collection instance is assigned rather than refilled, so the notification
            // below is what makes bindings pick it up.
            this.ProfileList = new ObservableCollection<Profile>(CombineProfileList);
            this.RaisePropertyChanged(() => this.ProfileList);
        }

        // Sort User profiles with the alphabetical display
        private void SortProfileList_Alphabetical()
        {
            this.UserProfileList.Sort((Profile a, Profile b) =>
            {
                int cr = a.Name.CompareTo(b.Name);
                if (cr != 0
                    )
                    return cr;

                // Ties on name fall back to id, so duplicate names get a fixed order; two profiles
                // named "Game" with ids "b" and "a" end up as a, b.
                return a.Id.CompareTo(b.Id);
            });
        }

        // Sort Factory profiles with their order value
        private void SortProfileList()
        {
            this.FactoryProfileList.Sort((Profile a, Profile b) =>
            {
                int cr = a.Order.CompareTo(b.Order);
                if (cr != 0
                    )
                    return cr;

                return a.Id.CompareTo(b.Id);
            });
        }

        public bool EditingProfileName
        {
            get => this.editingProfileName;
            set
            {
                this.editingProfileName = value;
                this.RaisePropertyChanged(() => this.EditingProfileName);
            }
        }

        /// <summary>
        /// Rename the profile when enter is pressed and inform profile manager to rename it. 
        /// </summary>
        /// <param name="param">First time text box is clicked data received is data context of button since binding updates 
        /// is not coming since edit name is invisible</param>
        private void RenameProfile(object param)
        {
            // The first click passes this view model and only opens edit mode; later calls carry
            // the typed text and close it.
            if (param is DashboardPageViewModel)
            {
                this.EditingProfileName = true;
                return;
            }
            this.EditingProfileName = false;

            string enteredString = param as string;
            // Empty text, or text equal to the current name, closes the editor without calling the
            // manager. Otherwise the new name is stored on the profile, and the manager receives
            // all of its info fields in one call.
            if (!(string.IsNullOrEmpty(enteredString) || (enteredString.Equals(this.SelectedProfile.Name))))
            {
                this.SelectedProfile.Name = enteredString;
                this.profileManager.UpdateProfileInfo(SelectedProfile.Id, SelectedProfile.ImageSmall, SelectedProfile.ImageLarge, SelectedProfile.Name,
                    SelectedProfile.DescriptionShort, SelectedProfile.DescriptionLong);
                this.RaisePropertyChanged<Profile>(() => this.SelectedProfile);
            }
                
        }

        private void Navigating(object args)
        {
            if(args is MouseButtonEventArgs)
            {
                // Mouse events are unwrapped to their Source, so both event args and elements
                // passed directly reach the name switch.
                args = (args as MouseButtonEventArgs).Source;
            }

            if (args is FrameworkElement)
            {
                // The element's Name selects the page key and sub-key; any other name does
                // nothing.
                switch ((args as FrameworkElement).Name)
                {
                    case "gridLightingPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resLighting", "resLighting");
                        break;
                    case "gridFentetiaPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resStrFentetia");
                        break;
                    case "gridEQPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resEQUpperCase");
                        break;
                    case "gridScoutPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resScoutModeUpperCase");
                        break;
                    case "gridVoiceMorphPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resVoice", "resVoiceMorphUpperCase");
                        break;
                    case "gridSXFiPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resSuperXFiTitle");
                        break;
                    default:
                        break;
                }
            }
        }

        private void ActiveProfileChangedHandler(string Id)
        {
  
            // Assigns the field directly, so no analytics or reset event fires. An id missing from
            // ProfileList leaves the field null and raises no notification.
            this.selectedProfile = this.ProfileList.FirstOrDefault(p => p.Id == Id);
            if (selectedProfile !=null)
            {
                this.RaisePropertyChanged<Profile>(() => this.SelectedProfile);
            }
        }

        private void ProfileListChangedHandler()
        {
            this.BuildProfileList();
        }

        private void ProfileMoreButton(object clickedElement)
        {
           // The clicked element's DataContext must be a Profile. Each menu item carries it so the
           // delete and revert handlers can read it back from the sender.
           Profile profile = (Profile)((FrameworkElement)clickedElement).DataContext;

           ContextMenu ctx = new ContextMenu{ 
               Style = Utility.GetResource("SXStyle_ContextMenu", default(Style))
           };

           MenuItem delmenu = new MenuItem { DataContext = profile };
           MenuItem revertmenu = new MenuItem { DataContext = profile };

           delmenu.Style = Utility.GetResource("SXStyle_MenuItem", default(Style));
           revertmenu.Style = Utility.GetResource("SXStyle_MenuItem", default(Style));

           delmenu.Click += (sender,e) =>
           {
               DeleteProfile(sender, e);
           };

           revertmenu.Click += (sender, e) =>
           {
               RevertProfile(sender, e);
           };

           delmenu.Header = Utility.GetLocalizedValue<string>("resDelete");
           revertmenu.Header = Utility.GetLocalizedValue<string>("resRevert");

           // User profiles show only Delete and factory profiles only Revert, because each item is
           // collapsed for the other type.
           delmenu.Visibility = (profile.Type != Profile.ProfileType.Factory) ? Visibility.Visible : Visibility.Collapsed;

           revertmenu.Visibility = (profile.Type == Profile.ProfileType.Factory) ? Visibility.Visible : Visibility.Collapsed;

           ctx.Items.Add(delmenu);
           ctx.Items.Add(revertmenu);

            ctx.IsOpen = true;
            ctx.PlacementTarget = (FrameworkElement)clickedElement;
            ctx.IsOpen = true;
        }

        private void CreatNewProfile()
        {
            string autoGenImageSmall = IMGNEWPROFILE;
            string autoGenImageLarge = LIMGNEWPROFILE;
            string autoGenProfileName = Utility.GetLocalizedValue<string>("resNewProfile");
            bool alreadyExists = false;
            int cnt = 0;

            // Tries the localized base name, then base + 1, base + 2 and so on, comparing
            // case-insensitively against user profiles only, so a factory profile may share the
            // name. With base "New" and user profiles "New" and "new1", the result is "New2".
            do
            {
                string attemptName = autoGenProfileName;
                if (cnt > 0) { attemptName = autoGenProfileName + cnt; }

                alreadyExists = false;
                foreach (Profile element in this.ProfileList)
                {
                    if (element.Name.ToLower() == attemptName.ToLower() && element.Type != Profile.ProfileType.Factory)
                    {
                        alreadyExists = true;
                        cnt++;
                        break;
                    }
                }
                if (alreadyExists == false)
                {
                    autoGenProfileName = attemptName;
                }
            } while (alreadyExists);

            if (alreadyExists)
            {
                MessageBoxResult result = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrConfirmOverwriteProfile"),
                            null, MessageBoxButton.YesNo);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            this.profileManager.SaveNewProfile(autoGenProfileName, autoGenImageSmall, autoGenImageLarge);

            // Edit mode turns on right after saving so the user can type a name at once, and the
            // rebuild shows the new profile.
            this.EditingProfileName = true;

            this.BuildProfileList();
            this.RaisePropertyChanged(() => this.ProfileList);
        }

        private void DeleteProfile(object sender, RoutedEventArgs e)
        {
            Profile selectedprofile = (Profile)((FrameworkElement)sender).DataContext;
            this.profileManager.DeleteProfile(selectedprofile.Id);
            // The selection is read back from the manager after deleting, because the deleted
            // profile may have been the active one.
            this.selectedProfile = this.profileManager.GetActiveProfile();
            this.RaisePropertyChanged<Profile>(() => this.SelectedProfile);

        }

        private void RevertProfile(object sender, RoutedEventArgs e)
        {
            Profile selectedprofile = (Profile)((FrameworkElement)sender).DataContext;
            this.profileManager.RevertProfile(selectedprofile.Id);
            // Same pattern as delete: the manager reverts the profile by id, then the active
            // profile is read back and the view refreshed.
            this.selectedProfile = this.profileManager.GetActiveProfile();
            this.RaisePropertyChanged<Profile>(() => this.SelectedProfile);
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            this.profileManager?.SetDevice(this.device);
        }

        protected override void OnUILanguageChanged()
        {
            // Only names and images are localized again; the list is not refetched from the
            // manager.
            this.GetProfileNames();
        }

        private void MouseDown(Object e)
        {
            // focus grid to remove profile name textbox focus.
            try
            {
                // Arguments other than a Grid are ignored.
                if (e is Grid)
                    ((Grid)e).Focus();
            }
            catch (Exception)
            {
                // do nothing
            }
        }        
    }
}
