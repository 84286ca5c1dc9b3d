/*
 * Backs the general settings tab: language, output endpoint, run at startup, distance unit and the
 * application update check. Language choices are two lists kept side by side, codes in languages
 * and display names in languageTags, with index 0 meaning follow the Windows default. The UI binds
 * to the display names, and ChangeAppLanguage maps a name back to a code by its index. Endpoints
 * use the same pattern, with index 0 meaning all endpoints. The constructor fills the language
 * lists before RefreshAppLanguage reads them, and it joins a static event dispatcher that
 * OnDestroy leaves. Base-class hooks for settings, endpoint and UI language changes refresh the
 * shown text in place.
 */
using UserSettingsConstants = ZalnoBex.UI.Framework.Utils.UserSettingsConstants;
using DistanceUnit = ZalnoBex.UI.Framework.Utils.DistanceUnit;
using ZalnoBex.UI.Framework.Settings;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.MB.Services;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.ViewModels.Calibration;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight.Command;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using TalrerioLang = ZalnoBex.UI.Framework.Localization.LanguageSwitcher;

namespace ZalnoBex.MB.ViewModels.Settings
{
    public class GeneralSettingsPageViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by RefreshAppUpdateStatus. OnUILanguageChanged reuses it to choose the button text
        /// again after a language switch.
        /// </summary>
        private bool hasUpdate = false;
        #region Fields
        /// <summary>
        /// HH is the 24-hour hour, so tt adds the AM/PM designator next to it. Month abbreviations
        /// follow the current culture, which is why the timestamp is formatted again on language
        /// change.
        /// </summary>
        private const string TimeStampFormat = "dd-MMM-yy HH:mm tt";
        /// <summary>
        /// Replaced by the manager's last check date in RefreshAppUpdateStatus, then kept so the
        /// text can be formatted again.
        /// </summary>
        private DateTime lastCheckAppUpdatTime = DateTime.Now;

        private bool isRunAtStartUpEnabled;
        private string selectedLanguage;
        private string selectedEndpoint;

        /// <summary>
        /// Read only by InitializeLanguageSelection inside the constructor. An object initializer
        /// that sets this runs after the lists are already built and has no effect on them.
        /// </summary>
        public ILanguageService LanguageService { get; set; } = new DefaultLanguageService();
        /// <summary>
        /// Language codes. Index 0 is the empty string for the Windows default, and each index
        /// matches the same index in languageTags.
        /// </summary>
        List<string> languages = new List<string>();
        List<string> languageTags = new List<string>();

        /// <summary>
        /// Index 0 is the localized "all" label, followed by endpoint friendly names in the
        /// device's order.
        /// </summary>
        List<string> productEndpointTags = new List<string>();
        private readonly GalaSoft.MvvmLight.Command.RelayCommand applicationUpdateCommand;
        private string _lastAppUpdateCheckedTimeStamp;
        #endregion

        public GalaSoft.MvvmLight.Command.RelayCommand ApplicationUpdateCommand
        {
            get { return applicationUpdateCommand; }
        }

        #region Properties
        /// <summary>
        /// Returns the display-name list itself, so relabelling languageTags[0] shows up here
        /// without a new list.
        /// </summary>
        public List<string> Languages
        {
            get
            {
                return languageTags;
            }
        }
        public List<string> Endpoints
        {
            get
            {
                return productEndpointTags;
            }
        }

        private bool _hasUpdate;

