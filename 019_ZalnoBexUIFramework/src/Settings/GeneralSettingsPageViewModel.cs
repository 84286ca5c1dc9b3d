/*
 * Backs the general settings page: application self-update, UI language choice, run-at-startup,
 * distance units and legal or privacy links. Initialize must be called after construction. It
 * wires the update service, builds the paired language lists, sets up distance units and creates
 * the remaining commands. Language state is kept in two index-aligned lists: culture codes, with
 * the empty string at index 0 meaning follow Windows, and display tags, which the view binds to
 * and SelectedLanguage holds. Update progress arrives through a callback and is marshalled to the
 * UI dispatcher to drive the single DownloadUpdateDialog, which is released again when a download
 * fails, is cancelled or ends. Language, autorun and distance unit choices are read from and
 * written to UserManager's user settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views;
using ZalnoBex.UI.Framework.Views.AppUpdate;
using log4net;
using System.Collections.Generic;
using log4net.Util;
using CTSwUpd;

namespace ZalnoBex.UI.Framework.Settings
{
    public class GeneralSettingsPageViewModel : ProductPageViewModel
    {
        public GalaSoft.MvvmLight.Command.RelayCommand ApplicationUpdateCommand { get; private set; }
        /// <summary>
        /// Assigned in InitializeSoftwareUpdate. Methods that dereference it without a null check
        /// must not run before Initialize.
        /// </summary>
        protected ISoftwareUpdate softwareUpdate;
        public RelayCommand ShowPrivacyPolicyCommand { get; private set; }
        public RelayCommand ShowLegalNoticeCommand { get; private set; }

        public string Version { get; private set; }
        /// <summary>
        /// Culture codes. Entry i pairs with languageTags[i], and the first entry is the empty code
        /// for follow Windows.
        /// </summary>
        private List<string> languages = new List<string>();
        /// <summary>
        /// Display names shown in the language list. SelectedLanguage holds one of these, not a
        /// culture code.
        /// </summary>
        private List<string> languageTags = new List<string>();
        private List<string> productEndpointTags = new List<string>();
        /// <summary>
        /// Exposes the display tags, not the culture codes, so Languages[0] is the localized follow
        /// Windows text.
        /// </summary>
        public List<string> Languages => languageTags;
        public List<string> Endpoints => productEndpointTags;

        private bool isRunAtStartUpEnabled;
        public RelayCommand AutoRunCommand { get; private set; }

        private string selectedLanguage;
        public string SelectedLanguage
        {
            get
            {
                return this.selectedLanguage;
            }

            set
            {
                // Re-selecting the same tag does nothing, which avoids a second language switch
                // and settings write.
                if (value != this.selectedLanguage)
                {
                    this.selectedLanguage = value;
                    // Runs before the change notification. If the switch throws, the new tag is
                    // already stored but no notification is raised.
                    this.ChangeAppLanguage(this.selectedLanguage);
                    this.RaisePropertyChanged(() => this.SelectedLanguage);
                }
            }
        }

        public bool IsRunAtStartUpEnabled
        {
            get
            {
                return this.isRunAtStartUpEnabled;
            }

            set
            {
                // Only stores the flag. The registry or startup change happens when AutoRunCommand
                // runs, which reads this field.
                this.isRunAtStartUpEnabled = value;
                this.RaisePropertyChanged(() => this.IsRunAtStartUpEnabled);
            }
        }

        public string LastAppUpdateCheckedTimeStamp { get; private set; }
        private DateTime lastCheckAppUpdatTime = DateTime.Now;
        private string _appUpdateButtonStr;
        public string AppUpdateButtonStr
        {
            get
            {
                return this._appUpdateButtonStr;
            }
            set
            {
                this._appUpdateButtonStr = value;
                this.RaisePropertyChanged(() => this.AppUpdateButtonStr);
            }
        }

        public Visibility AppUpdateIconVisibility { get; set; }
        /// <summary>
        /// Result of the last WasUpdateAvailable query, refreshed by RefreshAppUpdateStatus.
        /// </summary>
        protected bool hasUpdate = false;
        /// <summary>
        /// Non-null only while a download dialog is open. The update callback uses it to decide
        /// whether to act.
        /// </summary>
        protected DownloadUpdateDialog UpdateDialog;

        private DistanceUnitViewModel _selectedDistanceUnitViewModel;

        public ObservableCollection<DistanceUnitViewModel> DistanceUnitViewModels { get; set; } = new ObservableCollection<DistanceUnitViewModel>();
        public DistanceUnitViewModel SelectedDistanceUnitViewModel {
            get
            {
                return _selectedDistanceUnitViewModel;
            }
            set
            {
                // Null is ignored, so a null selection pushed while the list is cleared and
                // refilled never reaches the saved setting.
                if (value == null)
                    return;

                _selectedDistanceUnitViewModel = value;
                // The unit is persisted as its enum integer, Meter as 0 and Feet as 1, which
                // RefreshSelectedDistanceUnit casts back.
                UserManager.Instance.UserSettingsIO.UpdateDistanceUnit((int) _selectedDistanceUnitViewModel.DistUnit);
            }
        }

        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private System.Windows.Visibility _distanceUnitVisiblity = System.Windows.Visibility.Collapsed;
        public Visibility DistanceUnitVisiblity
        {
            get
            {
                return _distanceUnitVisiblity;
            }
            set
            {
                _distanceUnitVisiblity = value;
                this.RaisePropertyChanged(() => this.DistanceUnitVisiblity);
            }
        }

        public bool HasLegalNoticeFiles { get; private set; }

        public ILanguageService LanguageService { get; set; } = new DefaultLanguageService();

        public GeneralSettingsPageViewModel(Device device)
            : base(device)
        {
            // Checks once at construction time. Files added to the legal folder later do not
            // change this flag.
            HasLegalNoticeFiles = GetProductLegalNoticeFiles() != null;
        }

        /// <summary>
        /// The software update setup runs first because RefreshAppUpdateStatus inside it needs the
        /// service. Language setup follows, then distance units. The SimpleEventDispatcher
        /// subscription is attached last.
        /// </summary>
        public virtual void Initialize(ISoftwareUpdate softwareUpdate, bool conv1hack = false, string softwareId = "SOUND_BLASTER_CONNECT_2", string softwareName = "Sound Blaster Connect 2")
        {
            this.InitializeSoftwareUpdate(softwareUpdate, softwareId, softwareName);
            this.InitializeLanguageSelection(conv1hack);
            this.InitializeDistanceUnit();

            this.ShowPrivacyPolicyCommand = new RelayCommand(this.ShowPrivacyPolicy);
            this.ShowLegalNoticeCommand = new RelayCommand(this.ShowLegalNotice);
            this.IsRunAtStartUpEnabled = UserManager.Instance.UserSettingsIO.GetAutoRun();
            this.AutoRunCommand = new RelayCommand(this.RunAtSystemStartUp);

            SimpleEventDispatcher.Handler += HandleSimpleEvent;
        }

        protected virtual void InitializeSoftwareUpdate(ISoftwareUpdate softwareUpdate, string softwareId, string softwareName)
        {
            // Reads the version of the assembly that contains this class and passes it to Setup as
            // the installed version.
            Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            this.softwareUpdate = softwareUpdate;
            this.softwareUpdate.Setup(softwareId, softwareName, this.Version);
            this.softwareUpdate.UpdateManagerHandler += onUpdateManagerCallback;
            // The automatic check is requested before the status refresh, and the refresh reads
            // WasUpdateAvailable right after.
            this.softwareUpdate.AutoCheckUpdate();
            this.RefreshAppUpdateStatus();
            this.ApplicationUpdateCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.UpdateApplication, false);
        }

        protected virtual void InitializeLanguageSelection(bool conv1hack)
        {     
            // Unless conv1hack is set, the current thread's formatting culture is forced to en-US.
            // This affects culture-dependent output such as the update timestamp string.
            if (!conv1hack)
            {
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            }

            // Index 0 pairs the empty code with the follow Windows tag. ChangeAppLanguage and
            // OnUILanguageChanged rely on this position.
            languages.Add(""); // Default follow Windows setting
            languageTags.Add(Utility.GetLocalizedValue<string>("resStrFollowWindowsDefault"));

            // The code treats both lists as index-aligned pairs after this call. ChangeAppLanguage
            // returns early if their counts differ.
            LanguageService.EnrichSupportedLanguages(device.DeviceName, languages, languageTags);
            this.RefreshAppLanguage();
        }

        protected virtual void InitializeDistanceUnit()
        {
            var distanceFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.Render);
            // The distance unit selector is shown only when the device's render endpoint reports
            // the calibration feature. Otherwise it stays collapsed and the list stays empty.
            if (distanceFeature != null)
            {
                _distanceUnitVisiblity = Visibility.Visible;
                RefreshDistUnitViewModel();
            }
        }

        private void onUpdateManagerCallback(string softwareId, CCTSoftwareUpdate.DownloadStatus status, int progressPercent)
        {
            // Progress arriving while no dialog is open is ignored.
            if (this.UpdateDialog != null)
            {
                switch (status)
                {
                    case CCTSoftwareUpdate.DownloadStatus.DOWNLOADING:
                        // Each dialog update goes through the application dispatcher, so the WPF
                        // window is only touched on its UI thread.
                        Application.Current.Dispatcher.Invoke(() => { UpdateDialog.SetDownloadProgress(progressPercent); });
                        break;
                    case CCTSoftwareUpdate.DownloadStatus.DOWNLOADED:
                        // DOWNLOADED forces the bar to 100 and passes true as the second argument.
                        Application.Current.Dispatcher.Invoke(() => { UpdateDialog.SetDownloadProgress(100, true); });
                        break;
                    case CCTSoftwareUpdate.DownloadStatus.FAILED_TO_DOWNLOAD:
                        Application.Current.Dispatcher.Invoke(() => {
                            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToDownloadUpdate"), softwareUpdate.SoftwareName, MessageBoxButton.OK);
                            CloseAndReleaseUpdateDialog();
                        });
                        break;
                    default:
                        // Any status not listed above closes and releases the dialog.
                        Application.Current.Dispatcher.Invoke(() => { CloseAndReleaseUpdateDialog(); });
                        break;
                }
            }
        }

        private void CloseAndReleaseUpdateDialog()
        {
            // Clearing the field after Close makes later callbacks fall through the null check in
            // onUpdateManagerCallback.
            this.UpdateDialog?.Close();
            this.UpdateDialog = null;
        }

        private void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            switch (simpleEventType)
            {
                case SimpleEventType.MainWindowActivated:
                    // Re-reads the stored autorun flag each time the main window is activated, so
                    // the checkbox matches the saved setting.
                    this.IsRunAtStartUpEnabled = UserManager.Instance.UserSettingsIO.GetAutoRun();
                    break;
                default:
                    break;
            }
        }

        private void RunAtSystemStartUp(object obj)
        {
            // The system startup entry is changed first, then the same flag is saved to user
            // settings.
            Utility.RunAtSystemStartUp(this.isRunAtStartUpEnabled);
            UserManager.Instance.UserSettingsIO.SetAutoRun(this.isRunAtStartUpEnabled);
        }

        private void RefreshAppLanguage()
        {
            string lang = UserManager.Instance.UserSettingsIO.GetSelectedLanguage();
            if (this.languages.Count > 0)
            {
                // Maps the stored culture code to its display tag. An unknown code falls back to
                // index 0, follow Windows. For example, if the codes are "", then "de-DE", a
                // stored "de-DE" selects tag 1, while "xx" selects tag 0.
                this.selectedLanguage = languageTags[this.languages.IndexOf(lang) >= 0 ?
                this.languages.IndexOf(lang) : 0];
                // Switches only when the stored code differs from the default thread culture name.
                // For the empty follow Windows code this usually differs, so ChangeAppLanguage
                // resolves it to the installed UI culture.
                if (System.Globalization.CultureInfo.DefaultThreadCurrentCulture.Name.Equals(lang) == false)
                {
                    this.ChangeAppLanguage(this.selectedLanguage);
                }
            }
        }

        protected override void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the language setting, for example when it is changed elsewhere.
            if (Constants.Language.Equals(e.PropertyName))
            {
                this.RefreshAppLanguage();
            }
        }

        private void RefreshAppUpdateStatus()
        {
            // Application update
            hasUpdate = softwareUpdate.WasUpdateAvailable();
            this.AppUpdateIconVisibility = hasUpdate ? Visibility.Visible : Visibility.Hidden;
            this.AppUpdateButtonStr = hasUpdate ? Utility.GetLocalizedValue<string>("resStrSoftwareUpdateUpdateNow") : Utility.GetLocalizedValue<string>("resStrSoftwareUpdateCheckNow");
            this.RaisePropertyChanged(() => this.AppUpdateIconVisibility);
            this.RaisePropertyChanged(() => this.AppUpdateButtonStr);
            // The timestamp uses a day, abbreviated month and two-digit year pattern with 24-hour
            // time and an AM/PM marker, formatted in the thread's current culture.
            this.LastAppUpdateCheckedTimeStamp = this.softwareUpdate.GetLastCheckDate().ToString("dd-MMM-yy HH:mm tt");
        }

        private void UpdateApplication()
        {
            // CheckUpdate is called on each button press, even when hasUpdate is already true.
            UpdateCheckInfo info = softwareUpdate.CheckUpdate();
            UpdateCheckStatus updateCheck = info.Status;
            if (UpdateCheckStatus.UpdateIsAvailable == updateCheck)
            {
                // The dialog field is set before ShowDialogWith, so progress callbacks that arrive
                // while it is shown can find it.
                this.UpdateDialog = new DownloadUpdateDialog();
                this.UpdateDialog.Owner = Application.Current.MainWindow;
                this.UpdateDialog.DownloadUpdateStatusChanged += OnDownloadUpdateStatusChanged;
                try
                {
                    this.UpdateDialog.ShowDialogWith(string.Format(Utility.GetLocalizedValue<string>("resStrMsgNewAppIsAvailable"), info.SoftwareName, info.NewSoftwareVersionEx, FileSizeUtility.SizeSuffix(info.NewSoftwareSize)), info.SoftwareName, Utility.GetLocalizedValue<string>("resStrDownloadingApplication"));
                }
                catch (Exception e)
                {
                    // An exception from showing the dialog is logged at Info level and not
                    // rethrown. The status refresh below still runs.
                    Logger.Info(string.Format("Exception {0}", e));
                }
            }
            else if (UpdateCheckStatus.FailToCheck == updateCheck)
            {
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareUpdate.SoftwareName, MessageBoxButton.OK);
            }
            else if (UpdateCheckStatus.NoUpdateIsAvailable == updateCheck)
            {
                Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrMsgAppIsUpToDate")), softwareUpdate.SoftwareName, MessageBoxButton.OK);
            }
            // Runs after every outcome, so the button text and icon follow the latest check.
            this.RefreshAppUpdateStatus();
        }

        private void OnDownloadUpdateStatusChanged(DownloadUpdateStatus AStatus)
        {
            switch (AStatus)
            {
                case DownloadUpdateStatus.ProceedDownload:
                    this.softwareUpdate?.BeginDownload();
                    break;

                case DownloadUpdateStatus.ProceedInstall:
                    // Installing requires the user to confirm that the application will exit. On
                    // OK the install starts and the application shuts down.
                    if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrAppWillExit"), softwareUpdate.SoftwareName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            this.softwareUpdate?.BeginInstall(false);
                            Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
                        }
                    // The dialog is closed whether the user confirmed or cancelled.
                    CloseAndReleaseUpdateDialog();
                    break;

                case DownloadUpdateStatus.CancelDownload:
                case DownloadUpdateStatus.CancelUpdate:
                    // Both cancel statuses stop the update service and release the dialog.
                    this.softwareUpdate?.Cancel();
                    CloseAndReleaseUpdateDialog();
                    break;
                default:
                    break;
            }
        }

        override protected void OnUILanguageChanged()
        {
            if (languageTags.Count > 0)
            {
                // Computed before index 0 is replaced, because after that the old text no longer
                // matches selectedLanguage.
                bool isWindowsDefault = languageTags.IndexOf(selectedLanguage) == 0;

                // Unselected ComboBoxItems are not localized
                languageTags[0] = Utility.GetLocalizedValue<string>("resStrFollowWindowsDefault");
                if (isWindowsDefault)
                {
                    // Re-points the selection at the newly translated tag so the bound list still
                    // shows follow Windows selected.
                    this.selectedLanguage = Languages[0];
                    this.RaisePropertyChanged(() => this.SelectedLanguage);
                }
            }

            // Re-applies the localized button text in the new language.
            this.RefreshAppUpdateStatus();

            // The autorun state is read from Utility.CheckAutoRunState here, not from the saved
            // user setting used elsewhere.
            this.IsRunAtStartUpEnabled = Utility.CheckAutoRunState();
        }

        private void ShowPrivacyPolicy(object paramters)
        {
            Utility.ProcessStart("http://vendor.example/home/privacy");
        }

        private IEnumerable<string> GetProductLegalNoticeFiles()
        {
            // Looks for a "Legal" subfolder in the device's product folder.
            var productFolder = ProductFolderLocatorFactory.GetFolderLocator().GetProductFolder(device.DeviceName);
            string legalFolder = System.IO.Path.Combine(productFolder, "Legal");
            if (System.IO.Directory.Exists(legalFolder))
            {
                // Only top-level .txt files are taken, ordered by full path. The query is lazy, so
                // each enumeration lists the folder again.
                var legalFiles = System.IO.Directory.EnumerateFiles(legalFolder, "*.txt", System.IO.SearchOption.TopDirectoryOnly).OrderBy<string, string>(e => e);
                // An existing folder with no .txt files also yields null, so callers only need a
                // null check.
                if (legalFiles != null && legalFiles.Count() > 0)
                {
                    return legalFiles;
                }
            }
            return null;
        }

        /// <summary>
        /// Because this is async void, any exception has to be handled here. The catch below logs
        /// every failure and shows nothing.
        /// </summary>
        private async void ShowLegalNotice(object obj)
        {
            try {
                var legalNoticeText = string.Empty;
                var legalFiles = GetProductLegalNoticeFiles();
                if (legalFiles != null)
                {
                    foreach (var legalFile in legalFiles)
                    {
                        // Skips files removed between listing and reading.
                        if (System.IO.File.Exists(legalFile))
                        {
                            using (var stream = System.IO.File.OpenRead(legalFile))
                            {
                                var reader = new System.IO.StreamReader(stream);
                                legalNoticeText += (await reader.ReadToEndAsync());
                                // Each file's text is followed by a blank line in the combined
                                // message.
                                legalNoticeText += "\n\n";
                            }
                        }
                    }
                    // The message box is shown even if every file vanished and the text is empty.
                    Utility.ShowMessageBox(legalNoticeText, Utility.GetLocalizedValue<string>("resLegalNotice"));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error reading legalnotice files", ex);
            }
        }

        private void ChangeAppLanguage(string language)
        {
            try
            {
                // Returns without changing anything before the lists are built or if they have
                // fallen out of step.
                if (languages.Count == 0 || (languageTags.Count != languages.Count))
                {
                    return;
                }

                var languageString = "";
                int index = languageTags.IndexOf(language);

                // Change to follow windows UI language
                if (index <= 0) // "" (empty)
                {
                    languageString = System.Globalization.CultureInfo.InstalledUICulture.Name;
                }
                else
                {
                    languageString = languages[index];
                }

                // Does nothing when that culture is already the default thread culture, so no
                // settings write or analytics call is repeated.
                if (System.Globalization.CultureInfo.DefaultThreadCurrentCulture.Name != languageString)
                {
                    LanguageSwitcher.Instance.ChangeLanguage(languageString);
                    // Follow Windows is saved as the empty code, not the resolved culture name, so
                    // a later Windows language change is still followed. A tag not found (-1)
                    // stores the resolved name.
                    languageString = index == 0 ? string.Empty : languageString;
                    UserManager.Instance.UserSettingsIO.UpdateSelectedLanguage(languageString);
                    GoogleAnalyticsTracker.Instance.SetUserLangugue(languageString);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(string.Format("Change language failed, exception is {0}", e));
                // After logging, any failure is turned into an ApplicationException that reaches
                // the caller, such as the SelectedLanguage setter.
                throw new ApplicationException("Change Language Failed.");
            }
        }

        private void RefreshDistUnitViewModel()
        {
            // The list is cleared and rebuilt with freshly localized items instead of being
            // updated in place.
            DistanceUnitViewModels.Clear();
            var unitViewModels = DistanceUnitViewModel.GetDistUnitViewModels();
            unitViewModels.ForEach(vm => DistanceUnitViewModels.Add(vm));

            RefreshSelectedDistanceUnit();
        }

        private void RefreshSelectedDistanceUnit()
        {
            // The stored integer is cast back to the enum. A value matching no item leaves the
            // selection null.
            DistanceUnitViewModel.DistanceUnit distanceUnit = (DistanceUnitViewModel.DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();
            // The backing field is set directly, so restoring the selection does not write it back
            // to user settings through the property setter.
            _selectedDistanceUnitViewModel = DistanceUnitViewModels.FirstOrDefault<DistanceUnitViewModel>((vm) => { return vm.DistUnit == distanceUnit; });
            this.RaisePropertyChanged(() => this.SelectedDistanceUnitViewModel);
        }
    }
}
