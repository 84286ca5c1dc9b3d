/*
 * Drives a page that switches an audio device's SXFi feature on and off and puts a signed-in
 * user's personal RRData and head profile onto that device. The constructor restores the saved
 * cloud token and binds to the device feature. Sign-in, sign-out, account switch and refresh all
 * lead to UpdateSXFiState, which shows a progress dialog while SyncHeadMappingProfile runs. That
 * sync fetches user data and head profiles (UpdateProfile), reuses or downloads RRData
 * (LoadPersonalRRData, DownloadRRData), then writes it to the device. The token, cached RRData,
 * load flag and signed-in id are shared state that DiscardCurrentUserData resets together.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Utils;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SuperXFi.CloudSDK;
using Talrerio.SuperXFi.CloudSDK.Client;
using Talrerio.SXFiConnect.SX.ViewModels.Dashboard;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Text;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using ZalnoBex.UI.Framework.Views;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.SXFiConnect.SX.Converters;

namespace Talrerio.SXFiConnect.SX.ViewModels.Sound
{
    public class SuperXFiPageViewModel : ProductPageViewModel
    {
        public ProductPageNavigatingDelegate ProductPageNavigatingEventHandler;

        private bool isSXFiEnabled;
        /// <summary>
        /// Set once RRData and the user profile blob have been written to the device; while it is
        /// true, SyncHeadMappingProfile skips the upload. LoadPersonalRRData clears it when the
        /// cloud reports a different MasterRRID.
        /// </summary>
        private bool isProfileLoaded;
        /// <summary>
        /// True when, with no token, the device holds a profile blob whose email is valid.
        /// </summary>
        private bool isUserProfileAvailable;
        private bool isSignedInSXFi;
        private bool isLoadingProfile;

        /// <summary>
        /// Cloud client, created on the first UpdateSXFiState call and reused afterwards by
        /// SelectHeadProfile, UpdateProfile and the RRData methods.
        /// </summary>
        private ISuperXFiCloud SXFiCloud;
        private string sxfiCloudToken;
        private string signedInUserId;
        private string lastProfileUserId;
        private string lastProfileDateString;
        private SXFiUserProfile userProfile;
        /// <summary>
        /// RRData cached for the signed-in account; the MasterRRID of its first entry decides
        /// whether a new download is needed and is saved to settings.
        /// </summary>
        private List<RRData> PersonalRRData;

        /// <summary>
        /// Device feature handle; it is null when the device has no render endpoint or binding
        /// failed, and that also makes the page unavailable.
        /// </summary>
        private IAggregatedFeatureAsync SXFiFeature;

        /// <summary>
        /// Dispatcher of the thread that constructs the view model, used to send page-availability
        /// updates and error prompts back to that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public bool IsSXFiEnabled { get => isSXFiEnabled; set { isSXFiEnabled = value; RaisePropertyChanged(() => IsSXFiEnabled); } }
        public bool IsProfileLoaded { get => isProfileLoaded; set { isProfileLoaded = value; RaisePropertyChanged(() => IsProfileLoaded); } }
        public bool IsUserProfileAvailable { get => isUserProfileAvailable; set { isUserProfileAvailable = value; RaisePropertyChanged(() => IsUserProfileAvailable); } }
        public bool IsSignedInSXFi { get => isSignedInSXFi; set { isSignedInSXFi = value; RaisePropertyChanged(() => IsSignedInSXFi); } }

        private ListCollectionView recentHeadProfiles;
        public ListCollectionView RecentHeadProfiles { get => recentHeadProfiles; set { recentHeadProfiles = value; RaisePropertyChanged(() => RecentHeadProfiles); } }

        private HeadProfileData selectedHeadProfile;

        /// <summary>
        /// The setter does not store the value itself. SelectHeadProfile assigns the backing field
        /// only after the cloud accepts the choice, so a failed selection keeps the old profile.
        /// </summary>
        public HeadProfileData SelectedHeadProfile
        {
            get => selectedHeadProfile;
            set
            {
                if (selectedHeadProfile != value)
                {
                    SelectHeadProfile(value);
                }
            }
        }

        public string SignedInUserId { get => signedInUserId; set { signedInUserId = value; RaisePropertyChanged(() => SignedInUserId); } }
        /// <summary>
        /// Sends an analytics event only when the value actually changes; null is reported as no
        /// device mapping and any other value as a personal mapping.
        /// </summary>
        public string LastProfileUserId { get => lastProfileUserId; set { if (lastProfileUserId != value) { lastProfileUserId = value; RaisePropertyChanged(() => LastProfileUserId); GoogleAnalyticsTracker.Instance.SendEvent("Super X-Fi", "Headmapping Selection", lastProfileUserId == null ? "Device No Mapping" : "Device Personal Mapping", 0L); } } }
        public string LastProfileDateString { get => lastProfileDateString; set { lastProfileDateString = value; RaisePropertyChanged(() => LastProfileDateString); } }

        public RelayCommand ToggleSXFiCommand { get; set; }
        public RelayCommand OpenHyperlinkCommand { get; set; }
        public RelayCommand SignInCommand { get; set; }
        public RelayCommand SignOutCommand { get; set; }
        public RelayCommand SwitchAccountCommand { get; set; }
        public RelayCommand UpdateSXFiStateCommand { get; set; }

        /// <summary>
        /// Every assignment, including null from DiscardCurrentUserData, is saved to the user
        /// settings, so SyncHeadMappingProfile can reread the token from settings and still see a
        /// new sign-in.
        /// </summary>
        private string SXFICloudToken { get => sxfiCloudToken; set { sxfiCloudToken = value; UserManager.Instance.SuperXFiSettings.UpdateSXFiToken(sxfiCloudToken); } }

        private readonly AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Loads the saved token before binding the device feature; if binding throws, the feature
        /// stays null and the page starts out unavailable.
        /// </summary>
        public SuperXFiPageViewModel(Device device) : base(device)
        {
            ToggleSXFiCommand = new RelayCommand(ToggleSuperXFi);
            OpenHyperlinkCommand = new RelayCommand(OpenHyperlink);
            SignInCommand = new RelayCommand(SignIn);
            SignOutCommand = new RelayCommand(SignOut);
            SwitchAccountCommand = new RelayCommand(SwitchAccount);
            UpdateSXFiStateCommand = new RelayCommand(UpdateSXFiState);

            // Used by IsActiveSpeakerConfig to decide which RRData entry matches the current
            // speaker layout.
            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);

            InitializeSuperXFiUser();
            InitializeSuperXFiFeature(device);
            IsPageAvailable = SXFiFeature != null;
        }

        public void InitializeSuperXFiUser()
        {
            SXFICloudToken = UserManager.Instance.SuperXFiSettings.GetSXFiToken();
        }

        public void InitializeSuperXFiFeature(Device device)
        {
            try
            {
                // Binds to the render-side feature and routes both its parameter-change and toggle
                // events to OnSXFiChanged.
                SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId", EDataFlow.eRender);
                SXFiFeature.EffectParameterValueChangedHanlder += (OnSXFiChanged);
                SXFiFeature.FeatureToggledHandler += (OnSXFiChanged);
                // Blocks until the device reports its enabled state and sets the backing field
                // directly, so no property-changed notification is raised here.
                isSXFiEnabled = Task.Run(() => { return SXFiFeature.IsEnabled(); }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error("Error starting sxfi device.", ex);
                Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resFailedToContactDeviceError"), device.DeviceName), null);
            }
        }

        /// <summary>
        /// Handles both feature events by reading the enabled state again through the public
        /// setter, so bindings refresh; a failure is logged and reported in a message box.
        /// </summary>
        private async void OnSXFiChanged(object parameters)
        {
            try
            {
                IsSXFiEnabled = await SXFiFeature.IsEnabled();
            }
            catch (Exception ex)
            {
                Logger.Info("Failed retrieving enabled state of super xfi feature", ex);
                Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resFailedToContactDeviceError"), device.DeviceName), null);
            }
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Losing the last render endpoint drops the feature handle; removing other endpoints
            // leaves it in place.
            if (deviceEvent.EventType == DeviceEventType.DeviceEndpointRemoved)
            {
                if (!device.DeviceEndpoints.Any(e => e.DataFlow == EDataFlow.eRender))
                {
                    SXFiFeature = null;
                }
            }
            else if (deviceEvent.EventType == DeviceEventType.DeviceEndpointAdded)
            {
                // Binds again only when a render endpoint exists and no handle is held, which
                // avoids subscribing to the events twice.
                if (device.DeviceEndpoints.Any(e => e.DataFlow == EDataFlow.eRender) && SXFiFeature == null)
                {
                    InitializeSuperXFiFeature(device);
                }
            }

            // Availability is compared and updated on the dispatcher at DataBind priority, and the
            // page event fires only when availability actually changes.
            mainThreadDispatcher.BeginInvoke(
              new Action(() =>
              {
                  bool sxfiFeatureAvailable = SXFiFeature != null;
                  if (IsPageAvailable != sxfiFeatureAvailable)
                  {
                      IsPageAvailable = sxfiFeatureAvailable;
                      ProductPageViewModelEventOccurred(this, sxfiFeatureAvailable ? new ProductPageViewModelEvent(ProductPageViewModelEventType.PageAvailable, "EAXEnvironmentFeatureTitle") :
                                                                              new ProductPageViewModelEvent(ProductPageViewModelEventType.PageUnavailable, "EAXEnvironmentFeatureTitle"));
                  }
              }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// With no token this does nothing.
        /// </summary>
        private async void SelectHeadProfile(HeadProfileData newProfile)
        {
            Logger.Info("Select head profile: " + newProfile?.Profile.Id);
            if (!string.IsNullOrEmpty(SXFICloudToken))
            {
                // Kept so the selection can be rolled back if the cloud call throws.
                HeadProfileData previousProfile  = selectedHeadProfile;
                try
                {
                    await SXFiCloud.SelectRecentHeadProfile(SXFICloudToken, newProfile.Profile.Id);
                    selectedHeadProfile = newProfile;
                    // After the cloud accepts the choice, a full refresh runs, so a changed
                    // MasterRRID leads to new RRData being fetched.
                    UpdateSXFiState(null);
                    GoogleAnalyticsTracker.Instance.SendEvent("Super X-Fi", "Headmapping Selection", "User Personal Mapping", 0L);
                }
                catch (Exception ex)
                {
                    Logger.Info(string.Format("Failed to select recent head profile with id {0}", newProfile?.Profile.Id), ex);
                    selectedHeadProfile = previousProfile;
                    // The prompt runs on the dispatcher thread; OK retries a full refresh, not the
                    // selection itself.
                    await mainThreadDispatcher.InvokeAsync(() =>
                    {
                        if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resFailDownloadHeadMapping", "Fail to download your Head Mapping. Please try again"), Utility.GetLocalizedValue<string>("resUpdateFailed", "Update Failed"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            UpdateSXFiState(null);
                        }
                    });
                }
                // Raised on both paths, so a bound selector shows the stored selection again after
                // a failure.
                RaisePropertyChanged(() => SelectedHeadProfile);
            }
        }

        /// <summary>
        /// State changes only when the dialog is confirmed; the dialog's token is stored, and saved
        /// to settings by the setter, before the refresh.
        /// </summary>
        private void SignIn(object args)
        {
            var login = new Views.Sound.SuperXFiLoginDialog(device);
            login.Owner = Application.Current.MainWindow;
            if (login.ShowDialog() == true)
            {
                SXFICloudToken = login.Token;
                UpdateSXFiState(null);
            }
        }

        private void SignOut(object args)
        {
            DiscardCurrentUserData();
            UpdateSXFiState(null);
        }

        private void SwitchAccount(object args)
        {
            var login = new Views.Sound.SuperXFiLoginDialog(device);
            login.Owner = Application.Current.MainWindow;
            if (login.ShowDialog() == true)
            {
                // Current user data is discarded only after the new login is confirmed, so
                // cancelling keeps the current account.
                DiscardCurrentUserData();
                SXFICloudToken = login.Token;
                UpdateSXFiState(null);
            }
        }

        private void OpenHyperlink(object args)
        {
            // Any argument that is not a string is ignored.
            if (args is string)
            {
                Utility.ProcessStart(args as string);
            }
        }

        private async void UpdateSXFiState(object args)
        {
            if (SXFiCloud == null)
            {
                SXFiCloud = new SuperXFiCloud("YOUR_SUPERXFI_CLOUD_API_KEY");
            }

            var dialog = new ProgressMessageBox();

            Task<MessageBoxResult> dialogTask = null;
            bool success = false;
            try
            {
                dialog.Owner = Application.Current.MainWindow;
                // The dialog task is started but not awaited yet, so the sync runs while the
                // progress box is open and can update its message.
                dialogTask = dialog.ShowDialogAsync(Utility.GetLocalizedValue<string>("resDownloadingHeadProfile", "Downloading your Head Mapping."),
                                                    Utility.GetLocalizedValue<string>("resLoadingSXFiProfile", "Updating Your Super X-Fi Head Mapping"));

                await SyncHeadMappingProfile(dialog);
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.ToString());
            }

            // Closing the dialog completes dialogTask; awaiting it afterwards lets the dialog
            // finish before any error prompt appears.
            dialog.Close();
            await dialogTask;

            // Only exceptions that escape SyncHeadMappingProfile reach this path, since it absorbs
            // cloud errors on the signed-in path by discarding user data.
            if (!success)
            {
                // OK calls this method again, so the user can retry as often as they like until a
                // sync succeeds or they cancel.
                await mainThreadDispatcher.InvokeAsync(() =>
                {
                    if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resFailDownloadHeadMapping", "Fail to download your Head Mapping. Please try again"), Utility.GetLocalizedValue<string>("resUpdateFailed", "Update Failed"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        UpdateSXFiState(null);
                    }
                });
                return;
            }

            // The sync may have discarded the token, so the signed-in flag is set only if a token
            // remains.
            if (!string.IsNullOrEmpty(SXFICloudToken))
            {
                IsSignedInSXFi = true;
            }
        }

        private async Task SyncHeadMappingProfile(ProgressMessageBox messageBox)
        {
            // Rereads the token from settings; because the property setter saves every change,
            // this matches the latest sign-in or sign-out.
            SXFICloudToken = UserManager.Instance.SuperXFiSettings.GetSXFiToken();

            if (!string.IsNullOrEmpty(SXFICloudToken))
            {
                try
                {
                    await UpdateProfile();

                    await LoadPersonalRRData();
                }
                catch (Exception ex)
                {
                    Logger.Info("Error calling Super X-Fi cloud", ex);
                    // Any cloud error signs the user out locally, which clears the token, the user
                    // id and the cached RRData.
                    DiscardCurrentUserData();
                }
            }
            else
            {
                // Clearing PersonalRRData here means the upload block below is skipped on this
                // path; only the profile already stored on the device is checked.
                DiscardCurrentUserData();
                Logger.Info("Not logged in, checking for loaded user profile");
                try
                {
                    var userProfileData = await SXFiFeature?.GetValue<byte[]>("SuperXFiUserProfileParameterId");
                    userProfile = new SXFiUserProfile(userProfileData);
                    // Only a profile with a well-formed email is shown, masked by MaskUserEmail;
                    // otherwise the shown user and date are cleared.
                    if (userProfile != null && !String.IsNullOrEmpty(userProfile.Email) && EmailAddressValidity.IsEmailValid(userProfile.Email))
                    {
                        LastProfileUserId = MaskUserEmail(userProfile.Email);
                        LastProfileDateString = (string)new DateTimeConverter().Convert(userProfile.Date, typeof (string), null, null);
                        IsUserProfileAvailable = true;
                    }
                    else
                    {
                        LastProfileUserId = null;
                        LastProfileDateString = null;
                    }
                }
                catch (ArgumentException ex)
                {
                    Logger.Info("Failed to check for for loaded user profile", ex);
                }
            }

            // Uploads only when RRData is cached and not yet written, so repeated refreshes with
            // an unchanged MasterRRID do not write to the device again.
            if (PersonalRRData != null && PersonalRRData.Count > 0 && !isProfileLoaded)
            {
                Logger.Info("Loading personal sxfi profile");
                try
                {
                    // Progress starts at 25% and rises by 25 per entry: with three entries the
                    // messages read 25, 50 and 75, and the message after the loop shows 100.
                    int percent = 25;
                    foreach (RRData d in PersonalRRData)
                    {
                        messageBox.SetMessage(string.Format(Utility.GetLocalizedValue<string>("resSXFILoadingHeadMapping", "Loading Head Mapping to your device ({0}%)."), percent));

                        // Entries that match the active speaker configuration go to the
                        // room-response parameter; all others go to the store-only parameter.
                        if (IsActiveSpeakerConfig(d.ChannelFormat))
                        {
                            await SXFiFeature?.SetValue<byte[]>(d.Data, "SuperXFiRoomResponseParameterId");
                        }
                        else
                        {
                            await SXFiFeature?.SetValue<byte[]>(d.Data, "SuperXFiRRStoreOnlyParameterId");
                        }
                        percent += 25;
                    }

                    messageBox.SetMessage(string.Format(Utility.GetLocalizedValue<string>("resSXFILoadingHeadMapping", "Loading Head Mapping to your device ({0}%)."), percent));

                    var profile = SelectedHeadProfile?.Profile;
                    string profileDesc = profile?.Desc;
                    // The profile blob combines the signed-in email, the selected head profile's
                    // description, the first entry's MasterRRID and the profile date, which falls
                    // back to the current time in Unix milliseconds when no profile is selected.
                    userProfile = new SXFiUserProfile(SignedInUserId, profileDesc, PersonalRRData.FirstOrDefault()?.MasterRRID, profile?.Date ?? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());

                    await SXFiFeature?.SetValue<byte[]>(userProfile.GetUserProfileData(), "SuperXFiUserProfileParameterId");

                    IsProfileLoaded = true;
                }
                catch (ArgumentException ex)
                {
                    Logger.Info("Failed to set RRData", ex);
                    // Rethrown so UpdateSXFiState treats the sync as failed and offers a retry.
                    throw ex;
                }
            }
            else if(!string.IsNullOrEmpty(SXFICloudToken)) // Dont send this event if user is not signed in
            {
                // This branch runs when data is missing or already loaded; the check narrows it so
                // a signed-in account without RRData is reported as having no mapping.
                if (PersonalRRData == null || PersonalRRData.Count == 0)
                {  
                    GoogleAnalyticsTracker.Instance.SendEvent("Super X-Fi", "Headmapping Selection", "User No Mapping", 0L);
                }
            }
        }

        /// <summary>
        /// Maps the current speaker channel mask to an SXFi channel and compares its string form
        /// with the entry's format. A missing config, a mask not listed below or a null format
        /// returns false.
        /// </summary>
        private bool IsActiveSpeakerConfig(string channelFormat)
        {
            SpeakerConfig currentSpeakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (currentSpeakerConfig != null)
            {
                Channel? currentSpeakerConfigSXFiChannel = null;
                switch (currentSpeakerConfig.SpeakerChannelMask)
                {
                    case 63:   //0x3f 5.1
                    case 1551: //0x60F 5.1.4 7.1.4
                    case 1599: // 0x63F 5.1.4 7.1.4 Embedded
                        currentSpeakerConfigSXFiChannel = Channel.Channel_RR7_1Ch;
                        break;

                    case 3:   //0x03 Headphone
                        // For example, with a headphone config (mask 3), only entries whose format
                        // equals the converted Channel_RR2Ch string count as active.
                        currentSpeakerConfigSXFiChannel = Channel.Channel_RR2Ch;
                        break;
                }

                if (currentSpeakerConfigSXFiChannel != null)
                {
                    return channelFormat?.Equals(Types.ConvertChannels(currentSpeakerConfigSXFiChannel)) ?? false;
                }
            }

            return false;
        }

        private string MaskUserEmail(string email)
        {
            int index = email.IndexOf("@");
            // An address whose local part has two characters or fewer, or that has no '@' (index
            // -1), is returned unchanged.
            if (index > 2)
            {
                email = email.Substring(0, 1) + String.Concat(Enumerable.Repeat("*", email.Substring(1, index - 2).Count())) + email.Substring(index - 1);
            }
            return email;
        }

        private async Task LoadPersonalRRData()
        {
            var storedMasterRRID = UserManager.Instance.SuperXFiSettings.GetMasterRRID();
            if (!string.IsNullOrEmpty(SXFICloudToken))
            {
                // The cloud's current MasterRRID decides whether the cached list is still current.
                var masterRRID = await SXFiCloud.GetMasterRRID(SXFICloudToken);

                // If cache contains rr data with up-to-date id, reuse it
                // else download new rr data from cloud
                if (PersonalRRData != null && PersonalRRData.Count > 0)
                {
                    if (!PersonalRRData.First().MasterRRID.Equals(masterRRID))
                    {
                        // Clearing the load flag lets SyncHeadMappingProfile write the new data to
                        // the device.
                        isProfileLoaded = false;
                        Logger.Info("Downloading new RRData from cloud.");
                        await DownloadRRData();
                    }
                    else
                    {
                        Logger.Debug("Up-to-date RRData loaded before, reuse");
                    }
                }
                else if (storedMasterRRID != null)
                {
                    // The old stored id is cleared before downloading; DownloadRRData stores a new
                    // one only if data arrives.
                    UserManager.Instance.SuperXFiSettings.UpdateMasterRRID(null);
                    Logger.Info("Downloading new RRData from cloud.");
                    await DownloadRRData();
                }
                else
                {
                    // no RRData found, load
                    Logger.Info("Downloading new RRData from cloud.");
                    await DownloadRRData();
                }
            }
            else
            {
                // With no token nothing is downloaded; a stored id with no cached data behind it
                // is dropped.
                if (PersonalRRData == null || PersonalRRData.Count == 0)
                {
                    if (!string.IsNullOrEmpty(storedMasterRRID))
                    {
                        Logger.Info(string.Format("No file exists for stored RRID {0}. No RRData loaded. Discard stored id", storedMasterRRID));
                        UserManager.Instance.SuperXFiSettings.UpdateMasterRRID(null);
                    }
                    else
                    {
                        Logger.Info("No stored RRID found. No RRData loaded.");
                    }
                }
                else
                {
                    Logger.Debug(string.Format("Use previously loaded RRData with ID {0}", PersonalRRData.First().MasterRRID));
                }
            }
        }

        private async Task DownloadRRData()
        {
            try
            {
                string productAuthIdString = null;

                if (SXFiFeature != null)
                {
                    byte[] productAuthId = null;
                    try
                    {
                        // The product auth id read from the device is sent to the cloud with the
                        // token to request this device's RRData.
                        productAuthId = await SXFiFeature?.GetValue<byte[]>("SuperXFiProductAuthIdParameterId");
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Failed to retrieve product auth id from cdc device", e);
                        // A device read failure is reported but leaves the id null, so no download
                        // is attempted.
                        Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resFailedToContactDeviceError"), device.DeviceName), null);
                    }

                    if (productAuthId != null && productAuthId.Length > 0)
                    {
                        productAuthIdString = Encoding.ASCII.GetString(productAuthId);
                    }

                    if (!String.IsNullOrEmpty(productAuthIdString))
                    {
                        // The ASCII-decoded id is cut at its first NUL character before it is
                        // sent.
                        productAuthIdString = productAuthIdString.Substring(0, productAuthIdString.IndexOf('\0'));
                        var rrData = await SXFiCloud.GetPersonalRRData(SXFICloudToken, productAuthIdString);
                        PersonalRRData = rrData;
                        if (PersonalRRData != null && PersonalRRData.Count > 0)
                        {
                            // Saves the first entry's MasterRRID so later syncs can tell whether
                            // the cache is out of date.
                            UserManager.Instance.SuperXFiSettings.UpdateMasterRRID(PersonalRRData.First().MasterRRID);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so a failed download shows up only as
                // missing RRData and not as a failed sync.
                Logger.Error("Error downloading personal RRdata", e);
            }
        }

        private void DiscardCurrentUserData()
        {
            // Clearing SignedInUserId lets UpdateProfile fetch user data again on the next sync,
            // and setting the token to null also clears it in settings through the property
            // setter; the head profile list and selection are left unchanged.
            IsSignedInSXFi = false;
            SXFICloudToken = null;
            IsProfileLoaded = false;
            SignedInUserId = null;
            PersonalRRData = null;
            LastProfileDateString = null;
            IsUserProfileAvailable = false;
        }

        public async Task UpdateProfile()
        {
            // Runs only when signed in, the client exists and no user id is cached yet, so user
            // data is fetched once per sign-in.
            if (!string.IsNullOrEmpty(SXFICloudToken) && SXFiCloud != null && String.IsNullOrEmpty(SignedInUserId))
            {
                var userData = await SXFiCloud.GetUserData(SXFICloudToken);
                SignedInUserId = userData.Email;

                if (userData.HeadProfileCluster != null)
                {
                    // Recent cloud head profiles and personal measurements are merged into one
                    // list, each tagged with a resource key that later serves as the grouping
                    // Type.
                    List<HeadProfileData> recentHeadProfiles = userData.HeadProfileCluster.Recent.Select(cluster => new HeadProfileData {
                        Profile = cluster,
                        Type = "resSXFIRecentHeadMap"
                    }).ToList();

                    List<HeadProfileData> personalMeasurements = (
                        await SXFiCloud.GetPersonalHeadProfileMeasurments(SXFICloudToken)
                        ).Select(
                        pm => new HeadProfileData
                        {
                            Profile = new HeadProfileClusterInfoDetails()
                            {
                                Id = pm.Id,
                                Date = pm.CreatedAt,
                                Desc = pm.Desc
                            },
                            Type = "resSXFIRecentMeasurements"
                        }).ToList();

                    recentHeadProfiles.AddRange(personalMeasurements);

                    // The account's current cluster is added if neither source listed it, so it
                    // can be preselected below.
                    if (!recentHeadProfiles.Any(data => data.Profile.Id.Equals(userData.HeadProfileCluster.Id)))
                    {
                        recentHeadProfiles.Add(new HeadProfileData()
                        {
                            Profile = new HeadProfileClusterInfoDetails()
                            {
                                Id = userData.HeadProfileCluster.Id,
                                Date = userData.HeadProfileCluster.Date
                            },
                            Type = "resSXFIRecentHeadMap"
                        });
                    }

                    // Newest first by profile date.
                    recentHeadProfiles = recentHeadProfiles.OrderByDescending(profile => profile.Profile.Date).ToList();
                    this.recentHeadProfiles = new ListCollectionView(recentHeadProfiles);
                    // Assigned to the backing field, so the setter does not call SelectHeadProfile
                    // and contact the cloud again.
                    selectedHeadProfile = recentHeadProfiles.FirstOrDefault(data => data.Profile.Id.Equals(userData.HeadProfileCluster.Id));
                    RaisePropertyChanged(() => SelectedHeadProfile);
                    this.recentHeadProfiles.GroupDescriptions.Add(new PropertyGroupDescription("Type"));
                    // Descending order on the Type key puts the "resSXFIRecentMeasurements" group
                    // before "resSXFIRecentHeadMap", since 'M' sorts after 'H'.
                    this.recentHeadProfiles.SortDescriptions.Add(new System.ComponentModel.SortDescription("Type", System.ComponentModel.ListSortDirection.Descending));
                    RaisePropertyChanged(() => RecentHeadProfiles);
                }
            }
        }

        private async void ToggleSuperXFi(object obj)
        {
            try
            {
                // Writes the current IsSXFiEnabled value to the device, then sends an on/off
                // analytics event with the device name.
                await SXFiFeature.SetEnabled(IsSXFiEnabled);
                GoogleAnalyticsTracker.Instance.SendEvent("Super X-Fi", IsSXFiEnabled ? "On" : "Off", device.DeviceName, 0L);
            }
            catch (Exception ex)
            {
                Logger.Info(string.Format("Failed setting SXFi Enabled to {0}", IsSXFiEnabled), ex);
                Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resFailedToContactDeviceError"), device.DeviceName), null);
            }
        }

        protected override void OnUILanguageChanged()
        {
        }
    }
}
