/*
 * Drives the main window's device pages. At construction it applies the saved language, wires the
 * window commands and event handlers, then asynchronously configures the product list, initializes
 * the device manager and turns each discovered device into a product view model in
 * DeviceViewModels. When no real device page exists, a demo device page named by offlineDeviceName
 * is shown instead and IsOfflineMode is set. Web failures while loading set DownloadFailed,
 * classify the network issue, may open a resolve dialog and subscribe to network availability so
 * loading is retried when the internet returns. Version and library update failures are recorded
 * in needUpdate and needRestart and reported to the user after initialization and again when the
 * window loads.
 */
using CTSwUpd;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Network;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Update;
using ZalnoBex.UI.Framework.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public abstract class AppViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Captured from the constructing thread, which has to be the UI thread because the
        /// constructor also reads Application.Current.MainWindow.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The collection is created with its default constructor on first access through
        /// DeviceViewModels.
        /// </summary>
        private Lazy<ObservableCollection<ProductViewModel>> lazyDeviceViewModels = new Lazy<ObservableCollection<ProductViewModel>>();

        protected DeviceManager deviceManager;

        /// <summary>
        /// Sticky flag set in the AddDevicePages catch when a VersionMismatchException (direct or
        /// inner) occurs; read by ShowProductModuleUpdateMessage.
        /// </summary>
        private bool needUpdate = false;

        /// <summary>
        /// Sticky flag set when an UpdateExistingLibraryFailedException (direct or inner) occurs;
        /// it only prompts when needUpdate is false.
        /// </summary>
        private bool needRestart = false;

        protected AppProductInfo appProductInfo;

        protected List<string> supportedProducts;

        /// <summary>
        /// Name written onto the demo device in SwitchToOffline; AddDevicePages compares page names
        /// with it to find and drop the demo page once a real device page arrives.
        /// </summary>
        private string offlineDeviceName;

        /// <summary>
        /// Passed to EnableCollectionSynchronization so WPF takes this lock whenever it reads
        /// DeviceViewModels for bindings. Being static, it is shared by every instance.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Set in HandleWebError and cleared in OnNetworkChanged, which runs from a network event;
        /// it keeps OnNetworkChanged from being subscribed more than once.
        /// </summary>
        private volatile bool watchInternetConn = false;

        protected ProductViewModel selectedProductViewModel;

        private bool isAppMaximized;

        private bool isMenuExtended;

        /// <summary>
        /// Starts true, so the app counts as offline until AddDevicePages adds a real page.
        /// </summary>
        private bool isOfflineMode = true;

        private bool offlineNoticeBlink;

        private bool isInitializing;

        private bool downloadFailed;

        protected NetworkIssueType NetworkIssue;

        protected bool isInvalidDriver = false;

        /// <summary>
        /// Chooses between the resNetworkError and resInternetError texts; kept as a field so
        /// OnUILanguageChanged can rebuild the same message in the new language.
        /// </summary>
        private bool isSpecificError = false;

        public ObservableCollection<ProductViewModel> DeviceViewModels { get { return lazyDeviceViewModels.Value; } }

        /// <summary>
        /// Local snapshot of devices; CheckUpdate replaces it with a copy of the device manager's
        /// list.
        /// </summary>
        protected List<Device> discoveredDevices = new List<Device>();

        public ProductViewModel SelectedProductViewModel
        {
            get { return selectedProductViewModel; }
            // A null value falls back to the first page. With null and an empty collection nothing
            // changes and no notification is raised.
            set
            {
                if (value != null)
                {
                    selectedProductViewModel = value;
                    selectedProductViewModel.OnProductViewModelSelected();
                    UpdateSysTraySelectDevice();

                    RaisePropertyChanged(() => SelectedProductViewModel);
                }
                else if (DeviceViewModels.Count > 0)
                {
                    selectedProductViewModel = DeviceViewModels[0];
                    selectedProductViewModel.OnProductViewModelSelected();
                    UpdateSysTraySelectDevice();

                    RaisePropertyChanged(() => SelectedProductViewModel);
                }
            }
        }

        public RelayCommand RetryDeviceInitCommand { get; set; }

        public RelayCommand AppExitCommand { get; set; }

        public RelayCommand AppOpenCommand { get; set; }

        public RelayCommand AppMinimizeCommand { get; set; }

        public RelayCommand<CancelEventArgs> AppCloseCommand { get; set; }

        public RelayCommand<MouseButtonEventArgs> AppMoveCommand { get; set; }

        public RelayCommand DPIChangedCommand { get; set; }

        public RelayCommand AppLoadedCommand { get; set; }

        public bool IsAppMaximized
        {
            get { return isAppMaximized; }
            set
            {
                isAppMaximized = value;
                // Needs an existing MainWindow. The tooltip text depends on this flag, so its
                // binding is refreshed here.
                Application.Current.MainWindow.WindowState = isAppMaximized ? WindowState.Maximized : WindowState.Normal;
                RaisePropertyChanged(() => MaximizeBtnToolTip);
            }
        }

        public bool IsMenuExtended
        {
            get { return isMenuExtended; }
            set
            {
                isMenuExtended = value;
                RaisePropertyChanged(() => IsMenuExtended);
            }
        }

        public bool IsOfflineMode
        {
            get { return isOfflineMode; }
            set
            {
                isOfflineMode = value;
                RaisePropertyChanged(() => IsOfflineMode);

                // Only entering offline mode resets the bottom bar text; leaving it keeps whatever
                // message was last set.
                if (isOfflineMode)
                {
                    OfflineBtmBarMessage = Utility.GetLocalizedValue<string>("resNoDevice1");
                    RaisePropertyChanged(() => OfflineBtmBarMessage);
                }
            }
        }

        public bool OfflineNoticeBlink
        {
            get { return offlineNoticeBlink; }
            set
            {
                offlineNoticeBlink = value;
                RaisePropertyChanged(() => OfflineNoticeBlink);
            }
        }

        public bool IsInitializing
        {
            get { return isInitializing; }
            protected set
            {
                isInitializing = value;
                RaisePropertyChanged(() => IsInitializing);
            }
        }

        public bool DownloadFailed
        {
            get { return downloadFailed; }
            protected set
            {
                downloadFailed = value;
                RaisePropertyChanged(() => DownloadFailed);
            }
        }

        public string NetworkErrorMsg { get; set; }

        public string MaximizeBtnToolTip
        {
            get
            {
                if (isAppMaximized)
                {
                    return Utility.GetLocalizedValue<string>("resAppRestoreTooltip");
                }
                else
                {
                    return Utility.GetLocalizedValue<string>("resAppMaxTooltip");
                }
            }
        }

        public string LoadingMessage { get; set; }

        public string OfflineBtmBarMessage { get; set; }

        /// <summary>
        /// Order matters: the culture is applied before any localized text is read, the collection
        /// is synchronized before pages are added, and CheckUpdate starts last, once every handler
        /// and command is in place.
        /// </summary>
        public AppViewModel(INavigationService navigationService, AppProductInfo appProductInfo, string offlineDeviceName)
        {
            this.appProductInfo = appProductInfo;

            this.offlineDeviceName = offlineDeviceName;

            var languageTag = UserManager.Instance.UserSettingsIO.GetSelectedLanguage();
            if (!string.IsNullOrEmpty(languageTag))
            {
                var cultureInfo = new System.Globalization.CultureInfo(languageTag);
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
            }
            // Applies even when no language is saved, so threads started later without an explicit
            // culture use the same culture as this thread.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            Logger.Info("Initializing homepage view model");

            NativeMethods.Acquire();

            // Must run on the UI thread before items are added, so bindings can read the
            // collection while other threads change it under the lock.
            BindingOperations.EnableCollectionSynchronization(DeviceViewModels, lockObj);

            LanguageSwitcher.Instance.LanguageChanged += OnUILanguageChanged;

            RetryDeviceInitCommand = new RelayCommand(RetryDeviceInit);

            AppLoadedCommand = new RelayCommand(OnAppLoaded);

            AppExitCommand = new RelayCommand(OnAppExit);

            AppOpenCommand = new RelayCommand(OnAppOpen);

            AppCloseCommand = new RelayCommand<CancelEventArgs>(OnAppClose, false);            

            AppMoveCommand = new RelayCommand<MouseButtonEventArgs>(OnTitleBarMouseLeftButtonDown, false);

            AppMinimizeCommand = new RelayCommand(OnAppMinimize);

            // Reads the current window state; the setter writes it back to the window and
            // refreshes the tooltip.
            IsAppMaximized = (Application.Current.MainWindow.WindowState == WindowState.Maximized) ? true : false;

            IsMenuExtended = true;

            UserManager.Instance.UserSettingsIO.PropertyChanged += OnUserSettingsChanged;

            SimpleEventDispatcher.Handler += OnSimpleEvent;            

            // CheckUpdate is async void, so the constructor returns while product configuration
            // and device loading continue in the background.
            CheckUpdate();
        }

        /// <summary>
        /// Async void entry for the first load: it adds pages for the snapshot in
        /// discoveredDevices, falls back to the demo page when nothing loaded, then subscribes to
        /// device events and reports pending update prompts.
        /// </summary>
        protected async void InitializeDevices()
        {
            try
            {

                IsInitializing = true;

                // With no discovered devices the package work is skipped and the offline check
                // below decides what to show.
                if (discoveredDevices != null && discoveredDevices.Count > 0)
                {
                    UpdateBottomBarMessage();
                    IProductPackageManager productPackageManager = ProductPackageManager.Instance;

                    Logger.Info("Check for pending product installs.");
                    // Pending product installs are completed before any product view model is
                    // loaded.
                    await productPackageManager.CheckAndUpdatePendigInstalls();

                    Logger.Info(string.Format("Initialize devices. Found {0} devices.", discoveredDevices.Count));
                    await AddDevicePages(productPackageManager, discoveredDevices);
                    ShowWindow();
                }

                UpdateLocalDiscoveredDevices();

            }
            catch (WebException e)
            {
                await HandleWebError(e);
            }

            // Runs after success and after a web error alike; true when the device manager lists
            // no devices or no page was created.
            if (ShouldShowOffline())
            {
                Logger.Info("No device found, switching to offline mode");
                await SwitchToOffline();
                ShowWindow();
            }

            IsInitializing = false;

            if (this.isOfflineMode)
            {
                OfflineBtmBarMessage = Utility.GetLocalizedValue<string>("resNoDevice1");
                RaisePropertyChanged(() => OfflineBtmBarMessage);
            }

            // Subscribed only after the first load, so device events raised earlier do not reach
            // OnDeviceEvent.
            deviceManager.DeviceEventHandler += OnDeviceEvent;

            ShowProductModuleUpdateMessage(needUpdate, needRestart);

            BuildProductMenuItemList();
        }

        protected virtual void UpdateBottomBarMessage() { }
        
        protected virtual void UpdateLocalDiscoveredDevices() { }

        /// <summary>
        /// Order: the product config service is configured with appProductInfo before the supported
        /// list (beta included) is requested, and supported models are registered before
        /// DeviceManager.Initialize runs. deviceManager is null until this completes.
        /// </summary>
        protected async Task InitDeviceManager()
        {
            ProductConfigService.Instance.Configure(appProductInfo);

            supportedProducts = await ProductConfigService.Instance.GetSupportedProductsIncludingBeta();

            SupportedModels.UpdateSupportedDevices(supportedProducts, DeviceRepositoryType.PackageRepo);

            deviceManager = DeviceManager.Instance;
            deviceManager.Initialize();
        }

        /// <summary>
        /// Despite the name, it performs the first device setup: the device manager is initialized
        /// before its device list is copied and loaded.
        /// </summary>
        protected virtual async void CheckUpdate()
        {
            await InitDeviceManager();

            // Copies into a new List, so removals from discoveredDevices in RemoveDevice do not
            // touch the manager's collection.
            discoveredDevices = new List<Device>(deviceManager.DiscoveredDevices);

            // Not awaited; InitializeDevices is async void and runs on by itself.
            InitializeDevices();
        }

        protected virtual void BuildProductMenuItemList() { }

        protected virtual void UpdateSysTraySelectDevice() { }

        /// <summary>
        /// Without internet this does nothing. Otherwise DownloadFailed is cleared so a later web
        /// error is handled again, then either the demo page is shown or pages are added for
        /// devices that have none yet.
        /// </summary>
        private async void RetryDeviceInit(object parameters)
        {

            if (!NetworkConnectionService.Instance.IsInternetAvailable())
            {
                return;
            }

            DownloadFailed = false;

            if (ShouldShowOffline())
            {
                Logger.Info("No device found, switching to offline mode");
                await SwitchToOffline();
            }
            else
            {
                // The query is lazy, so each device is checked against DeviceViewModels as it
                // stands when reached, after pages for earlier devices in the loop have been
                // added.
                var newItems = deviceManager.DiscoveredDevices.Where(d => !DeviceViewModels.Any(vm => vm.DeviceMatch(d)));
                foreach (var device in newItems)
                {
                    await AddDevice(device);
                }
            }
        }

        /// <summary>
        /// Loads one page per device and adds it unless a page with the same DeviceName exists. Any
        /// exception ends the whole loop: remaining devices are skipped, the .exe cleanup does not
        /// run, and the catch records update or restart needs and handles web errors.
        /// </summary>
        protected async Task AddDevicePages(IProductPackageManager productPackageManager, List<Device> devices)
        {
            try
            {
                foreach (Device device in devices)
                {
                    // Devices without a name get no page.
                    if (device.DeviceName == null)
                    {
                        continue;
                    }

                    Logger.Debug("Device Name is " + device.DeviceName);
                    ProductViewModel viewModel = null;
                    try
                    {
                        viewModel = await productPackageManager.LoadProductViewModel(device);
                    }
                    catch (VersionMismatchException e)
                    {
                        Logger.Info("Version mismatch loading product " + device?.DeviceName, e);
                        // A mismatch that names a required app or firmware version gets an
                        // UpdateProductViewModel page that offers the update instead of the
                        // product page.
                        if (e.RequiredFirmwareVersion != null || e.RequiredVersion != null)
                        {
                            viewModel = new UpdateProductViewModel(device, ProductPackageManager.Instance, e.RequiredVersion, e.RequiredFirmwareVersion);
                        }
                        else
                        {
                            // Goes to the outer catch, which sets needUpdate and stops processing
                            // the remaining devices.
                            throw e;
                        }
                    }

                    if (viewModel != null)
                    {
                        // Duplicates are detected by name here, while RetryDeviceInit and
                        // RemoveDevice match pages with DeviceMatch.
                        if (DeviceViewModels.Any(vm => vm.DeviceName == device.DeviceName))
                        {
                            Logger.Info("DeviceViewModels already contains the device: " + device.DeviceName + ". No need to add");
                            continue;
                        }

                        Logger.Info("View model loaded successfully. Show product page.");
                        DeviceViewModels.Add(viewModel);
                        // True when the new page landed at index 0, that is when the collection
                        // was empty before this Add; e.g. adding A to [] gives [A] and A is
                        // selected.
                        if (device.DeviceName == DeviceViewModels[0].DeviceName)
                        {
                            SelectedProductViewModel = viewModel;
                        }

                        // Replaces the demo page: with [Demo] and a real device added, the list is
                        // [Demo, A]; A is selected first, then Demo is removed, so the selection
                        // never points at a removed page. Only an exact count of two triggers
                        // this.
                        if (DeviceViewModels.Count == 2
                        && DeviceViewModels[0].DeviceName == offlineDeviceName)
                        {
                            SelectedProductViewModel = DeviceViewModels[1];
                            DeviceViewModels.RemoveAt(0);
                        }

                        IsOfflineMode = false;
                    }
                }

                var productsFolder = DeploymentUtils.GetProductsFolder();
                // Directory.GetFiles without a pattern lists only the top folder; the suffix test
                // is case-sensitive, so a name ending in ".EXE" is kept.
                var files = Directory.GetFiles(productsFolder).Where(f => f.EndsWith(".exe")).Select(f => Path.GetFullPath(f)).ToList();
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Product view model not loaded. Error: {0}", e));
                // Combined with ||, so a flag once set stays set across later loads; only one
                // level of InnerException is inspected.
                needUpdate = needUpdate || e is VersionMismatchException || e.InnerException is VersionMismatchException;
                needRestart = needRestart || e is UpdateExistingLibraryFailedException || e.InnerException is UpdateExistingLibraryFailedException;
                if (e is System.Net.WebException)
                {
                    await HandleWebError(e as WebException);
                }

                if (e.InnerException is System.Net.WebException)
                {
                    await HandleWebError(e.InnerException as WebException);
                }
            }
        }

        /// <summary>
        /// Shows the loading overlay, runs the driver-check hook, then loads the page through
        /// AddDevicePages, whose catch keeps most failures from skipping the final IsInitializing
        /// reset.
        /// </summary>
        protected virtual async Task AddDevice(Device device)
        {
            IsInitializing = true;

            LoadingMessage = Utility.GetLocalizedValue<string>("resInitDevice");
            RaisePropertyChanged(() => LoadingMessage);

            Logger.Info("Adding device " + device?.DeviceName);

            CheckDeviceDriver();

            await AddDevicePages(ProductPackageManager.Instance, new List<Device> { device });

            IsInitializing = false;
        }

        /// <summary>
        /// Profile and preset services for the device are reset and the firmware dialog closed
        /// before its page is touched. Removing the last page switches to the demo page; otherwise
        /// another page is selected first, then the page is removed and cleaned up.
        /// </summary>
        protected async Task RemoveDevice(Device device)
        {
            Logger.Info("Removing device " + device?.DeviceName);

            ProfileManagerPool.Instance.ResetProfileManager(device);

            PresetServicePool.Instance.ResetPresetService(device);

            Utility.CloseUpgradeFirmwareDialog();

            var productViewModel = DeviceViewModels.FirstOrDefault(c => c.DeviceMatch(device));
            if (productViewModel != null)
            {
                if (DeviceViewModels.Count == 1)  // DeviceViewModels contains only device removed
                {
                    await SwitchToOffline();
                }
                else
                { // DeviceViewModels still contain other devices.
                    int index = DeviceViewModels.IndexOf(productViewModel);
                    if (SelectedProductViewModel == productViewModel)
                    {
                        // Example: pages [A, B, C] with A selected and removed selects B; with C
                        // selected and removed selects A.
                        if (index == 0)
                        { // If device being removed is the selected device, select a new device. If it's the first device, select the next device.
                            SelectedProductViewModel = DeviceViewModels[1];
                        }
                        else
                        {
                            SelectedProductViewModel = DeviceViewModels[0];
                        }
                    }


                    // Failures while removing or cleaning up are logged and not rethrown; the
                    // remaining steps of the block are skipped.
                    try
                    {
                        DeviceViewModels.Remove(productViewModel);
                        discoveredDevices.Remove(device);

                        productViewModel.Cleanup();
                        productViewModel.OnDestroy();
                        productViewModel = null;
                    }
                    catch (Exception e)
                    {
                        Logger.Error(string.Format("DeviceViewModels.Remove throws {0}", e));
                    }
                }
            }

            // Runs on both paths, including after the switch to offline. The check compares names
            // while List.Remove uses the Device's own equality.
            if (discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
            {
                discoveredDevices.Remove(device);
            }
        }

        /// <summary>
        /// Base implementation ignores events; InitializeDevices subscribes this to the device
        /// manager.
        /// </summary>
        protected virtual void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            return;
        }

        /// <summary>
        /// The flags are never cleared, so the prompt shown at the end of InitializeDevices can
        /// appear again here.
        /// </summary>
        protected void OnAppLoaded(object obj)
        {
            ShowProductModuleUpdateMessage(needUpdate, needRestart);
        }

        /// <summary>
        /// Tag = true marks a real exit, which OnAppClose then lets through instead of cancelling.
        /// </summary>
        protected virtual void OnAppExit(object parameters)
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                window.Tag = true;
                window.Close();
            }
        }

        /// <summary>
        /// Settings are saved and the window hidden on every close; unless Tag reads true the close
        /// is cancelled, so the window only hides. window.Tag must hold a value whose text parses
        /// as a bool, such as "True" or "False".
        /// </summary>
        protected void OnAppClose(CancelEventArgs e)
        {
            UserManager.Instance.UserSettingsIO.Save();
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                window.Hide();
                if (e != null && bool.Parse(window.Tag.ToString()) == false)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A minimized window is restored to Normal before Show, so it becomes visible on screen.
        /// </summary>
        protected void OnAppOpen(object parameters)
        {
            if (Application.Current.MainWindow != null)
            {
                var window = Application.Current.MainWindow;
                if (window.WindowState == WindowState.Minimized)
                {// unminimize
                    window.WindowState = WindowState.Normal;
                }
                Application.Current.MainWindow.Show();
            }
        }

        protected void OnAppMinimize(object parameters)
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Double clicks (ClickCount of 2 or more) are not turned into a drag; DragMove only works
        /// while the left button is held down.
        /// </summary>
        protected void OnTitleBarMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount <= 1)
            {
                DragWindow(null, e);
            }
        }

        protected void DragWindow(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow?.DragMove();
        }

        /// <summary>
        /// At most one prompt: the app-update prompt wins over the restart prompt. For an update,
        /// only FailToCheck and NoUpdateIsAvailable produce a follow-up message here.
        /// </summary>
        protected virtual void ShowProductModuleUpdateMessage(bool needUpdate, bool needRestart)
        {
            try
            {
                if (needUpdate)
                {
                    if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgProductUpdateRequiresAppUpdate"), null, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        var result = AppGroupUpdateManager.Instance.CheckApplicationUpdate();
                        if (result == UpdateCheckStatus.FailToCheck)
                        {
                            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), null, MessageBoxButton.OK);
                        }
                        else if (result == UpdateCheckStatus.NoUpdateIsAvailable)
                        {
                            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgAppIsUpToDate"), null, MessageBoxButton.OK);
                        }
                    }
                }
                else if (needRestart)
                {
                    if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgProductUpdateRequiresRestart"), null, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Leaves through OnAppExit, so the Tag is set and OnAppClose lets the
                        // window close.
                        OnAppExit(null);
                    }
                }
            }
            catch (Exception)
            {
                // Catch all exceptions in case the window isn't loaded properly at the time
            }
        }

        /// <summary>
        /// The main window becomes the dialog's owner only when ShowWindow reports it can be shown;
        /// confirming with OK opens the matching system settings.
        /// </summary>
        protected virtual void ShowNetworkResolveDialog(NetworkIssueType issue)
        {
            var view = new ResolveNetworkIssueDialog();
            if (ShowWindow())
            {
                view.Owner = Application.Current.MainWindow;
            }

            var result = view.ShowDialogWith(issue);

            if (result == MessageBoxResult.OK)
            {
                ResolveInitIssue(issue);
            }
        }

        /// <summary>
        /// The demo page counts as a page here, so once it is shown, the device manager's list
        /// decides the result.
        /// </summary>
        protected bool ShouldShowOffline()
        {
            return (deviceManager.DiscoveredDevices == null || deviceManager.DiscoveredDevices.Count == 0 || DeviceViewModels.Count == 0);
        }

        /// <summary>
        /// Takes the manager's demo device, renames it to offlineDeviceName, and asks the subclass
        /// for its page. If that page is null, or an exception is logged, the existing pages stay
        /// as they are.
        /// </summary>
        protected async Task SwitchToOffline()
        {
            Utility.CloseUpgradeFirmwareDialog();

            try
            {
                Logger.Info("Swithcing to offline mode:");
                Device device = DeviceManager.Instance.DemoDevice;
                device.DeviceName = offlineDeviceName;

                var demoDeviceViewModel = await GetOfflineViewModel(device);
                if (demoDeviceViewModel != null)
                {
                    IsOfflineMode = true;

                    DeviceViewModels.Add(demoDeviceViewModel);
                    SelectedProductViewModel = demoDeviceViewModel;

                    // i is fixed before the loop, so exactly the pages that existed before the
                    // demo page are removed from the front. Example: [A, B] plus demo gives [A, B,
                    // D], i = 2, A and B are removed, leaving [D].
                    for (int i = DeviceViewModels.Count - 1, j = 0; j < i; j++)
                    {
                        Logger.Info("Remove device:" + DeviceViewModels[0].ProductName);
                        var productViewModel = DeviceViewModels[0];
                        DeviceViewModels.RemoveAt(0);

                        productViewModel.Cleanup();
                        productViewModel.OnDestroy();
                        productViewModel = null;
                    }

                    if (IsOfflineMode)
                    {
                        IsInitializing = false;
                        DownloadFailed = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error switching to offline device", e);
            }
        }

        /// <summary>
        /// Returns early while a previous failure is still flagged, so a burst of web errors is
        /// handled once. Before classifying, it shows the demo page when nothing else is loaded, so
        /// the user sees a page rather than a string of errors.
        /// </summary>
        protected async Task HandleWebError(WebException e)
        {
            if (DownloadFailed)
            {
                return;
            }

            DownloadFailed = true;
            isSpecificError = false;

            // Show installed device first instead of a mass of exceptions
            if (ShouldShowOffline())
            {
                Logger.Info("Web Error, switching to offline mode first, then try to handle");
                await SwitchToOffline();

                ShowWindow();
            }

            // Classification: any HTTP response marks the error as specific, and status 407 also
            // selects Proxy. Other status codes stay Unknown but still show resNetworkError.
            // Without a response, no network gives Network and no internet gives Internet, both
            // with the resInternetError text.
            NetworkIssue = NetworkIssueType.Unknown;
            if (e.Response != null && e.Response is HttpWebResponse)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                Logger.Debug("Web Error " + (int)response.StatusCode + ": " + response.StatusDescription);
                if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    NetworkIssue = NetworkIssueType.Proxy;
                    isSpecificError = true;
                }
                isSpecificError = true;
            }
            else if (!NetworkConnectionService.Instance.IsNetworkAvailable())
            {
                NetworkIssue = NetworkIssueType.Network;
            }
            else if (!NetworkConnectionService.Instance.IsInternetAvailable())
            {
                NetworkIssue = NetworkIssueType.Internet;
            }

            NetworkErrorMsg = Utility.GetLocalizedValue<string>(isSpecificError ? "resNetworkError" : "resInternetError");
            RaisePropertyChanged(() => NetworkErrorMsg);

            // Needs both a known issue and a specific error, so within this method the resolve
            // dialog opens only for the proxy case.
            if (NetworkIssue != NetworkIssueType.Unknown && isSpecificError)
            {
                ShowNetworkResolveDialog(NetworkIssue);
            }

            // Subscribes once while the internet is down; OnNetworkChanged unsubscribes and clears
            // the flag.
            if (!watchInternetConn && !NetworkConnectionService.Instance.IsInternetAvailable())
            {
                Logger.Info("Internet connection down, register network callback");
                watchInternetConn = true;
                NetworkConnectionService.Instance.NetworkAvailabilityChanged += OnNetworkChanged;
            }
        }

        /// <summary>
        /// Opens the system page for the issue: ms-settings URIs on Windows 10, control panel tools
        /// otherwise. For FireWall it first tries to authorize the running assembly's path and
        /// opens the firewall console only if that fails. Unknown does nothing.
        /// </summary>
        protected void ResolveInitIssue(NetworkIssueType NetworkIssue)
        {
            if (NetworkIssue == NetworkIssueType.FireWall)
            {
                var firewallHelper = FirewallHelper.Instance;
                var exePath = Assembly.GetExecutingAssembly().Location;
                firewallHelper.GrantAuthorization(exePath, "Sound Blaster Connect");
                if (firewallHelper.HasAuthorization(exePath))
                {
                    return;
                }

                Utility.ProcessStart("wf.msc");
                return;
            }

            if (NetworkIssue == NetworkIssueType.Proxy)
            {
                if (Utility.IsWindows10())
                {
                    Utility.ProcessStart("ms-settings:network-proxy");
                }
                else
                {
                    Utility.ProcessStart("inetcpl.cpl");
                }

                return;
            }

            if (NetworkIssue == NetworkIssueType.Internet)
            {
                if (Utility.IsWindows10())
                {
                    Utility.ProcessStart("ms-settings:network-status");
                }
                else
                {
                    Utility.ProcessStart("control /name Microsoft.NetworkAndSharingCenter");
                }

                return;
            }

            if (NetworkIssue == NetworkIssueType.Network)
            {
                if (Utility.IsWindows10())
                {
                    Utility.ProcessStart("ms-settings:network-status");
                }
                else
                {
                    Utility.ProcessStart("ncpa.cpl");
                }

                return;
            }
        }

        /// <summary>
        /// Runs from the network availability event. Events reporting loss are ignored; on the
        /// first availability event it unsubscribes, waits, then retries device loading.
        /// </summary>
        private void OnNetworkChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (!e.IsAvailable)
            {
                return;
            }

            NetworkConnectionService.Instance.NetworkAvailabilityChanged -= OnNetworkChanged;

            // the app seems to think a network is available when this is called. However the internet access doesn't resume immediatelly.
            do
            {
                // Busy-waits on the thread that raised the event, checking internet availability
                // again and again until it reports true.
                ;
            } while (!NetworkConnectionService.Instance.IsInternetAvailable());

            watchInternetConn = false;
            RetryDeviceInit(null);
        }

        /// <summary>
        /// Setting the flag true then false raises two change notifications, giving bound views a
        /// pulse each time a committable event arrives while offline.
        /// </summary>
        protected virtual void OnSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            if (simpleEventType == SimpleEventType.CommittableEvent && IsOfflineMode)
            {
                OfflineNoticeBlink = true;
                this.OfflineNoticeBlink = false;
            }
        }

        /// <summary>
        /// Returns false when the app runs in the background, and true otherwise, even if the
        /// window was already visible. ShowNetworkResolveDialog uses the result to decide whether
        /// the window can own the dialog.
        /// </summary>
        protected virtual bool ShowWindow()
        {
            if (!Utility.IsRunInBackground())
            {
                if (Application.Current.MainWindow.Visibility == Visibility.Hidden || Application.Current.MainWindow.Visibility == Visibility.Collapsed)
                {
                    Application.Current.MainWindow.Show();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Must return the demo page for the given device; a null result leaves SwitchToOffline
        /// without any change.
        /// </summary>
        protected abstract Task<ProductViewModel> GetOfflineViewModel(Device demoDevice);
        
        protected virtual void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e) { }

        /// <summary>
        /// Rebuilds the texts kept outside bindings in the new language; NetworkErrorMsg is rebuilt
        /// from isSpecificError, so it keeps the same kind of message.
        /// </summary>
        protected virtual void OnUILanguageChanged()
        {
            RaisePropertyChanged(() => MaximizeBtnToolTip);
            NetworkErrorMsg = Utility.GetLocalizedValue<string>(isSpecificError ? "resNetworkError" : "resInternetError");
            RaisePropertyChanged(() => NetworkErrorMsg);
        }

        protected virtual void CheckDeviceDriver() { }
    }
}