        private DistanceUnitViewModel _selectedDistanceUnitViewModel;
        #region Distance Unit properties
        public ObservableCollection<DistanceUnitViewModel> DistanceUnitViewModels { get; set; } = new ObservableCollection<DistanceUnitViewModel>();
        public DistanceUnitViewModel SelectedDistanceUnitViewModel
        {
            get
            {
                return _selectedDistanceUnitViewModel;
            }
            set
            {
                // Null is dropped before it can reach the stored distance unit setting.
                if (null == value)
                {
                    return;
                }
                _selectedDistanceUnitViewModel = value;
                UserManager.Instance.UserSettingsIO.UpdateDistanceUnit((int)_selectedDistanceUnitViewModel.DistUnit);
            }
        }
        #endregion
        public ZalnoBex.UI.Framework.ViewModels.RelayCommand ShowPrivacyPolicyCommand { get; }
        public ZalnoBex.UI.Framework.ViewModels.RelayCommand AutoRunCommand { get; }
        /// <summary>
        /// Holds a display name, not a code. A change applies the language before notifying. If
        /// ChangeAppLanguage throws, the new value is already stored and no notification is raised.
        /// </summary>
        public string SelectedLanguage
        {
            get { return selectedLanguage; }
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
        /// <summary>
        /// Holds an endpoint display name. A change is pushed to the selection service through
        /// UpdateEndpointSelections.
        /// </summary>
        public string SelectedEndpoint
        {
            get { return selectedEndpoint; }
            set
            {
                if (value != selectedEndpoint)
                {
                    selectedEndpoint = value;
                    UpdateEndpointSelections();
                    RaisePropertyChanged(() => SelectedEndpoint);
                }
            }
        }
        /// <summary>
        /// The setter only stores and notifies, even for an unchanged value. AutoRunCommand is what
        /// writes it to user settings.
        /// </summary>
        public bool IsRunAtStartUpEnabled
        {
            get
            {
                return isRunAtStartUpEnabled;
            }
            set
            {
                isRunAtStartUpEnabled = value;
                RaisePropertyChanged(() => IsRunAtStartUpEnabled);
            }
        }
        public string LastAppUpdateCheckedTimeStamp
        {
            get
            {
                return _lastAppUpdateCheckedTimeStamp;
            }
            private set
            {
                _lastAppUpdateCheckedTimeStamp = value;
                RaisePropertyChanged(() => LastAppUpdateCheckedTimeStamp);
            }
        }
        public string AppUpdateButtonStr
        {
            get
            {
                return _appUpdateButtonStr;
            }
            set
            {
                _appUpdateButtonStr = value;
                RaisePropertyChanged(() => AppUpdateButtonStr);
            }
        }
        public Visibility AppUpdateIconVisibility
        {
            get
            {
                return _appUpdateIconVisibility;
            }
            set
            {
                _appUpdateIconVisibility = value;
                RaisePropertyChanged(() => AppUpdateIconVisibility);
            }
        }
        /// <summary>
        /// The backing field starts at Visibility.Visible, the enum's zero value, so the
        /// constructor's check passes unless something assigns this first.
        /// </summary>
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

        /// <summary>
        /// Four-part assembly version text, such as 1.2.3.4.
        /// </summary>
        public string Version { get; }
        #endregion

        public GeneralSettingsPageViewModel(Device device) :
            base(device)
        {
            //languages & languageTags
            InitializeLanguageSelection();
            // Needs the lists that InitializeLanguageSelection just filled. With only the default
            // entry present, it maps to that entry.
            RefreshAppLanguage();

            ShowPrivacyPolicyCommand = new ZalnoBex.UI.Framework.ViewModels.RelayCommand(ShowPrivacyPolicy);

            IsRunAtStartUpEnabled = UserManager.Instance.UserSettingsIO.GetAutoRun();
            AutoRunCommand = new ZalnoBex.UI.Framework.ViewModels.RelayCommand(RunAtSystemStartUp);

            Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // With an invalid device the endpoint list stays empty, and OnUILanguageChanged's
            // count check skips relabelling it.
            if (Utility.IsDeviceValid(device))
            {
                InitializeEndpoints();
            }

            // Started before RefreshAppUpdateStatus so that status and last-check date come from
            // the manager after this call.
            AppGroupUpdateManager.Instance.AutoCheckApplicationUpdate();
            applicationUpdateCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UpdateApplication);
            RefreshAppUpdateStatus();
            if (DistanceUnitVisiblity == Visibility.Visible)
            {
                RefreshDistUnitViewModel();
            }
            // Subscribes to a static dispatcher; OnDestroy unsubscribes, so a destroyed page is
            // not kept reachable by the handler.
            SimpleEventDispatcher.Handler += HandleSimpleEvent;
        }

