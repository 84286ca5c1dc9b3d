/*
 * Backs the device dashboard: it loads the device's profile list with localized names and images,
 * keeps the selected profile in step with the profile manager in both directions, holds one
 * sub-view-model per sound and voice panel, and loops a per-profile video when a matching file
 * exists. Picks from the UI go through SelectedProfile, which reports to the manager and reloads
 * the video; changes from the manager arrive in ActiveProfileChangedHandler, which sets the field
 * directly. Panel clicks become a section key and a page key passed to
 * ProductPageNavigatingEventHandler. Nothing is wired unless the constructor gets a non-null
 * device.
 */
using Talrerio.Platform.Profiles;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.ViewModels.Equalizer;
using ZalnoBex.MB.ViewModels.Sound;
using ZalnoBex.MB.ViewModels.Voice;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Events;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework;
using Talrerio.Platform.Devices.Selections;

namespace ZalnoBex.MB.ViewModels.Dashboard
{
    /// <summary>
    /// Receives a section resource key and a page resource key, in that order, as passed by
    /// Navigating.
    /// </summary>
    public delegate void ProductPageNavigatingDelegate(string actionName, string pageID);
    public class DashboardPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Set by whoever hosts this view model; Navigating invokes it only when it is non-null.
        /// </summary>
        public ProductPageNavigatingDelegate ProductPageNavigatingEventHandler;

        protected ProfileManager profileManager;
        protected Profile selectedProfile;
        private MediaElement mediaElement;

        public ObservableCollection<Profile> ProfileList { get; set; }

        public EqPageViewModel EqPageViewModel { get; set; }
        public AcousticEnginePageViewModel AcousticEnginePageViewModel { get; set; }
        public VoiceMorphPageViewModel VoiceMorphPageViewModel { get; set; }
        public VoiceClarityPageViewModel VoiceClarityPageViewModel { get; set; }
        public Scout2PageViewModel Scout2PageViewModel { get; set; }
        public Reality3DPageViewModel Reality3DPageViewModel { get; set; }
        public EnvironmentPageViewModel EnvironmentPageViewModel { get; set; }

        public RelayCommand<MouseButtonEventArgs> ClickToNavigatingCommand { get; set; }
        public ZalnoBex.UI.Framework.ViewModels.RelayCommand LoadedCommand { get; set; }

        /// <summary>
        /// Null whenever no video file exists for the current profile, which is what
        /// IsOEMVideoPathAvailable reports.
        /// </summary>
        private string videoPath;
        /// <summary>
        /// Tracks whether this class last started playback, so UpdateVideoPath stops the old video
        /// before loading a new one.
        /// </summary>
        private bool isPlaying = false;
        private const string VIDEO_FILE_EXTENSION = ".mp4";
        private const string PRODUCT = "Product";
        private const string OEM = "OEM";
        private const string VIDEO_PATH = "Video";
        /// <summary>
        /// Resource key prefixes joined to a profile Id, e.g. "ImageProfile" + "Game" gives the key
        /// "ImageProfileGame".
        /// </summary>
        protected const string IMGPREFIX = "ImageProfile"; 
        protected const string LIMGPREFIX = "ImageLargeProfile";

        public string DeviceName
        {
            get { return device.DeviceName; }
        }

        /// <summary>
        /// Takes the two bytes at offset 2 of the first endpoint's SubsystemId; on a little-endian
        /// machine with a 32-bit id these are the high 16 bits, so 0x12345678 yields 0x1234. With
        /// no endpoints it is 0.
        /// </summary>
        public short VendorId
        {
            get { return device.DeviceEndpoints.Count > 0 ? BitConverter.ToInt16(BitConverter.GetBytes(device.DeviceEndpoints[0].HardwareInfo.SubsystemId), 2) : (short)0; }
        }

        public MediaElement ProfileMediaElement
        {
            get { return mediaElement; }
        }

