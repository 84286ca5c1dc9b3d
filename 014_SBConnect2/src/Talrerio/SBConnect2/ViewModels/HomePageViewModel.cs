/*
 * Drives the home page: it turns device plug, unplug and driver events into changes to the device
 * pages, and it runs the application, firmware and driver update checks. CheckUpdate is the
 * startup path and must run first, because it sets up supportedProducts, updater, componentUpdate
 * and the local discoveredDevices list that the other methods read. A device gets pages only after
 * it enters discoveredDevices, which happens when AddDevice finds no pending update or when the
 * optional-update chain reaches its driver step. The shared continueCheck flag orders the
 * per-device checks: compatibility first, then optional firmware and driver. IsCoverApp, derived
 * from the wait-for-device and invalid-driver flags, stops those checks and covers the app.
 */
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Network;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.SysTray;
using ZalnoBex.UI.Framework.Views;
using Talrerio.SBConnect2.Services;
using ProductConfigService = ZalnoBex.UI.Framework.Services.Products.ProductConfigService;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Talrerio.SBConnect2.ViewModels
{
    /// <summary>
    /// The view model for homepage
    /// </summary>
    public class HomePageViewModel : AppViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly SemaphoreSlim deviceLock = new SemaphoreSlim(1, 1);
        private static readonly int DEVICE_LOCK_TIMEOUT = 10000;

        #region Predefined consts

        /// <summary>
        /// The default width of the application
        /// </summary>
        private const int AppWindowWidth = 1109;

        /// <summary>
        /// The default height of the application
        /// </summary>
        private const int AppWindowHeight = 624;

        #endregion

        #region Attributes

        /// <summary>
        /// Both sizes start at the default window size; their setters write every real change to
        /// the user settings.
        /// </summary>
        private double windowWidth = AppWindowWidth;
        private double windowHeight = AppWindowHeight;

        /// <summary>
        /// The single switch-mode dialog. PopUpWaitingDialog closes any earlier one before opening
        /// a new one, and CloseWaitingDialog clears it, so at most one is open.
        /// </summary>
        private CustomMessageBox dialog;

        /// <summary>
        /// Name of the device that CheckInvalidDriver last flagged for a bad driver; DriverUpdate
        /// passes it as the software id. It stays empty until a device is flagged.
        /// </summary>
        private string softwareId = string.Empty;
        private bool isWaitingDevice = false;
        private string waitForDeviceMessage;

        protected SysTrayMenuItemViewModel productMenuItemList;

        /// <summary>
        /// Devices handed to the component checks by the last full run of CheckNewDeviceUpdate,
        /// kept so the same pending set is not prompted again.
        /// </summary>
        List<Device> needToCheckDevices = new List<Device>();

        /// <summary>
        /// Created fresh by each StartWaitForDeviceTimeout and disposed and set to null by
        /// StopWaitForDeviceTimeout, so a non-null value means a wait is being timed.
        /// </summary>
        private System.Timers.Timer WaitForDeviceTimer;
        private const uint FIRMWARE_UPDATE_TIMEOUT = 360000; // 6 min

        ProductViewModelConfig productConfig;
        IUpdater updater;
        /// <summary>
        /// Links the steps of CheckDeviceComponent. Each check sets it to true on entry. A
        /// compatibility dialog sets it to false, which skips the remaining optional checks. The
        /// driver optional check also sets it to false, which lets the device be added to
        /// discoveredDevices.
        /// </summary>
        bool continueCheck = true;
        /// <summary>
        /// Set to true by CheckAppUpdate only when a critical app update is offered and declined;
        /// CheckUpdate then shuts the application down.
        /// </summary>
        bool forceUpdate = false;
        /// <summary>
        /// Assigned in CheckUpdate, so the update checks that read it depend on startup having
        /// reached that point.
        /// </summary>
        ComponentUpdate componentUpdate;

        #endregion

        #region Public/Internal commands

        /// <summary>
        /// Runs DriverUpdate, which starts a driver update for the device named in softwareId.
        /// </summary>
        public RelayCommand DriverUpdateCommand { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the HomePageViewModel class.
        /// </summary>
        public HomePageViewModel(INavigationService navigationService) : base(navigationService, Constants.PRODUCTINFO_SBCMD, "SBX2Offline")
        {
            isWaitingDevice = false;

            // Initialize commands
            DriverUpdateCommand = new RelayCommand(DriverUpdate, false);
        }

        /// <summary>
        /// Handle simple events raised from OnSimpleEvent
        /// </summary>
        /// <param name="simpleEventType"></param>
        /// <param name="parameters"></param>
        protected override async void OnSimpleEvent(SimpleEventType simpleEventType, Object parameters)
        {
            // The base handler runs first; the branches below only add this page's reactions.
            base.OnSimpleEvent(simpleEventType, parameters);

            if (simpleEventType == SimpleEventType.USB_PnP_WM_DEVICECHANGE_START_SCAN)
            {
                // The parameter is the name of the mode being switched to. A null parameter shows
                // no dialog.
                PopUpWaitingDialog(parameters);
            }
            else if (simpleEventType == SimpleEventType.UDATE_DISPATCH_CLOSE_SWITCH_MODE_DIALOG)
            {
                CloseWaitingDialog();
            }
            else if (simpleEventType == SimpleEventType.UDATE_DISPATCH_START_WAIT_FOR_DEVICE)
            {
                // A null parameter leaves the waiting state and the timer as they were.
                if (parameters == null)
                    return;
                string resMessage = (string)parameters;
                WaitForDeviceMessage = Utility.GetLocalizedValue<string>(resMessage);
                // An empty resource key ends the wait and a non-empty one starts it. For example
                // "resSomeKey" sets IsWaitingDevice to true and starts a six-minute timer, while
                // "" sets it to false, stops the timer, and the setter then runs
                // CheckNewDeviceUpdate.
                IsWaitingDevice = !string.IsNullOrEmpty(resMessage);
                if (IsWaitingDevice)
                {
                    StartWaitForDeviceTimeout();
                }
                else
                {
                    StopWaitForDeviceTimeout();
                }
            }
            else if (simpleEventType == SimpleEventType.UDATE_DISPATCH_INITIALIZATION_DONE)
            {
                IsInitializing = false;
            }
            else if (simpleEventType == SimpleEventType.UDATE_DISPATCH_RELOAD_DEVICES)
            {
                // reload product list
                supportedProducts = await ProductConfigService.Instance.GetSupportedProducts();
                // The supported-model list is refreshed from the package repository before
                // re-checking, so devices that are newly supported can now pass the
                // supportedProducts filters.
                SupportedModels.UpdateSupportedDevices(supportedProducts, DeviceRepositoryType.PackageRepo);

                Logger.Info($"Reload devices, discoveredDevices.Count is {discoveredDevices.Count}");

                // Checks the devices that the device manager knows of but that the local list does
                // not yet hold.
                await CheckNewDeviceUpdate();
            }
        }

        private void StartWaitForDeviceTimeout()
        {
            // Stopping any running timer first means only one timer exists and a restart times the
            // full six minutes again; if a timer was running, this also sends the usage event.
            StopWaitForDeviceTimeout();

            WaitForDeviceTimer = new System.Timers.Timer(FIRMWARE_UPDATE_TIMEOUT);
            if (WaitForDeviceTimer != null)
            {
                Logger.Debug("Start WaitForDeviceTimeout");
                WaitForDeviceTimer.Elapsed += WaitForDeviceTimer_Elapsed;
                // AutoReset false makes the timer fire once; a new wait needs a new Start call.
                WaitForDeviceTimer.AutoReset = false;
                WaitForDeviceTimer.Start();
            }
        }

        private void StopWaitForDeviceTimeout()
        {
            if (WaitForDeviceTimer != null)
            {
                Logger.Debug("Stop WaitForDeviceTimeout");
                // The timer is stopped, disposed, unhooked and set to null, and then a usage event
                // is sent. This happens each time a live timer is stopped: on timeout, when the
                // wait ends, or when a new wait replaces it.
                WaitForDeviceTimer.Stop();
                WaitForDeviceTimer.Dispose();
                WaitForDeviceTimer.Elapsed -= WaitForDeviceTimer_Elapsed;
                WaitForDeviceTimer = null;
                
                GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Firmware Update", string.Empty, 0);
            }
        }

        private void WaitForDeviceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so the work is moved onto the UI
            // dispatcher because it changes bound properties.
            mainThreadDispatcher.InvokeAsync(new Action(() =>
            {
                Logger.Debug("WaitForDeviceTimeout");
                StopWaitForDeviceTimeout();
                IsWaitingDevice = false;
                // When the wait times out, any .zif files left in the products folder are deleted,
                // as they are when a device arrives.
                DeleteZifFile();
            }));
        }

        private void PopUpWaitingDialog(object parameters)
        {
            if (parameters == null)
                return;

            // The earlier dialog is closed before a new one opens, so repeated scan events never
            // stack dialogs.
            if (dialog != null)
            {
                dialog.Close();
                dialog = null;
            }

            dialog = new CustomMessageBox()
            {
                Owner = Application.Current.MainWindow,
                Uid = "SwitchModeDialog"
            };

            string info = Utility.GetLocalizedValue<string>("resSwitchMode");

            // Exact, case-sensitive match; only this mode name adds the extra direct-mode text
            // below the common message.
            if ((string)parameters == "Switch To Direct Mode")
                info += "\n\n" + Utility.GetLocalizedValue<string>("resDirectModeEX");

            dialog.ShowDialogWith(info, "");
        }

        private void CloseWaitingDialog()
        {
            if (dialog != null)
            {
                dialog.Close();
                dialog = null;
            }
        }

        protected override async Task<ProductViewModel> GetOfflineViewModel(Device demoDevice)
        {
            // Offline demo pages come from this application's package manager, while live device
            // pages in AddDevicePages come from the framework one.
            IProductPackageManager productViewModelLibraryService = Talrerio.SBConnect2.Services.ProductPackageManager.Instance;
            return await productViewModelLibraryService.LoadProductViewModel(demoDevice);
        }

        protected override async void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            Logger.Info($"Device event occurred {deviceEvent.EventType}");
            if (deviceEvent.EventType == DeviceEventType.DeviceDiscovered)
            {
                // A discovery starts the loading state; AddDevice later clears IsInitializing.
                IsInitializing = true;
                LoadingMessage = Utility.GetLocalizedValue<string>("resSearchDevice");
                RaisePropertyChanged(() => LoadingMessage);
            }
            else if (deviceEvent.EventType == DeviceEventType.InvalidDriverDeviceAdded)
            {
                CheckDeviceDriver();
            }
            else if (deviceEvent.EventType == DeviceEventType.InvalidDriverDeviceRemoved)
            {
                // The flag is cleared first. If no devices remain at all, the page goes offline.
                // Otherwise the remaining driverless devices are scanned again, and that scan may
                // set the flag back for another device.
                isInvalidDriver = false;
                if (deviceManager.DevicesWithoutDriver.Count == 0 && deviceManager.DiscoveredDevices.Count == 0)
                    await SwitchToOffline();
                else
                    CheckDeviceDriver();
                RaisePropertyChanged(() => IsInvalidDriver);
                RaisePropertyChanged(() => IsCoverApp);
            }

            // Only add and remove events do work inside this delegate; every other type returns at
            // once. The async lambda runs as an Action, so the awaited InvokeAsync completes when
            // the lambda reaches its first unfinished await, not when all of its work ends.
            await mainThreadDispatcher.InvokeAsync(new Action(async () =>
            {
                if (deviceEvent.EventType != DeviceEventType.DeviceAdded && deviceEvent.EventType != DeviceEventType.DeviceRemoved)
                    return;

                try
                {
                    // When the base class decides the offline page should show, the local device
                    // list is emptied and the profile and preset pools are reset, so that a later
                    // device starts from clean state.
                    if (ShouldShowOffline())
                    {
                        discoveredDevices.Clear();
                        await SwitchToOffline();

                        // Reset profile and preset service
                        ProfileManagerPool.Instance.ResetAll();
                        PresetServicePool.Instance.ResetPresetService(deviceEvent.Device);

                        IsInitializing = false;

                        isInvalidDriver = false;
                        RaisePropertyChanged(() => IsInvalidDriver);
                        RaisePropertyChanged(() => IsCoverApp);
                    }
                    else if (DeviceEventType.DeviceAdded.Equals(deviceEvent.EventType))
                    {
                        // FOR MULTIPLE DEVICES, add discoveredDevices in right order
                        await AddDevice(deviceEvent.Device);

                        // A device arriving ends any switch-mode dialog and the wait. Setting
                        // IsWaitingDevice to false runs CheckNewDeviceUpdate through the setter
                        // when the flag was set.
                        CloseWaitingDialog();

                        //if share one dll, close it's necessary, but for different dlls, should close it when client clicking cancel button.
                        IsWaitingDevice = false;
                        DeleteZifFile();

                    }
                    else if (DeviceEventType.DeviceRemoved.Equals(deviceEvent.EventType))
                    {
                        // After removal, the driver state is rebuilt from scratch: the flag is
                        // cleared and the devices without a driver are scanned again.
                        await RemoveDevice(deviceEvent.Device);
                        isInvalidDriver = false;
                        CheckDeviceDriver();
                        RaisePropertyChanged(() => IsInvalidDriver);
                        RaisePropertyChanged(() => IsCoverApp);
                    }
                }
                finally
                {
                    Logger.Info("OnDeviceEvent Exit");
                    // Placed in finally, so the update check for an added device runs even when
                    // AddDevice throws; the exception still propagates after it.
                    if (DeviceEventType.DeviceAdded.Equals(deviceEvent.EventType))
                        await CheckNewDeviceUpdate();
                }
            }), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        protected override void OnAppExit(Object parameters)
        {
            // The quit event is sent before the base exit logic runs, so listeners see it first.
            SimpleEventDispatcher.Fire(SimpleEventType.SimpleEvent_Quit_Application);
            base.OnAppExit(parameters);
        }

        #region Property

        public double WindowWidth
        {
            get
            {
                return windowWidth;
            }
            set
            {
                // Only real changes are logged, written to the user settings and announced.
                if (value != windowWidth)
                {
                    Logger.Info($"old windowWidth is {windowWidth}, new window width is {value}");

                    windowWidth = value;
                    UserManager.Instance.UserSettingsIO.UpdateWindowWidth(windowWidth);
                    RaisePropertyChanged(() => WindowWidth);
                }
            }
        }

        public double WindowHeight
        {
            get
            {
                return windowHeight;
            }
            set
            {
                if (value != windowHeight)
                {
                    windowHeight = value;
                    UserManager.Instance.UserSettingsIO.UpdateWindowHeight(windowHeight);
                    RaisePropertyChanged(() => WindowHeight);
                }
            }
        }

        public bool IsWaitingDevice
        {
            get
            {
                return isWaitingDevice;
            }
            set
            {
                // IsCoverApp is derived from this flag, so both are announced. Each change to
                // false also starts CheckNewDeviceUpdate without awaiting it.
                if (isWaitingDevice != value)
                {
                    isWaitingDevice = value;
                    RaisePropertyChanged(() => IsWaitingDevice);
                    RaisePropertyChanged(() => IsCoverApp);
                    if (!isWaitingDevice)
                        CheckNewDeviceUpdate();
                }
            }
        }

        public string WaitForDeviceMessage
        {
            get
            {
                return waitForDeviceMessage;
            }
            set
            {
                if (waitForDeviceMessage != value)
                {
                    waitForDeviceMessage = value;
                    RaisePropertyChanged(() => WaitForDeviceMessage);
                }
            }
        }

        public bool IsCoverApp
        {
            get
            {
                // True while waiting for a device or while a device has an invalid driver.
                // CheckCompatibilityUpdate and CheckComponentOptionalUpdate skip their checks
                // while it is true.
                return (isWaitingDevice || isInvalidDriver);
            }
        }

        public bool IsInvalidDriver
        {
            get
            {
                return isInvalidDriver;
            }
            set
            {
                if (isInvalidDriver != value)
                {
                    isInvalidDriver = value;
                    RaisePropertyChanged(() => IsInvalidDriver);
                    RaisePropertyChanged(() => IsCoverApp);
                }
            }
        }

        public virtual SysTrayMenuItemViewModel ProductMenuItemList
        {
            get { return productMenuItemList; }
            set
            {
                // Null is ignored, so once the menu is set it can only be replaced, not cleared.
                if (value != null && value != productMenuItemList)
                {
                    productMenuItemList = value;
                    RaisePropertyChanged(() => ProductMenuItemList);
                }
            }
        }
        #endregion

        #region Method

        private void SysTraySelectDeviceCommand(object parameters)
        {
            // The parameter must be a boxed int. It indexes both DeviceViewModels and
            // SubMenuItemsList, which are expected to be in the same order; oindex is the position
            // of the item currently marked selected.
            int mindex = (int) parameters;
            int oindex =
                ProductMenuItemList.SubMenuItemsList.IndexOf(
                    ProductMenuItemList.SubMenuItemsList.Where(x => x.IsSelected).FirstOrDefault());
            // Nothing happens with no devices, with no current selection or with a negative index.
            if (DeviceViewModels.Count == 0 || SelectedProductViewModel == null
                || DeviceViewModels.Count() < mindex
                || mindex < 0)
                return;

            if (DeviceViewModels[mindex] == SelectedProductViewModel)
                return;

            if (DeviceViewModels[mindex].MenuItemsVM != null)
            {
                // The backing field is set directly, so the property notifications at the end are
                // raised by hand.
                selectedProductViewModel = DeviceViewModels[mindex];
                if (oindex >= 0)
                    ProductMenuItemList.SubMenuItemsList[oindex].IsSelected = false;
                ProductMenuItemList.SubMenuItemsList[mindex].IsSelected = true;
                ProductMenuItemList.ItemName = selectedProductViewModel.DeviceName;
            }
            // trigger the event for customized menu selection
            selectedProductViewModel.OnProductViewModelSelected();
            RaisePropertyChanged(() => ProductMenuItemList);
            RaisePropertyChanged(() => SelectedProductViewModel);
        }

        protected override void UpdateSysTraySelectDevice()
        {
            if (ProductMenuItemList == null || ProductMenuItemList.SubMenuItemsList == null)
                return;

            // Works the other way from SysTraySelectDeviceCommand and moves the menu to match the
            // selected view model. For example, with mindex 2 and oindex 0, item 0 is unselected,
            // item 2 is selected and the menu title becomes that device's name.
            int mindex = DeviceViewModels.IndexOf(selectedProductViewModel);
            int oindex =
                ProductMenuItemList.SubMenuItemsList.IndexOf(
                    ProductMenuItemList.SubMenuItemsList.Where(x => x.IsSelected).FirstOrDefault());

            // If the device already selected, return
            if (mindex == oindex || mindex < 0)
                return;

            if (oindex >= 0)
                ProductMenuItemList.SubMenuItemsList[oindex].IsSelected = false;
            ProductMenuItemList.SubMenuItemsList[mindex].IsSelected = true;
            ProductMenuItemList.ItemName = selectedProductViewModel.DeviceName;

            RaisePropertyChanged(() => ProductMenuItemList);
        }

        #endregion

        protected override void CheckDeviceDriver()
        {
            // The scan stops at the first device flagged as invalid, so softwareId names only that
            // one device.
            if (deviceManager.DevicesWithoutDriver != null && deviceManager.DevicesWithoutDriver.Count > 0)
            {
                foreach (var device in deviceManager.DevicesWithoutDriver)
                {
                    if(CheckInvalidDriver(device))
                    {
                        break;
                    }
                }
            }
        }

        private bool CheckInvalidDriver(Device device)
        {
            // Only supported product names are checked. A driver version on the first endpoint
            // that starts with "oem" passes; any other value sets the invalid-driver flag and
            // covers the app.
            if (supportedProducts.Any(productName => device.DeviceName == productName))
            {
                    string driverVersion = device.DeviceEndpoints[0].DriverVersion;
                    if(!driverVersion.StartsWith("oem"))
                    {  
                    // The product config service is configured with the app's product info before
                    // the flag is raised.
                    ProductConfigService.Instance.Configure(appProductInfo);
                    isInvalidDriver = true;
                    RaisePropertyChanged(() => IsInvalidDriver);
                    RaisePropertyChanged(() => IsCoverApp);
                    softwareId = device.DeviceName;
                    return true;
                    }
            }

            return false;
        }

        private async void DriverUpdate()
        {
            // A new updater object is made for each click instead of the shared componentUpdate
            // field.
            ComponentUpdate update = new ComponentUpdate();
            await update.StartUpdateComponent(softwareId, EComponent.Driver, string.Empty);
        }

        protected override async Task AddDevice(Device device)
        {
            if (device == null)
                return;

            // The loading message stays up while the update checks below run; the flag is cleared
            // at the end, including for unsupported devices.
            IsInitializing = true;
            LoadingMessage = Utility.GetLocalizedValue<string>("resInitDevice");
            RaisePropertyChanged(() => LoadingMessage);

            Logger.Info($"Adding device {device?.DeviceName}");

            // Unsupported device names get no update check and no pages.
            if(supportedProducts.Any(productName => device.DeviceName == productName))
            {
                // check new driver/firmware update for new device
                bool updateAvailable = await DeviceUpdateAvailable(device);

                // When checked device has no update.
                //if the elements of this list are device objects
                // this condition comparison is not Effective
                if (!updateAvailable && !discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                    discoveredDevices.Add(device);
                // need update.
                else if (updateAvailable && discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                    discoveredDevices.Remove(device);

                // Pages are added only when a device with this name is in the local list after the
                // steps above, so a device with a pending update gets no page here.
                if (discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                    await AddDevicePages(ZalnoBex.UI.Framework.Services.Products.ProductPackageManager.Instance, new List<Device>() { device });
            }

            IsInitializing = false;
        }

        private async Task CheckNewDeviceUpdate()
        {
            // Runs only when the manager knows more devices than the local list holds. Except
            // compares Device objects, so the difference holds the devices not yet shown.
            if (discoveredDevices.Count < deviceManager.DiscoveredDevices.Count)
            {
                var items = deviceManager.DiscoveredDevices.Except(discoveredDevices).ToList();
                // While waiting for a device this returns at once, without the driver check. The
                // same happens when the pending set is unchanged. For example, with the manager
                // holding {A, B} and the local list {A}, the first call checks B and stores {B}; a
                // second call in the same state returns early.
                if (!isWaitingDevice)
                {
                    if (items.All(needToCheckDevices.Contains) && needToCheckDevices.Count == items.Count)
                        return;
                    else
                        needToCheckDevices = items;
                }
                else
                    return;

                if (needToCheckDevices != null)
                    foreach (Device item in needToCheckDevices)
                    {
                        if (supportedProducts.Any(productName => item.DeviceName == productName))
                            await CheckDeviceComponent(item);
                    }
                    
            }

            // The driver scan also runs when the counts match and nothing is pending.
            CheckDeviceDriver();
        }

        /// <summary>
        /// Startup path, and the order of its steps matters. Supported products, updater, the copy
        /// of discovered devices and componentUpdate must all exist before the update checks below
        /// use them. With no internet connection every update check is skipped, but devices are
        /// still initialized.
        /// </summary>
        protected override async void CheckUpdate()
        {
            // Init device manager
            // For intialization, wait for timeout and try to search new device only once
            await InitDeviceManager();

            // Product List
            supportedProducts = await ProductConfigService.Instance.GetSupportedProducts();

            // Init product package manager
            updater = ZalnoBex.UI.Framework.Services.Products.ProductPackageManager.Instance;

            // Save discovered devices into a list, so we can add devices into discoveredDevices in improper order
            discoveredDevices = new List<Device>(deviceManager.DiscoveredDevices);

            // create instance for checking update
            componentUpdate = new ComponentUpdate();

            // Load product version history
            AppVersionHistoryService.Instance.VersionHistory(Constants.RELEASENOTES_SBCMD);

            // Check internet connection
            if (NetworkConnectionService.Instance.IsInternetAvailable())
            {
                await CheckAppUpdate();

                // A declined critical update ends the application before any window is shown.
                if (forceUpdate)
                {
                    // Exit without show any UI
                    Application.Current.Shutdown();
                    return;
                }

                // The offline page and window appear first, so the optional and per-device update
                // dialogs show over a visible application.
                await SwitchToOffline();

                // Show window
                ShowWindow();
                OfflineBtmBarMessage = Utility.GetLocalizedValue<string>("resInitDevice");
                RaisePropertyChanged(() => OfflineBtmBarMessage);

                // Check application optional update
                await CheckComponentOptionalUpdate(null, EComponent.SBCMD, false);

                //Check Component update
                await CheckAllDeviceComponentUpdate();
            }

            // initialize devices
            InitializeDevices();
        }

        protected override void UpdateBottomBarMessage()
        {
            // Sets the bottom-bar loading text shown while a device initializes.
            LoadingMessage = Utility.GetLocalizedValue<string>("resInitDevice");
            RaisePropertyChanged(() => LoadingMessage);
        }

        private async Task CheckAppUpdate()
        {
            // Cleared first so that an earlier result cannot force a shutdown. The catch below
            // also leaves it false, so a failed check lets the application start.
            forceUpdate = false;

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // This local shadows the softwareId field; here it holds the application's own name,
            // so the field used for driver updates is not touched.
            string softwareId = appProductInfo.SoftwareName;

            try
            {
                // Force get latest product config online
                await ProductConfigService.Instance.CheckAndRetrieveProductConfigAsync(softwareId);

                // app critical update
                forceUpdate = await componentUpdate.AppHasCriticalUpdateAsync();
                if (forceUpdate)
                {
                    // If from product server, get latest product info
                    productConfig = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);

                    long fileSize = await updater?.GetUpdateFileSizeAsync(softwareId, EComponent.Hardware);

                    // Yes starts the update and No quits. Cancel, No and None, which a closed
                    // dialog may return, all count as quitting, so forceUpdate stays true and
                    // CheckUpdate shuts down.
                    var result = Utility.ShowMessageBoxWithSpecificBtn(
                        Utility.GetLocalizedValue<string>("resCriticalAppUpdateInfo"),
                        Utility.GetLocalizedValue<string>("resUpdate"), // YesText
                        Utility.GetLocalizedValue<string>("resAppUpdateRequired"), // Title
                        MessageBoxButton.YesNo, // kind of button (Yes/No)
                        Utility.GetLocalizedValue<string>("resQuit") // NoText
                        );

                    // quit
                    if (result == MessageBoxResult.Cancel || result == MessageBoxResult.No || result == MessageBoxResult.None)
                    {
                        forceUpdate = true;
                    }
                    // update
                    else
                    {
                        forceUpdate = false;
                        // Accepting clears forceUpdate so startup continues while the application
                        // update starts.
                        await componentUpdate.StartUpdateComponent(softwareId, EComponent.SBCMD, string.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error checking for app critical update ", e);
                forceUpdate = false;
            }
        }

        /// <summary>
        /// Check if device is supported
        /// Check firmware, driver, hardware compatibility update
        /// Check firmware, driver optional update
        /// </summary>
        /// <returns></returns>
        private async Task CheckAllDeviceComponentUpdate()
        {
            // A copy is walked, so changes to the manager's list during the awaited checks do not
            // disturb the loop.
            List<Device> devices = new List<Device>(deviceManager.DiscoveredDevices);
            foreach (Device dv in devices)
            {
                if (supportedProducts.Any(productName => dv.DeviceName == productName))
                    await CheckDeviceComponent(dv);
            }

            CheckDeviceDriver();
        }

        /// <summary>
        /// Runs the compatibility check first, then the optional app, firmware and driver checks,
        /// each only while continueCheck is still true. A compatibility dialog ends the chain. The
        /// optional app step returns at once because it is called per device.
        /// </summary>
        private async Task CheckDeviceComponent(Device device)
        {
            // both cases will try to get dv component compatibility update
            await CheckCompatibilityUpdate(device);

            // Check application optional update
            if (continueCheck)
                await CheckComponentOptionalUpdate(device, EComponent.SBCMD, true);

            // Check firmware optional update
            if (continueCheck)
                await CheckComponentOptionalUpdate(device, EComponent.Firmware, true);

            // Check driver optional update
            if (continueCheck)
                await CheckComponentOptionalUpdate(device, EComponent.Driver, true);
        }

        /// <summary>
        /// From online get SBCMD, dv and supported dr list, by device name and current dv firmware version
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private async Task CheckCompatibilityUpdate(Device device)
        {
            // Reset so that a false left by an earlier device does not block the optional checks
            // for this one.
            continueCheck = true;

            // Only if current firmware version is not empty
            string appCurrentVersion = componentUpdate.GetVersion(null, EComponent.SBCMD, null);
            string fwCurrentVersion = componentUpdate.GetVersion(device, EComponent.Firmware, null);

            // With no firmware version there is no compatibility check, and continueCheck stays
            // true, so the optional checks still run.
            if (string.IsNullOrEmpty(fwCurrentVersion))
                return;


            // device cover app by invalid/no driver, no intent to check compatibility update.
            if (!IsCoverApp)
            {
                //If has app compatibility update, start popup update dialog, and continue to check dv update
                //if no app compatibility update, check has dv compatibility update. If has dv compatibility update, start popup update dialog and continue to check dr update
                //if no dv compatibility update, check dr compatibility update, dr needs compatibility with sbcmd.
                //If has dr compatibility update, start popup dialog update and continue to check boundled sbcmd and dv update
                //Else continue to check boundled sbcmd and dv optional update

                CompatibleUpdateResult checkResult = await componentUpdate.HasCompatibleUpdate(device.DeviceName, EComponent.Firmware, appCurrentVersion, fwCurrentVersion);
                // Firmware compatibility is asked first. An application update wins, then a
                // firmware update; only when neither applies is driver compatibility asked, and
                // that may again return an application update or a driver update.
                if (checkResult == CompatibleUpdateResult.ApplicationUpdate)
                {
                    await ComponentCompatibilityUpdate(device, appProductInfo.SoftwareName, EComponent.SBCMD);
                    return;
                }
                else if (checkResult == CompatibleUpdateResult.FirmwareUpdate)
                {
                    await ComponentCompatibilityUpdate(device, device.DeviceName, EComponent.Firmware);
                    return;
                }
                else
                {
                    //dr
                    string drCurrentVersion = componentUpdate.GetVersion(device, EComponent.Driver, null);
                    checkResult = await componentUpdate.HasCompatibleUpdate(device.DeviceName, EComponent.Driver, appCurrentVersion, drCurrentVersion);
                    if (checkResult == CompatibleUpdateResult.ApplicationUpdate)
                    {
                        await ComponentCompatibilityUpdate(device, appProductInfo.SoftwareName, EComponent.SBCMD);
                        return;
                    }
                    else if (checkResult == CompatibleUpdateResult.DriverUpdate)
                    {
                        await ComponentCompatibilityUpdate(device, device.DeviceName, EComponent.Driver);
                        return;
                    }
                }
            }
        }

        private async Task ComponentCompatibilityUpdate(Device device, string softwareId, EComponent component)
        {
            // Showing a compatibility dialog ends the per-device chain, so no optional dialog
            // follows it.
            continueCheck = false;

            productConfig = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
            long fileSize = await updater?.GetUpdateFileSizeAsync(softwareId, component);
            string newVersion = componentUpdate.GetVersion(device, component, productConfig, true);
            var info = componentUpdate.GetDialogInfo(component, newVersion, softwareId, fileSize, false, device.DeviceName);
            string title = info.Item1;
            string message = info.Item2;

            // Open app, dv or dr need critical update, need to wait for user operation
            var result = Utility.ShowMessageBoxWithSpecificBtn(
                message,
                Utility.GetLocalizedValue<string>("resUpdate"), // YesText
                title,
                MessageBoxButton.YesNo, // kind of button (Yes/No)
            Utility.GetLocalizedValue<string>("resDisconnect")); // NoText


            // Declining removes the device from the local list, so it gets no pages and
            // CheckNewDeviceUpdate treats it as pending again.
            if (result == MessageBoxResult.Cancel || result == MessageBoxResult.No || result == MessageBoxResult.None)
            {
                // remove from discoveredDevices to make sure main page will reload pages incase compat update list changed from server
                if (device != null && discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                    discoveredDevices.Remove(device);

                return;
            }

            // Accepting starts the update to the version found in the fresh product config.
            await componentUpdate.StartUpdateComponent(softwareId, component, newVersion, device);
        }

        /// <summary>
        /// Check SBCMD, device and supported driver optional update
        /// </summary>
        /// <param name="device"></param>
        /// <param name="component"></param>
        /// <param name="isByDevice"></param>
        /// <returns></returns>
        protected async Task CheckComponentOptionalUpdate(Device device, EComponent component, bool isByDevice)
        {
            // Reset on entry, so only the driver step and an early return in the SBCMD-by-device
            // step decide the value left for the caller.
            continueCheck = true;

            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // With no device, the app's own name and version are used, as in the startup optional
            // app check.
            string softwareId = device == null ? appProductInfo.SoftwareName : device.DeviceName;
            string version = componentUpdate.GetVersion(device, component, null);
            // A component with no readable current version is not checked and does not add the
            // device.
            if (string.IsNullOrEmpty(version))
                return;

            try
            {
                bool updateAvailable = false;

                // device cover app by invalid/no driver, no intent to check optional update.
                if (!IsCoverApp)
                {
                    // === For devices ===
                    if (component == EComponent.SBCMD && isByDevice)
                        return;

                    // if for app update, since don't have device info, version and softwareId is app's
                    if (component == EComponent.SBCMD)
                        updateAvailable = await updater?.HasUpdateAsync(softwareId, appVersion);
                    else // for device's firmware update
                        updateAvailable = await updater?.HasComponentUpdateAsync(softwareId, component, version);

                    // driver is checked last, do not check other components
                    if(component == EComponent.Driver)
                        continueCheck = false;

                    if (updateAvailable)
                    {
                        // If available from product server, get product info to display notes
                        productConfig = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);

                        // Get update detail
                        long fileSize = await updater.GetUpdateFileSizeAsync(softwareId, component);

                        // User has no intent to skip, continue to show update dialog
                        string newVersion = componentUpdate.GetVersion(device, component, productConfig, true);

                        // modify release notes for os support info and otherpaty security
                        string latestNotes = await componentUpdate.GetComponentReleaseNotes(component, version, softwareId, device, newVersion);
                        
                        // update dialog
                        bool updateAccepted = componentUpdate.OptionalUpdate(device, softwareId, component, newVersion, fileSize, true, latestNotes);

                        // add dv if option diagn cancel
                        if (!updateAccepted && device != null && !continueCheck && !discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                        {
                            discoveredDevices.Add(device);
                            await AddDevicePages(ZalnoBex.UI.Framework.Services.Products.ProductPackageManager.Instance, new List<Device>() { device });
                        }
                        else if (updateAccepted) // start optional update
                        {
                            await componentUpdate.StartUpdateComponent(softwareId, component, newVersion, device);
                        }
                    }
                    else
                    {
                        // no available update, still add for case like x3 diagnostics driver
                        if (device != null && !continueCheck && !discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                        {
                            discoveredDevices.Add(device);
                            await AddDevicePages(ZalnoBex.UI.Framework.Services.Products.ProductPackageManager.Instance, new List<Device>() { device });
                        }
                    }
                }
                else
                {
                    // remove invalid drv dv from main page to settings page
                    if (device != null && discoveredDevices.Any(s => s.DeviceName == device.DeviceName))
                    {
                        discoveredDevices.Remove(device);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and continueCheck keeps whatever value it had when the
                // failure happened.
                Logger.Error($"Error checking for {component} compatibility updates ", e);
            }
        }

        /// <summary>
        /// Check main page device firmware/driver update
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private async Task<bool> DeviceUpdateAvailable(Device device)
        {
            // Returns true when the device has any firmware or driver update, compatibility or
            // optional. Firmware is checked only for names in SBCommandUSBProductsName, and there
            // a missing firmware version returns false at once.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string softwareId = appProductInfo.SoftwareName;

            bool available = false;

            // === for firmware update version and softwareId become device's ===
          
            softwareId = device?.DeviceName;
            string appCurrentVersion = componentUpdate.GetVersion(null, EComponent.SBCMD, null);
            CompatibleUpdateResult result = CompatibleUpdateResult.NoUpdate;

            if (Constants.SBCommandUSBProductsName.Contains(softwareId))
            {
                string firmwareversion = componentUpdate.GetFirmwareInfo(device);
                if (string.IsNullOrEmpty(firmwareversion))
                    return false;

                result = await componentUpdate.HasCompatibleUpdate(device.DeviceName, EComponent.Firmware, appCurrentVersion, firmwareversion);
                available = result != CompatibleUpdateResult.NoUpdate;
                if (available)
                    return available;

                available = await updater?.HasComponentUpdateAsync(softwareId, EComponent.Firmware, firmwareversion);
            }

            // === For device driver update ===
            if (available)
                return available;

            //Update driver list.
            CheckDeviceDriver();

            // Runs after the driver list has been scanned again. An empty driver version counts as
            // an update, so AddDevice keeps the device off the main page.
            string driverversion = componentUpdate.GetDriverInfo(device);
            if (string.IsNullOrEmpty(driverversion))
                return true;

            result = await componentUpdate.HasCompatibleUpdate(device.DeviceName, EComponent.Driver, appCurrentVersion, driverversion);
            available = result != CompatibleUpdateResult.NoUpdate;
            if (available)
                return available;

            return await updater?.HasComponentUpdateAsync(softwareId, EComponent.Driver, driverversion);
        }

        /// <summary>
        /// Keep the local discovered devices in line with the main page device view models
        /// </summary>
        protected override void UpdateLocalDiscoveredDevices()
        {
            // Remove device from local discoverdevices, also update App's discoveredDevices and main page DeviceViewModels
            if (discoveredDevices != null && DeviceViewModels != null)
            {
                // When the local list holds more devices than there are view models, every device
                // with no view model of the same name is dropped. When the only view model is the
                // offline placeholder, the single local entry is removed.
                if (discoveredDevices.Count > DeviceViewModels.Count//for this case, the removed device is hidden by device auto hide.
                    )
                    discoveredDevices.RemoveAll(d => DeviceViewModels.All(vm => vm.DeviceName != d.DeviceName));
                // Remove offline device in list when really has plugin device 
                else if (discoveredDevices.Count == 1 && DeviceViewModels.Count == 1 && DeviceViewModels[0].DeviceName == "SBX2Offline")
                    discoveredDevices.RemoveAt(0);
            }
        }

        private void DeleteZifFile()
        {
            // Every file in the products folder whose name ends in ".zif" (case-sensitive) is
            // deleted; subfolders are not searched.
            var fullFileNames = Directory.GetFiles(ZalnoBex.UI.Framework.Utils.DeploymentUtils.GetProductsFolder())
                 .Where(f => f.EndsWith(".zif"))
                 .Select(f => Path.GetFullPath(f)).ToList();
            foreach (string fullFileName in fullFileNames)
            {
                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);
            }
        }
    }
}