        public override void OnDestroy()
        {
            SimpleEventDispatcher.Handler -= HandleSimpleEvent;
            base.OnDestroy();
        }

        /// <summary>
        /// RecoveryPageViewModel fires this event after a factory reset, so the checkbox here
        /// rereads the stored autorun value.
        /// </summary>
        private void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            if (simpleEventType == SimpleEventType.RunAtSystemStartUpSetToDefaultEvent)
            {
                IsRunAtStartUpEnabled= UserManager.Instance.UserSettingsIO.GetAutoRun();
            }
        }


        /// <summary>
        /// Ignores its parameter and persists the field. This relies on the binding having already
        /// set IsRunAtStartUpEnabled when the command runs.
        /// </summary>
        private void RunAtSystemStartUp(object obj)
        {
            UserManager.Instance.UserSettingsIO.SetAutoRun(isRunAtStartUpEnabled);
        }

        /// <summary>
        /// Maps the stored code to its display name. An unknown code falls back to index 0. For
        /// example, stored "xx" not in languages gives languageTags[0]; the culture name differs,
        /// so ChangeAppLanguage resolves index 0 to the installed UI culture. The field is written
        /// directly, so no change notification is raised here.
        /// </summary>
        private void RefreshAppLanguage()
        {
            var uiAppLanguage = UserManager.Instance.UserSettingsIO.GetSelectedLanguage();
            if (languages.Count > 0)
            {
                selectedLanguage = languageTags[(languages.IndexOf(uiAppLanguage) >= 0) ? languages.IndexOf(uiAppLanguage) : 0];
                // Compares codes, not display names. A stored empty code never equals a named
                // culture, so the switch runs; ChangeAppLanguage then does nothing if the resolved
                // culture is already current.
                if (!Thread.CurrentThread.CurrentCulture.Name.Equals(uiAppLanguage))
                {
                    ChangeAppLanguage(selectedLanguage);
                }
            }
        }

        #region override
        /// <summary>
        /// Dispatches on the changed setting's name. Other settings are ignored here.
        /// </summary>
        protected override void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (UserSettingsConstants.Language.Equals(e.PropertyName))
            {
                RefreshAppLanguage();
            }
            else if (UserSettingsConstants.DistanceUnit.Equals(e.PropertyName))
            {
                //Update Current Distance Unit in App;
                RefreshSelectedDistanceUnit();
            }
        }

        /// <summary>
        /// Init DistanceUnitViewModels
        /// </summary>
        private void RefreshDistUnitViewModel()
        {
            // Rebuilds the items with fresh view models, so their text follows the current
            // language, then reselects the stored unit.
            DistanceUnitViewModels.Clear();
            List<DistanceUnitViewModel> distVms = DistanceUnitViewModel.GetDistUnitViewModels();
            distVms.ForEach(vm =>
            {
                DistanceUnitViewModels.Add(vm);
            });

            RefreshSelectedDistanceUnit();
        }

        private void RefreshSelectedDistanceUnit()
        {
            DistanceUnit distanceUnit = (DistanceUnit)UserManager.Instance.UserSettingsIO.GetDistanceUnit();
            // FirstOrDefault yields null when the stored unit has no matching item. Writing the
            // field bypasses the setter's null guard and avoids writing the unit back to settings.
            _selectedDistanceUnitViewModel = DistanceUnitViewModels.FirstOrDefault(vm => vm.DistUnit == distanceUnit);
            RaisePropertyChanged(() => SelectedDistanceUnitViewModel);
        }

        private void RefreshAppUpdateStatus()
        {
            lastCheckAppUpdatTime = AppGroupUpdateManager.Instance.GetLastCheckApplicationUpdateDate();
            LastAppUpdateCheckedTimeStamp = lastCheckAppUpdatTime.ToString(TimeStampFormat);

            Services.UpdateCheckStatus status = AppGroupUpdateManager.Instance.IsApplicationUpdateAvailable();
            // Only UpdateIsAvailable counts. Every other status hides the icon and shows the
            // check-now text.
            hasUpdate = status == Services.UpdateCheckStatus.UpdateIsAvailable;
            AppUpdateIconVisibility = hasUpdate ? Visibility.Visible : Visibility.Hidden;
            AppUpdateButtonStr = hasUpdate ? Utility.GetResourceString("resStrSoftwareUpdateUpdateNow") : Utility.GetResourceString("resStrSoftwareUpdateCheckNow");
        }

        private string _appUpdateButtonStr;

        private Visibility _appUpdateIconVisibility = Visibility.Hidden;

        private Visibility _distanceUnitVisiblity;

        /// <summary>
        /// Refreshes the shown state first, then runs a new check and reports the outcome. When an
        /// update is available it shows no message; statuses other than the three handled do
        /// nothing.
        /// </summary>
        private void UpdateApplication()
        {
            RefreshAppUpdateStatus();
            Services.UpdateCheckStatus status = AppGroupUpdateManager.Instance.CheckApplicationUpdate();
            if (status == Services.UpdateCheckStatus.UpdateIsAvailable)
            {
                //App group Update will be performed by the checking action;
            }
            else if (status == Services.UpdateCheckStatus.FailToCheck)
            {
                Utility.ShowMessageBox(Utility.GetResourceString("resStrMsgFailToCheckUpdate"), "Sound Blaster Connect", MessageBoxButton.OK);
            }
            else if (status == Services.UpdateCheckStatus.AppIsUpToDate)
            {
                Utility.ShowMessageBox(Utility.GetResourceString("resStrMsgAppIsUpToDate"), "Sound Blaster Connect", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// InitializeEndpoints writes the list and field without notifying, so both properties are
        /// raised here to rebind the view.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            if (!Utility.IsDeviceValid(device))
            {
                return;
            }
            InitializeEndpoints();
            RaisePropertyChanged(() => Endpoints);
            RaisePropertyChanged(() => SelectedEndpoint);
        }

        /// <summary>
        /// Example: endpoints A and B give ["all", "A", "B"]. If the user chose all endpoints,
        /// index 0 is selected; otherwise the first Render selection's name is used, or index 0 if
        /// there is none. The field is set directly, so UpdateEndpointSelections is not triggered.
        /// </summary>
        void InitializeEndpoints()
        {
            productEndpointTags.Clear();
            productEndpointTags.Add(Utility.GetResourceString("resDeviceChoiceAll"));
            foreach (var ep in device.DeviceEndpoints)
            {
                productEndpointTags.Add(ep.DeviceEndpointFriendlyName);
            }
            if (DeviceEndpointSelectionService.Instance.HasUserSelectedAllEndpoints())
            {
                selectedEndpoint = productEndpointTags[0];
            }
            else
            {
                //there should be only one endpoint selection
                var selections = DeviceEndpointSelectionService.Instance.GetUserSelections(device, Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.Render);
                selectedEndpoint = selections.Count == 0 ? productEndpointTags[0] : selections[0].DeviceEndpointFriendlyName;
            }
        }

        protected override void OnUILanguageChanged()
        {
            //only need to update some UI elements instead of rebuilding the current page
            if (languageTags.Count > 0)
            {
                // Must be tested before the relabel below, since afterwards the old label text
                // would no longer be found.
                bool isDefaultSelected = languageTags.IndexOf(selectedLanguage) == 0;
                languageTags[0] = Utility.GetResourceString("resStrFollowWindowsDefault");
                if (isDefaultSelected)
                {
                    // Languages[0] is languageTags[0], now holding the new label, so the selection
                    // keeps pointing at the default entry.
                    selectedLanguage = Languages[0];
                    RaisePropertyChanged(() => SelectedLanguage);
                }
            }
            AppUpdateButtonStr = hasUpdate ? Utility.GetResourceString("resStrSoftwareUpdateUpdateNow") : Utility.GetResourceString("resStrSoftwareUpdateCheckNow");
            LastAppUpdateCheckedTimeStamp = lastCheckAppUpdatTime.ToString(TimeStampFormat);
            // Skipped when the device was invalid and the endpoint list was never filled.
            if (Endpoints.Count > 0)
            {
                productEndpointTags[0] = Utility.GetResourceString("resDeviceChoiceAll");
            }
            RefreshDistUnitViewModel();
            // Reads the state through Utility.CheckAutoRunState here, while the constructor and
            // event handler read UserSettingsIO.GetAutoRun.
            IsRunAtStartUpEnabled = Utility.CheckAutoRunState();            
        }
        #endregion

        /// <summary>
        /// Seeds the default pair before the service appends, so index 0 is always the default. A
        /// second call would append duplicates.
        /// </summary>
        private void InitializeLanguageSelection()
        {
            languages.Add("");
            languageTags.Add(Utility.GetResourceString("resStrFollowWindowsDefault"));
            this.LanguageService.EnrichSupportedLanguages(device.DeviceName, languages, languageTags);
        }

        /// <summary>
        /// Opens a fixed privacy page through Utility.ProcessStart. The parameter is unused.
        /// </summary>
        private void ShowPrivacyPolicy(object paramters)
        {
            Utility.ProcessStart("http://www.vendor-site.example/home/privacy");
        }

        /// <summary>
        /// Takes a display name and maps it through the shared index to a code. For example, tags
        /// ["default", "Deutsch"] and codes ["", "de"] turn "Deutsch" into "de". Index 0 or an
        /// unknown name resolves to the OS installed UI culture. The resolved code is stored, so
        /// choosing the default saves a concrete culture name rather than the empty string.
        /// </summary>
        private void ChangeAppLanguage(string language)
        {
            try
            {
                // Nothing is done if the lists are empty or out of step, since the index mapping
                // would be meaningless.
                if (languages.Count == 0 || (languageTags.Count != languages.Count))
                {
                    return;
                }
                int idx = languageTags.IndexOf(language);
                string debugLanguage = string.Empty;
                if (idx <= 0)
                {
                    debugLanguage = CultureInfo.InstalledUICulture.Name;
                }
                else
                {
                    debugLanguage = languages[idx];
                }
                // Switching, persisting and the analytics calls all happen only when the resolved
                // culture differs from the thread's current one.
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Name != debugLanguage)
                {
                    TalrerioLang.Instance.ChangeLanguage(debugLanguage);
                    UserManager.Instance.UserSettingsIO.UpdateSelectedLanguage(debugLanguage);
                    GoogleAnalyticsTracker.Instance.SetUserLangugue(debugLanguage);
                    GoogleAnalyticsTracker.Instance.SendEvent(device.DeviceName, "Change Languauge", debugLanguage, 0);
                }
            }
            catch (Exception ex)
            {
                // The original exception appears only in this log. Callers receive an
                // ApplicationException carrying a fixed message.
                Logger.Warn(string.Format("Change language failed, exception is {0}", ex));
                throw new ApplicationException("Change Language Failed.");
            }
        }

        /// <summary>
        /// Index -1 leaves the selection unchanged and index 0 selects every endpoint. Any other
        /// index matches by friendly name, taking the first match if names repeat. If nothing
        /// matches, an empty selection is sent.
        /// </summary>
        private void UpdateEndpointSelections()
        {
            List<DeviceEndpoint> userSelections = new List<DeviceEndpoint>();
            int idx = productEndpointTags.IndexOf(selectedEndpoint);
            if (idx == -1)
            {
                return;
            }
            else if (idx == 0)
            {
                //select all
                userSelections.AddRange(device.DeviceEndpoints);
            }
            else
            {
                // The local name shadows the field, so this.selectedEndpoint is needed to compare
                // against the chosen display name.
                DeviceEndpoint selectedEndpoint = device.DeviceEndpoints.FirstOrDefault(c => string.Equals(c.DeviceEndpointFriendlyName, this.selectedEndpoint));
                if (selectedEndpoint != null)
                {
                    userSelections.Add(selectedEndpoint);
                }
            }
            DeviceEndpointSelectionService.Instance.UpdateUserSelections(device, userSelections);
        }
    }
}