        public Profile SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                // Null and re-picking the current profile are ignored, so neither sends an event
                // nor reloads the video.
                if (value != null && value != selectedProfile)
                {
                    selectedProfile = value;
                    GoogleAnalyticsTracker.Instance.SendEvent("BlasterX Experience", "Preset Selection", selectedProfile.Id, 0);
                    SimpleEventDispatcher.Fire(SimpleEventType.ON_PAGE_SWITCH);
                    // The field is already updated here, so anything reading SelectedProfile
                    // during these calls sees the new profile.
                    profileManager?.SetActiveProfileId(value.Id);
                    RaisePropertyChanged(() => SelectedProfile);

                    UpdateVideoPath();
                }
            }
        }

        public DashboardPageViewModel(Talrerio.Platform.Devices.Models.Device device) : base(device)
        {
            // With a null device nothing is created: the commands, sub-view-models, media element
            // and profile list all stay null.
            if (device != null)
            {
                profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
                BuildProfileList();

                // Assigned to the field rather than the property, so construction sends no
                // analytics or page-switch event and does not write the active profile back.
                selectedProfile = profileManager.GetActiveProfile();

                profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
                profileManager.ProfileListChangedHandler += ProfileListChangedHandler;

                EqPageViewModel = new EqPageViewModel(device);
                AcousticEnginePageViewModel = new AcousticEnginePageViewModel(device);
                VoiceMorphPageViewModel = new VoiceMorphPageViewModel(device);
                VoiceClarityPageViewModel = new VoiceClarityPageViewModel(device);

                Scout2PageViewModel = new Scout2PageViewModel(device);
                Reality3DPageViewModel = new Reality3DPageViewModel(device);
                EnvironmentPageViewModel = new EnvironmentPageViewModel(device);

                mediaElement = new MediaElement();
                mediaElement.Stretch = System.Windows.Media.Stretch.UniformToFill;
                // Manual means WPF does not change the media state when the element is unloaded;
                // playback is left to this class.
                mediaElement.UnloadedBehavior = System.Windows.Controls.MediaState.Manual;
                mediaElement.MediaEnded += OnVideoEnded;

                ClickToNavigatingCommand = new RelayCommand<MouseButtonEventArgs>(Navigating);
                LoadedCommand = new ZalnoBex.UI.Framework.ViewModels.RelayCommand(OnLoadCompleted);
            }
        }

        /// <summary>
        /// The first video is loaded when the view raises LoadedCommand, not in the constructor.
        /// </summary>
        private void OnLoadCompleted(object obj)
        {
            UpdateVideoPath();
        }

        protected void Navigating(MouseButtonEventArgs e)
        {
            // Only clicks whose source is a Grid are handled; an unlisted grid name matches no
            // case and nothing is invoked. For example, gridEQPanel sends ("resSound",
            // "resEQUpperCase").
            if (e.Source is Grid)
            {
                var name = ((Grid)e.Source).Name;
                switch (name)
                {
                    case "gridReality3DPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resReality3DTitle");
                        break;
                    case "gridEQPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resEQUpperCase");
                        break;
                    case "gridSBXPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resAcEngineUpperCase");
                        break;
                    case "gridScout2Panel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "resScout2Title");
                        break;
                    case "gridVoiceMorphPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resVoice", "resVoiceMorphUpperCase");
                        break;
                    case "gridVoiceClarityPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resVoice", "resClarityUpperCase");
                        break;
                    case "gridEnvironmentPanel":
                        ProductPageNavigatingEventHandler?.Invoke("resSound", "EAXEnvironmentFeatureTitle");
                        break;
                }
            }
        }

        #region Video
        /// <summary>
        /// Restarts the clip one second in rather than at zero, so the video loops without
        /// replaying its first second.
        /// </summary>
        private void OnVideoEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            isPlaying = false;
            mediaElement.Position = new TimeSpan(0, 0, 1);
            mediaElement.Play();
            isPlaying = true;
        }

        /// <summary>
        /// Called by the profile manager; looks the Id up in the current ProfileList and sets the
        /// field directly, so no analytics event is sent and the Id is not written back to the
        /// manager. If no profile matches, no notification or video reload happens.
        /// </summary>
        private void ActiveProfileChangedHandler(string Id)
        {
            selectedProfile = ProfileList.FirstOrDefault(p => p.Id == Id);

            if (selectedProfile != null)
            {
                RaisePropertyChanged(() => SelectedProfile);

                UpdateVideoPath();
            }

        }
        #endregion
        private void ProfileListChangedHandler()
        {
            BuildProfileList();
        }

        /// <summary>
        /// Replaces the collection instead of editing it, so bindings pick up the new list through
        /// the ProfileList notification raised at the end of GetProfileNames.
        /// </summary>
        private void BuildProfileList()
        {
            ProfileList = new ObservableCollection<Profile>(profileManager?.GetProfileList());
            GetProfileNames();
        }

        /// <summary>
        /// Runs on every list rebuild and on UI language change. Only normal profiles get localized
        /// text: the name falls back to the Id and the short description keeps its current value
        /// when no resource is found. Images are looked up for every profile.
        /// </summary>
        protected virtual void GetProfileNames()
        {
            foreach (Profile profile in ProfileList)
            {
                if (profile.Type == Profile.ProfileType.ProfileTypeNormal)
                {
                    var name = Utility.GetResourceString(profile.Id);
                    profile.Name = string.IsNullOrEmpty(name) ? profile.Id : name;

                    var descriptionShort = Utility.GetResourceString(profile.Id + "ShortDiscription");
                    profile.DescriptionShort = string.IsNullOrEmpty(descriptionShort) ? profile.DescriptionShort : descriptionShort;
                }

                var imageSmall = Utility.GetResourceString(IMGPREFIX + profile.Id);
                // When the resource exists, the small image is set to the key itself, whereas the
                // large image below takes the looked-up resource value.
                profile.ImageSmall = string.IsNullOrEmpty(imageSmall) ? profile.ImageSmall : IMGPREFIX + profile.Id;

                var imageLarge = Utility.GetResourceString(LIMGPREFIX + profile.Id);
                profile.ImageLarge = string.IsNullOrEmpty(imageLarge) ? profile.ImageLarge : imageLarge;
            }


            RaisePropertyChanged(() => ProfileList);
        }

        /// <summary>
        /// Builds Product/&lt;DeviceName&gt;/OEM/Video/&lt;VendorId as 4 hex digits&gt;&lt;profile
        /// Id&gt;.mp4 under the app domain path; e.g. VendorId 0x1234 and profile "Game" give the
        /// file 1234Game.mp4.
        /// </summary>
        private void UpdateVideoPath()
        {
            if (isPlaying)
            {
                mediaElement.Stop();
                isPlaying = false;
            }

            videoPath = Utility.GetAppDomainPath(PRODUCT + Path.DirectorySeparatorChar +
                                                            device.DeviceName + Path.DirectorySeparatorChar +
                                                            OEM + Path.DirectorySeparatorChar +
                                                            VIDEO_PATH + Path.DirectorySeparatorChar +
                                                            VendorId.ToString("X4") + selectedProfile.Id + VIDEO_FILE_EXTENSION);
            // A missing file clears videoPath, and the availability notification below fires
            // either way so the view can hide or show the video.
            if (File.Exists(videoPath))
            {
                mediaElement.Source = new Uri(videoPath);
                mediaElement.Play();
                isPlaying = true;
            }
            else
            {
                videoPath = null;
            }
            RaisePropertyChanged(() => IsOEMVideoPathAvailable);
        }

        public bool IsOEMVideoPathAvailable
        {
            get { return videoPath != null; }
        }

        /// <summary>
        /// Rebinds the profile manager to the device whenever the selected endpoints change.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(Talrerio.Platform.Devices.Models.DeviceEvent deviceEvent)
        {
            profileManager.SetDevice(device);
        }

        /// <summary>
        /// Re-localizes names and descriptions in place and re-raises ProfileList.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            GetProfileNames();
        }
    }
}
