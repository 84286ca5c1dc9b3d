/*
 * Backs the dashboard page of a device. It loads the profile list from the profile manager,
 * localizes the names of system profiles, tracks the selected profile and builds one child view
 * model per feature panel. A profile change, made through SelectedProfile or reported by the
 * manager's active-profile event, updates the selection and then looks for a video file for that
 * vendor and profile, which it plays in one shared MediaElement. Clicks on panel grids become a
 * page key and a sub-page key passed to ProductPageNavigatingEventHandler. All of this is set up
 * in the constructor, and only when a device is given.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.FirmwareProfile;
using Talrerio.Platform.Analytics;
using ZalnoBex.SBConV1.ViewModels.Voice;

using GalaSoft.MvvmLight;

using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.MB.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalnoBex.MB.ViewModels.Equalizer;
using ZalnoBex.MB.ViewModels.Sound;
using ZalnoBex.MB.ViewModels.Dashboard;
using GalaSoft.MvvmLight.Command;

namespace ZalnoBex.SBConV1.ViewModels.Dashboard
{
    public class DashboardPageViewModel : ProductPageViewModel
    {
        public ObservableCollection<Profile> ProfileList { get; set; }

        public EqPageViewModel EqPageViewModel { get; set; }

        public AcousticEnginePageViewModel AcousticEnginePageViewModel { get; set; }

        public VoiceMorphPageViewModel VoiceMorphPageViewModel { get; set; }

        public VoiceClarityPageViewModel VoiceClarityPageViewModel { get; set; }

        public Scout2PageViewModel Scout2PageViewModel
        {
            get;
            set;
        }

        public Reality3DPageViewModel Reality3DPageViewModel { get; set; }

        public EnvironmentPageViewModel EnvironmentPageViewModel { get; set; }

        /// <summary>
        /// Set by whoever owns this view model; while it is null, panel clicks do nothing.
        /// </summary>
        public ProductPageNavigatingDelegate ProductPageNavigatingEventHandler;
        #region ClickToNavigatingCommand
        public RelayCommand<MouseButtonEventArgs> ClickToNavigatingCommand { get; set; }
        #endregion

        /// <summary>
        /// Obtained from ProfileManagerPool in the constructor; it supplies the profile list and
        /// the active profile, and it raises the two events this class subscribes to.
        /// </summary>
        protected ProfileManager profileManager;

        /// <summary>
        /// Backing field of SelectedProfile. UpdateVideoPath reads its Id, so it must be non-null
        /// whenever that method runs.
        /// </summary>
        protected Profile selectedProfile;

        public string DeviceName
        {
            get { return device.DeviceName; }
        }

        public short VendorId
        {
            get
            {
                if (device.DeviceEndpoints.Count > 0)
                {
                    // On a little-endian machine, the bytes at offsets 2 and 3 are bits 16 to 31
                    // of SubsystemId, so 0x1234ABCD gives 0x1234. With no endpoints the value is
                    // 0.
                    return BitConverter.ToInt16(BitConverter.GetBytes(device.DeviceEndpoints[0].HardwareInfo.SubsystemId), 2);
                }
                return 0;
            }
        }

        /// <summary>
        /// Created once in the constructor and reused for every profile video; the view gets it
        /// through ProfileMediaElement.
        /// </summary>
        private MediaElement mediaElement;

        public MediaElement ProfileMediaElement
        {
            get { return mediaElement; }
        }

        /// <summary>
        /// Full path of the selected profile's video, or null when no such file exists;
        /// IsOEMVideoPathAvailable is derived from it.
        /// </summary>
        private string videoPath;

        private const string VIDEO_FILE_EXTENSION = ".mp4";

        private const string PRODUCT = "Product";
        private const string OEM = "OEM";
        private const string VIDEO_PATH = "Video";

        public DashboardPageViewModel(Device device)
            : base(device)
        {
            if (device != null)
            {
                // The manager must exist before BuildProfileList runs, because that method reads
                // the list from it.
                profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
                BuildProfileList();

                // The initial selection goes straight into the field, so the setter's analytics,
                // event and SetActiveProfileId do not run at startup.
                selectedProfile = profileManager.GetActiveProfile();

                // Subscribed after the first load, so later changes to the active profile or to
                // the list refresh this view model.
                profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
                profileManager.ProfileListChangedHandler += ProfileListChangedHandler;

                EqPageViewModel = new EqPageViewModel(device);
                InitAcousticPage(device);
                VoiceMorphPageViewModel = new VoiceMorphPageViewModel(device);
                VoiceClarityPageViewModel = new VoiceClarityPageViewModel(device);
                if (device.DeviceName != "Avenger") // No Scout2 Mixer for Avenger
                {
                    // For Avenger this property stays null, so views bound to it must allow a null
                    // value.
                    Scout2PageViewModel = new Scout2PageViewModel(device);
                }
                Reality3DPageViewModel = new Reality3DPageViewModel(device);
                EnvironmentPageViewModel = new EnvironmentPageViewModel(device);

                mediaElement = new MediaElement();
                mediaElement.Stretch = Stretch.UniformToFill;
                // Manual stops the player from changing state by itself when the element unloads;
                // UpdateVideoPath stops and starts it explicitly.
                mediaElement.UnloadedBehavior = MediaState.Manual;

                ClickToNavigatingCommand = new RelayCommand<MouseButtonEventArgs>(Navigating);
                // Fires each time the application is activated, not only the first time, and
                // reloads the video of the current profile on each activation.
                Application.Current.Activated += OnLoadCompleted;
            }
        }

        /// <summary>
        /// Virtual, and called during construction, so a subclass can put a different acoustic page
        /// view model in place.
        /// </summary>
        protected virtual void InitAcousticPage(Device device)
        {
            AcousticEnginePageViewModel = new AcousticEnginePageViewModel(device);
        }

        private void OnLoadCompleted(object sender, EventArgs args)
        {
            // Guards UpdateVideoPath, which reads selectedProfile.Id.
            if (selectedProfile != null)
                UpdateVideoPath();
        }

        protected void Navigating(MouseButtonEventArgs e)
        {
            // Only clicks whose source is a Grid are handled. The grid's Name selects a page key
            // and a sub-page key; for example, gridEQPanel gives resSound and resEQUpperCase.
            // Unknown names do nothing.
            var element = e.Source as Grid;
            if (element != null)
            {
                string nameStr = ((Grid)e.Source).Name;
                switch (nameStr)
                {
                    case "gridSBXPanel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resSound", "resAcEngineUpperCase");
                        }
                        break;
                    case "gridEQPanel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resSound", "resEQUpperCase");
                        }
                        break;
                    case "gridScout2Panel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resSound", "resScout2Title");
                        }
                        break;
                    case "gridVoiceMorphPanel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resVoice", "resVoiceMorphUpperCase");
                        }
                        break;
                    case "gridVoiceClarityPanel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resVoice", "resClarityUpperCase");
                        }
                        break;
                    case "gridReality3DPanel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resSound", "resReality3DTitle");
                        }
                        break;
                    case "gridEnvironmentPanel":
                        if (ProductPageNavigatingEventHandler != null)
                        {
                            ProductPageNavigatingEventHandler("resSound", "EAXEnvironmentFeatureTitle");
                        }
                        break;
                }
            }
        }

        private void OnVideoEnded(object sender, RoutedEventArgs e)
        {
            // replay video from beginning
            mediaElement.Position = new TimeSpan(0, 0, 1);
            mediaElement.Play();
        }

        protected virtual void ActiveProfileChangedHandler(string Id)
        {
            // The id is matched against the current ProfileList. If no profile has it,
            // selectedProfile becomes null and neither the notification nor the video update
            // happens.
            selectedProfile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (selectedProfile != null)
            {
                RaisePropertyChanged(() => SelectedProfile);
                UpdateVideoPath();
            }
        }

        protected void ProfileListChangedHandler()
        {
            BuildProfileList();
        }

        protected virtual void BuildProfileList()
        {
            // A new collection instance is created on each call, so bound views see it only
            // through the PropertyChanged raised at the end of GetProfileNames.
            ProfileList = new ObservableCollection<Profile>(profileManager?.GetProfileList());
            GetProfileNames();
        }

        protected virtual void GetProfileNames()
        {
            foreach (Profile profile in ProfileList)
            {
                // Only system profiles and the profile with Id Personal get localized text. For Id
                // Gaming, the keys looked up are Gaming for the name and GamingShortDiscription
                // for the short description.
                if (profile.Type == Profile.ProfileType.System || profile.Id == "Personal")
                {
                    string name = profile.Id;
                    string val = Utility.GetResourceString(name);
                    // A missing name falls back to the Id, while a missing description keeps the
                    // value already on the profile.
                    profile.Name = string.IsNullOrEmpty(val) ? profile.Id : val;

                    string desc = profile.Id + "ShortDiscription";
                    string valDesc = Utility.GetResourceString(desc);
                    profile.DescriptionShort = string.IsNullOrEmpty(valDesc) ? profile.DescriptionShort : valDesc;
                }
            }
            // Raised so that views refresh names changed in place; this matters when the method
            // runs again after a language change.
            RaisePropertyChanged(() => ProfileList);
        }

        public virtual Profile SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                // Null and a reselection of the same instance are ignored, so the steps below run
                // once per real change.
                if (value != null && value != selectedProfile)
                {
                    selectedProfile = value;

                    // Order of steps: record the analytics event, fire the app-wide profile event,
                    // give the manager the new active id, then refresh bindings and the video.
                    GoogleAnalyticsTracker.Instance.SendEvent(
                        "Profile Selection",
                        device.DeviceName + " - Change profile",
                        value.Id,
                        0L);
                    SimpleEventDispatcher.Fire(SimpleEventType.APP_PROFILE_CHANGED, null);
                    profileManager?.SetActiveProfileId(value.Id);

                    RaisePropertyChanged(() => SelectedProfile);
                    UpdateVideoPath();
                }
            }
        }

        protected virtual void UpdateVideoPath()
        {
            // Stopped first, so the previous profile's video does not keep playing when the new
            // profile has no file.
            mediaElement.Stop();

            // Example: device Kratos2, VendorId 0x1234 and profile Gaming give Product, Kratos2,
            // OEM, Video, 1234Gaming.mp4, joined with the platform separator under the application
            // domain path; VendorId is written as four uppercase hex digits.
            videoPath = Utility.GetAppDomainPath(PRODUCT + Path.DirectorySeparatorChar + device.DeviceName + Path.DirectorySeparatorChar
                + OEM + Path.DirectorySeparatorChar + VIDEO_PATH + Path.DirectorySeparatorChar + VendorId.ToString("X4") + selectedProfile.Id + VIDEO_FILE_EXTENSION);

            if (File.Exists(videoPath))
            {
                mediaElement.Source = new Uri(videoPath);
                mediaElement.Play();
            }
            else
            {
                // Cleared so IsOEMVideoPathAvailable reports false; the player stays stopped.
                videoPath = null;
            }

            // Raised on both branches so the view can show or hide the video area.
            RaisePropertyChanged(() => IsOEMVideoPathAvailable);
        }

        public bool IsOEMVideoPathAvailable
        {
            get { return videoPath != null; }
        }

        /// <summary>
        /// Empty override, so changes in endpoint selection cause no refresh here.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
        }

        protected override void OnUILanguageChanged()
        {
            // Reapplies the localized profile names and descriptions in the new language.
            GetProfileNames();
        }
    }
}
