/*
 * A settings page view model for the general section of a device's product page. It covers the app
 * version and cloud updates, UI language, skins, distance units, run-at-startup and legal notices.
 * The constructor sets up legal-notice detection and skins. Initialize must be called afterwards:
 * it checks for an update, fills the parallel language lists, loads distance units, creates the
 * commands and subscribes to dispatcher events. UpdateApplication forces an update check, asks the
 * user, downloads with a progress dialog, then launches the installer and shuts the app down. Most
 * state is read from and written back to UserManager.Instance.UserSettingsIO.
 */
using Talrerio.Platform.Storage;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.UI.Framework.Resources;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views.AppUpdate;
using log4net;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.Settings
{
    public class CloudUpdateGeneralSettingsPageViewModel : ProductPageViewModel
    {
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Assembly version, set in InitializeUpdaterAsync; the Version property and the update
        /// calls read it.
        /// </summary>
        protected Version version;

        /// <summary>
        /// Raised with the HasUpdate result after the startup check, and with true when a forced
        /// check finds an update.
        /// </summary>
        public event UpdateAvailableDelegate UpdateAvailableHandler;

        public ObservableCollection<DistanceUnitViewModel> DistanceUnitViewModels { get; set; } = new ObservableCollection<DistanceUnitViewModel>();

        public IUpdater Updater
        {
            get; set;
        }

        public ILanguageService LanguageService { get; set; } = new DefaultLanguageService();

        public string SoftwareName { get; }
        
        public GalaSoft.MvvmLight.Command.RelayCommand ApplicationUpdateCommand { get; private set; }

        public ViewModels.RelayCommand ShowPrivacyPolicyCommand { get; private set; }

        public ViewModels.RelayCommand ShowLegalNoticeCommand { get; private set; }

        public ViewModels.RelayCommand AutoRunCommand { get; private set; }

        /// <summary>
        /// Parallel to languageTags: the culture name at index i is shown as the tag at index i.
        /// Index 0 holds an empty name, meaning follow Windows.
        /// </summary>
        private List<string> languages = new List<string>();
        private List<string> languageTags = new List<string>();
        

        private List<string> productEndpointTags = new List<string>();
        public virtual string Version
        {
            get
            {
                return version.ToString() + (version_subfix.Length > 0 ? " (" + version_subfix + ")" : ""); 
            }
        }

        private List<Skin> _Skins;
        public List<Skin> Skins
        {
            get => _Skins;
            // The reference comparison means assigning the same list instance raises no change
            // notification.
            set
            {
                if (_Skins != value)
                {
                    _Skins = value;
                    RaisePropertyChanged(() => Skins);
                }
            }
        }

        public ViewModels.RelayCommand SelectSkinCommand { get; set; }

        private Skin _SelectedSkin;
        public Skin SelectedSkin
        {
            get => _SelectedSkin;
            set
            {
                if (_SelectedSkin != value)
                {
                    _SelectedSkin = value;
                    RaisePropertyChanged(() => SelectedSkin);
                }
            }
        }

        /// <summary>
        /// Returns the display tags, not culture names; SelectedLanguage also holds a tag.
        /// </summary>
        public List<string> Languages
        {
            get { return languageTags; }
        }

        public List<string> Endpoints
        {
            get { return productEndpointTags; }
        }

        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            // A changed tag is applied to the app before the change is announced. If
            // ChangeAppLanguage throws, the field keeps the new tag but no notification is raised.
            set
            {
                if (value != selectedLanguage)
                {
                    selectedLanguage = value;
                    ChangeAppLanguage(selectedLanguage);
                    RaisePropertyChanged(() => SelectedLanguage);
                }
            }
        }

        private Views.ProgressMessageBox progressMessageBox;
        private bool hasUpdate;
        private bool isRunAtStartUpEnabled;

        private string selectedLanguage;

        public bool IsRunAtStartUpEnabled
        {
            get { return isRunAtStartUpEnabled; }
            set
            {
                isRunAtStartUpEnabled = value;
                RaisePropertyChanged(() => IsRunAtStartUpEnabled);
            }
        }

        public bool HasUpdate
        {
            get { return hasUpdate; }
            set
            {
                hasUpdate = value;
                RaisePropertyChanged(() => HasUpdate);
            }
        }

        public bool HasLegalNoticeFiles { get; private set; }

        protected Views.AppUpdate.DownloadUpdateDialog UpdateDialog;
        /// <summary>
        /// Starts as construction time, so the display shows that time until an update check sets
        /// it from Updater.LastChecked.
        /// </summary>
        protected DateTime lastCheckUpdateTime = DateTime.Now;

        public string LastCheckUpdateTime
        {
            get
            {
                // A stored time later than the current clock is shown as "-" instead of a date.
                if (lastCheckUpdateTime > DateTime.Now) return "-";
                else return lastCheckUpdateTime.ToString();
            }
        }

        private DistanceUnitViewModel _selectedDistanceUnitViewModel;
        public DistanceUnitViewModel SelectedDistanceUnitViewModel
        {
            get
            {
                return _selectedDistanceUnitViewModel;
            }
            // Null is ignored so the stored unit is never overwritten by an empty selection. A
            // real value is persisted as its integer enum value. No change notification is raised
            // here.
            set
            {
                if (value == null)
                {
                    return;
                }
                _selectedDistanceUnitViewModel = value;
                UserManager.Instance.UserSettingsIO.UpdateDistanceUnit((int)_selectedDistanceUnitViewModel.DistUnit);
            }
        }

        private Visibility _distanceUnitVisiblity = Visibility.Collapsed;
        public Visibility DistanceUnitVisiblity
        {
            get
            {
                return _distanceUnitVisiblity;
            }
            set
            {
                _distanceUnitVisiblity = value;
                RaisePropertyChanged(() => DistanceUnitVisiblity);
            }
        }

        protected int versionClickCount = 0;
        protected int developerCount = 0;

        public GalaSoft.MvvmLight.Command.RelayCommand<MouseButtonEventArgs> InternalTestCommand { get; set; }

        /// <summary>
        /// Only the legal-notice check and skin setup run here; version, update state, languages
        /// and commands stay unset until Initialize is called. HasLegalNoticeFiles is computed
        /// once.
        /// </summary>
        public CloudUpdateGeneralSettingsPageViewModel(Device device, string softwareName) : base(device)
        {
            HasLegalNoticeFiles = GetProductLegalNoticeFiles() != null;
            SoftwareName = softwareName;
            InitializeSkinSupport(device);
            InternalTestCommand = new GalaSoft.MvvmLight.Command.RelayCommand<MouseButtonEventArgs>(OnInternalTestClick);
        }

        /// <summary>
        /// Reapplies the persisted skin when its tag parses and is in Skins, the list set by
        /// InitializeSkinSupport. Otherwise it only shows the skin currently active in
        /// SkinResourceDictionary, without changing it.
        /// </summary>
        public void RefreshSelectedSkin()
        {
            string selectedSkinTag = UserManager.Instance.UserSettingsIO.GetSkin();
            Skin userSkin;
            if (!string.IsNullOrEmpty(selectedSkinTag) && Skin.TryParse(selectedSkinTag, out userSkin) && Skins.Contains(userSkin))
            {
                SelectedSkin = userSkin;
                SelectSkin(userSkin);
            }
            else
            {
                SelectedSkin = SkinResourceDictionary.Skin;
            }
        }

        private void InitializeSkinSupport(Device device)
        {
            // Skin support needs both an app that implements ISkinnedApp and one of the two device
            // names. In any other case Skins, SelectedSkin and SelectSkinCommand keep their
            // previous values.
            ISkinnedApp app = Application.Current as ISkinnedApp;
            if (app != null)
            {
                if (device.DeviceName == "SXGame" || device.DeviceName == "SXAirGamer")
                {
                    //List available Skins
                    Skins = app.Skins;
                    SelectedSkin = SkinResourceDictionary.Skin;
                    SelectSkinCommand = new ViewModels.RelayCommand(SelectSkin);
                }
            }
        }

        /// <summary>
        /// Does nothing when SelectedSkin is already the active skin. Otherwise it switches the app
        /// skin and stores SelectedSkin.ToString(), which RefreshSelectedSkin later reads back with
        /// Skin.TryParse.
        /// </summary>
        private void SelectSkin(object obj)
        {
            ISkinnedApp app = Application.Current as ISkinnedApp;
            if (app != null && SkinResourceDictionary.Skin != SelectedSkin)
            {
                if (app != null)
                {
                    app.ChangeSkin(SelectedSkin);
                }

                UserManager.Instance.UserSettingsIO.UpdateSkin(SelectedSkin.ToString());
            }
        }
        protected virtual void OnInternalTestClick(MouseButtonEventArgs obj)
        {
            if (obj.ChangedButton == MouseButton.Right)
            {
                if (versionClickCount < 8)
                {
                    versionClickCount++;
                    if (versionClickCount == 8)
                    {
                        //Dev Tools Enabled
                        version = new Version(version.Major, version.Minor, 0, version.Revision);
                        RaisePropertyChanged(() => Version);
                    }
                }
            }
        }
        /// <summary>
        /// Empty hook that Initialize calls after the version and update state are set; derived
        /// classes can override it.
        /// </summary>
        protected virtual void UpdateVersion()
        {

        }
        private string version_subfix = "";
        public virtual void Initialize()
        {
            Task.Run(() =>
            {
                return InitializeUpdaterAsync();
            }).GetAwaiter().GetResult(); //this code is to avoid deadlock caused by switching to the main context.

            // The order matters: the updater sets the version before UpdateVersion runs, and the
            // dispatcher subscription comes last, after the stored auto-run state has been read.
            InitializeLanguageSelection();
            InitializeDistanceUnit();
            ShowPrivacyPolicyCommand = new ViewModels.RelayCommand(ShowPrivacyPolicy);
            ShowLegalNoticeCommand = new ViewModels.RelayCommand(ShowLegalNotice);
            IsRunAtStartUpEnabled = UserManager.Instance.UserSettingsIO.GetAutoRun();
            AutoRunCommand = new ViewModels.RelayCommand(RunAtSystemStartUp);
            UpdateVersion();
            SimpleEventDispatcher.Handler += HandleSimpleEvent;
        }
        /// <summary>
        /// Uses the version of the assembly containing this class, not the entry assembly. Here the
        /// update check is not forced (no third argument), unlike UpdateApplication.
        /// </summary>
        protected virtual async Task InitializeUpdaterAsync()
        {
            Updater = ProductPackageManager.Instance;
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            this.version = version;
            RaisePropertyChanged(() => Version);
            ApplicationUpdateCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UpdateApplication);
            HasUpdate = await Updater?.HasUpdateAsync(SoftwareName, version);
            lastCheckUpdateTime = Updater.LastChecked;
            RaisePropertyChanged(() => LastCheckUpdateTime);

            UpdateAvailableHandler?.Invoke(HasUpdate);
        }

        /// <summary>
        /// Builds the two parallel lists with the follow-Windows entry at index 0; the language
        /// service adds the rest. A stored name that is not found, including an empty one, selects
        /// index 0. For example, a stored name found at index 3 selects languageTags[3].
        /// </summary>
        protected virtual void InitializeLanguageSelection()
        {
            languages.Add("");
            languageTags.Add(Utility.GetLocalizedValue<string>("resStrFollowWindowsDefault"));

            LanguageService.EnrichSupportedLanguages(device.DeviceName, languages, languageTags);

            string selectedLanguage = UserManager.Instance.UserSettingsIO.GetSelectedLanguage();
            // The field is assigned directly, not the property, so loading the stored choice does
            // not call ChangeAppLanguage or write the setting back.
            if (languages.Count > 0)
            {
                this.selectedLanguage = languageTags[languages.IndexOf(selectedLanguage) >= 0 ? languages.IndexOf(selectedLanguage) : 0];
            }

            VerifyIsLanguageSupported(); //Warning: This function will modify CultureInfo.DefaultThreadCurrentCulture if it finds an unsupported languate in the Windows config
        }

        protected virtual void InitializeDistanceUnit()
        {
            // The unit selector becomes visible only when the device exposes the aggregated
            // calibration feature. Without it the list stays empty and the selector stays
            // collapsed.
            var feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId");
            if (feature != null)
            {
                _distanceUnitVisiblity = Visibility.Visible;
                RefreshDistUnitViewModel();
            }
        }

        /// <summary>
        /// Nulling the field after closing makes a second call a no-op.
        /// </summary>
        private void CloseAndReleaseUpdateDialog()
        {
            if (UpdateDialog != null)
            {
                UpdateDialog.Close();
                UpdateDialog = null;
            }
        }

        private void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            // Other event types are ignored. An AutoRun event re-reads the stored flag so the
            // checkbox follows changes made elsewhere.
            if (SimpleEventType.AutoRun == simpleEventType)
            {
                IsRunAtStartUpEnabled = UserManager.Instance.UserSettingsIO.GetAutoRun();
            }
        }

        /// <summary>
        /// Applies whatever value IsRunAtStartUpEnabled holds when the command runs: first to the
        /// system, then to the stored user settings.
        /// </summary>
        private void RunAtSystemStartUp(object obj)
        {
            Utility.RunAtSystemStartUp(isRunAtStartUpEnabled);
            UserManager.Instance.UserSettingsIO.SetAutoRun(isRunAtStartUpEnabled);
        }

        protected virtual async void UpdateApplication()
        {   
            var softwareId = SoftwareName;
            try
            {
                // Passing true forces a fresh check. The product config is fetched only for the
                // version number shown in the prompt. Any failure in this block is logged,
                // reported as a failed check and ends the method.
                var updateAvailable = await Updater?.HasUpdateAsync(softwareId, version, true);
                var config = await ProductConfigService.Instance.GetProductConfigAsync(softwareId, false);
                lastCheckUpdateTime = Updater.LastChecked;
                RaisePropertyChanged(() => LastCheckUpdateTime);

                if (updateAvailable)
                {
                    HasUpdate = true;
                    UpdateAvailableHandler?.Invoke(true);
                    var fileSize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.ProductModule);
                    var msgBoxResult = Utility.ShowMessageBoxWithSpecificBtn(string.Format(Utility.GetLocalizedValue<string>("resStrMsgNewAppIsAvailable"), softwareId, config.DeviceAssemblyVersion, FileSizeUtility.SizeSuffix(fileSize)),
                                                                              Utility.GetLocalizedValue<string>("resStrDownload"),
                                                                              Utility.GetLocalizedValue<string>("resUpdateAvailable"),
                                                                              MessageBoxButton.OKCancel);

                    // Only an OK result falls through to the download; Cancel, No or a closed
                    // dialog end the method.
                    switch (msgBoxResult)
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                        case MessageBoxResult.No:
                            return;
                    }
                }
                else
                {
                    Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrMsgAppIsUpToDate")), softwareId, MessageBoxButton.OK);
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error checking for updates ", e);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareId, MessageBoxButton.OK);
                return;
            }

            //Application user isn't going to be forced to update or not.
            //The app is downloading the update files asynchronosly.

            // the user is asked to download update
            progressMessageBox = new Views.ProgressMessageBox();
            if (Application.Current.MainWindow.IsVisible == true)
            {
                progressMessageBox.Owner = Application.Current.MainWindow;
            }

            // The progress handler is subscribed before the download starts so no progress is
            // missed. The dialog task is kept rather than awaited, so the download runs while the
            // dialog is open.
            Updater.DownloadProgressChanged += Updater_DownloadProgressChanged;
            var dialogTask = progressMessageBox.ShowDialogAsync(String.Format(Utility.GetLocalizedValue<string>("resDownloadStatus"), 0), Utility.GetLocalizedValue<string>("resStrDownloadingApplication"));

            FileInfo updateFile = null;
            try
            {
                updateFile = await Updater.UpdateApplicationAsync(softwareId);
            }
            catch (Exception e)
            {
                // A failed download is only logged; updateFile stays null and no installer is
                // started.
                Logger.Error("Error during software update", e);
            }
            // The dialog is closed and the handler removed whether or not the download succeeded.
            // Awaiting the dialog task afterwards lets its show operation finish.
            progressMessageBox.Close();
            Updater.DownloadProgressChanged -= Updater_DownloadProgressChanged;
            await dialogTask;

            // On success the user confirms, the downloaded file is started as the installer, and
            // the app shuts down so the installer can replace it.
            if (updateFile != null && updateFile.Exists)
            {
                Logger.Info("Download of software successful, run installer");
                Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resUpdateSuccessfulContinue"),
                                                      Utility.GetLocalizedValue<string>("resContinue"),
                                                      Utility.GetLocalizedValue<string>("resStrDownloadCompleted"),
                                                      MessageBoxButton.OK);
                
                Utility.ProcessStart(updateFile.FullName);
                Application.Current.Shutdown();
            }
        }

        private void Updater_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (progressMessageBox != null)
            {
                // Uses the same localized format as the initial 0% message, filled with the
                // reported percentage.
                progressMessageBox.SetMessage(String.Format(Utility.GetLocalizedValue<string>("resDownloadStatus"), e.ProgressPercentage));
            }
        }

        /// <summary>
        /// Only the index-0 tag is re-localized. The other tags are copied unchanged and languages
        /// is not touched, so indices stay aligned. A new list instance is assigned so bindings
        /// pick up the change.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            if (languageTags.Count > 0)
            {
                //Remember if it's set to match with windows language
                bool isMatchWindows = (languageTags.IndexOf(selectedLanguage) == 0);

                List<string> newLanguageTags = new List<string>();
                newLanguageTags.Add(Utility.GetLocalizedValue<string>("resStrFollowWindowsDefault"));
                newLanguageTags.AddRange(languageTags.GetRange(1, languageTags.Count - 1));

                languageTags = newLanguageTags;

                RaisePropertyChanged(() => Languages);

                if (isMatchWindows)
                {
                    selectedLanguage = Languages[0];
                    RaisePropertyChanged(() => SelectedLanguage);
                }
            }

            IsRunAtStartUpEnabled = Utility.CheckAutoRunState();
            RaisePropertyChanged(() => HasUpdate);

            // Clearing Skins first forces a change notification even when the app returns the same
            // list instance again.
            Skins = null;
            InitializeSkinSupport(device); //Refresh the Skin support
            RaisePropertyChanged(() => SelectedSkin);
        }

        private void ShowPrivacyPolicy(object paramters)
        {
            Utility.ProcessStart("http://vendor.example/home/privacy");
        }

        /// <summary>
        /// Looks for a "Legal" folder in the product folder, then next to the entry assembly.
        /// Returns the top-level .txt files sorted by path, or null when there is no folder or no
        /// file.
        /// </summary>
        private IEnumerable<string> GetProductLegalNoticeFiles()
        {
            var path = Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductFolder(device.DeviceName), "Legal");
            if (!Directory.Exists(path))
            {
                path = Path.Combine(Directory.GetParent(Assembly.GetEntryAssembly().Location).FullName, "Legal");
            }

            if (Directory.Exists(path))
            {
                // The sequence is lazy, so Count() here and the loop in ShowLegalNotice each
                // enumerate the directory again.
                var legalnotices = Directory.EnumerateFiles(path, "*.txt", SearchOption.TopDirectoryOnly)
                                            .OrderBy(_ => _);

                if (legalnotices != null && (legalnotices.Count() > 0))
                {
                    return legalnotices;
                }
            }

            return null;
        }

        /// <summary>
        /// Files are joined in path order, each followed by a blank line, and shown in one message
        /// box. Files deleted in the meantime are skipped. Errors are only logged, and nothing is
        /// shown when no file list is found.
        /// </summary>
        private async void ShowLegalNotice(object obj)
        {
            try
            {
                var legalnotice = string.Empty;
                var legalnotices = GetProductLegalNoticeFiles();

                if (legalnotices != null)
                {
                    foreach (var path in legalnotices)
                    {
                        if (File.Exists(path))
                        {
                            using (var fs = File.OpenRead(path))
                            {
                                var sr = new StreamReader(fs);
                                legalnotice += (await sr.ReadToEndAsync());
                                legalnotice += "\n\n";
                            }
                        }
                    }

                    Utility.ShowMessageBox(legalnotice, Utility.GetLocalizedValue<string>("resLegalNotice"));
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error reading legalnotice files", e);
            }
        }

        protected virtual void ChangeAppLanguage(string language)
        {
            try
            {
                if (languages.Count == 0 || languageTags.Count != languages.Count)
                {
                    // We should never reach here, because there are at least 2 languages and tags at any time.
                    return;
                }

                string lang;
                // An index of 0 (follow Windows) or -1 (unknown tag) both resolve to the installed
                // UI culture. Any other index uses the matching culture name from languages.
                int index = languageTags.IndexOf(language);

                if (index <= 0)
                {
                    // Assign the lanugage to the language based on Windows settings
                    lang = CultureInfo.InstalledUICulture.Name; //The previous implement (ForceCultureToMatchUiCulture = true) uses CurrentUICulture.
                }
                else
                {
                    // Assign the OS language used in various API such as FindResource and Properties.Resources.<Resource>
                    lang = languages[index];
                }

                // Nothing is switched or stored when the resolved culture is already the default
                // thread culture.
                if (CultureInfo.DefaultThreadCurrentCulture.Name != lang)
                {
                    LanguageSwitcher.Instance.ChangeLanguage(lang);

                    //Index == 0 means it matches windows language
                    lang = (index == 0) ? string.Empty : lang;

                    UserManager.Instance.UserSettingsIO.UpdateSelectedLanguage(lang);

                    GoogleAnalyticsTracker.Instance.SetUserLangugue(lang);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(string.Format("Change language failed, exception is {0}", e));
                // The original exception is logged and replaced with a generic one, which reaches
                // whoever set SelectedLanguage.
                throw new ApplicationException("Change Language Failed.");
            }
        }

        private void RefreshDistUnitViewModel()
        {
            // The collection is cleared and refilled rather than replaced, so bindings keep the
            // same instance.
            DistanceUnitViewModels.Clear();

            var distUnitViewmodels = DistanceUnitViewModel.GetDistUnitViewModels();

            distUnitViewmodels.ForEach((vm) =>
            {
                DistanceUnitViewModels.Add(vm);
            });

            RefreshSelectedDistanceUnit();
        }

        private void RefreshSelectedDistanceUnit()
        {
            DistanceUnitViewModel.DistanceUnit distUnit = (DistanceUnitViewModel.DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();
            // The backing field is set directly so the stored unit is not written back. If no view
            // model matches the stored value, the selection becomes null.
            _selectedDistanceUnitViewModel = DistanceUnitViewModels.FirstOrDefault(vm => vm.DistUnit == distUnit);
            RaisePropertyChanged(() => SelectedDistanceUnitViewModel);
        }

        private void VerifyIsLanguageSupported()
        {
            //When it doesn't support current Windows language, and it's set to match with windows, use English as substite
            if ((languages.IndexOf(CultureInfo.DefaultThreadCurrentCulture.Name) < 0) &&
                (languageTags.IndexOf(selectedLanguage) == 0))
            {
                CultureInfo ci = new CultureInfo("en-US");
                CultureInfo.DefaultThreadCurrentCulture = ci;
                
                selectedLanguage = languageTags[languages.IndexOf(ci.Name) >= 0 ? languages.IndexOf(ci.Name) : 0];
            }
        }
    }
}
