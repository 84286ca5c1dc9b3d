/*
 * Runs the main window's home page. It takes the devices the device manager has found, loads a
 * product view model for each through the product package manager, and keeps them in an observable
 * collection with one selected entry. When no device is found or no view model is present, it
 * loads the demo device under the offline name and switches to offline mode. The constructor
 * starts InitializeDevices, and only after that finishes does the class subscribe to device
 * events, which are marshalled to the dispatcher captured at construction. Web errors set a
 * failure latch, choose a network issue, may show a resolve dialog and can start watching for
 * connectivity before a retry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Talrerio.Platform.Input.SpeechRecognition.Service;
using Talrerio.Platform.Network;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views;
using Talrerio.SXFiConnect.Services;
using Talrerio.SXFiConnect.Utilities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Devices.Models;
using log4net;
using RelayCommand = ZalnoBex.UI.Framework.ViewModels.RelayCommand;

namespace Talrerio.SXFiConnect.ViewModels
{
	public class HomePageViewModel : ViewModelBase
	{
		/// <summary>
		/// Logger is named after the declaring type, found by reflection, so the name follows the
		/// class.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// SwitchToOffline gives the demo device this name, and AddDevicePages compares against it
		/// to drop the placeholder page once a real device loads.
		/// </summary>
		private static readonly string OfflineDeviceName = "SXFiOffline";

		private bool isAppMaximized;

		private bool isMenuExtended;

		private bool offlineNoticeBlink;

		private bool isInitializing;

		private bool downloadFailed;

		/// <summary>
		/// HandleWebError computes this category and passes it to the resolve dialog.
		/// </summary>
		private NetworkIssueType NetworkIssue;

		private DeviceManager deviceManager;

		private INavigationService navigationService;

		/// <summary>
		/// The Lazy is first read by the constructor's synchronization call, so the instance
		/// registered with lockObj is the same one the page binds to.
		/// </summary>
		public ObservableCollection<ProductViewModel> DeviceViewModels => lazyDeviceViewModels.Value;

		public double WindowWidth
		{
			get
			{
				return windowWidth;
			}
			set
			{
				// The equality check avoids redundant writes to user settings.
				// OnUserSettingsChanged sets the backing field directly, not through this setter,
				// so a change that comes from the settings side is not written back.
				if (value != windowWidth)
				{
					Logger.Info(string.Format("old windowWidth is {0}, new window width is {1}", windowWidth, value));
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

		/// <summary>
		/// Assigning null does not clear the selection. It falls back to the first view model, or,
		/// when the collection is empty, keeps the previous selection and raises nothing. Each
		/// accepted selection refreshes the login item of the new model.
		/// </summary>
		public ProductViewModel SelectedProductViewModel
		{
			get
			{
				return selectedProductViewModel;
			}
			set
			{
				if (value != null)
				{
					selectedProductViewModel = value;
					selectedProductViewModel.RefreshLoginItem();
					RaisePropertyChanged(() => SelectedProductViewModel);
				}
				else if (DeviceViewModels.Count > 0)
				{
					selectedProductViewModel = DeviceViewModels[0];
					selectedProductViewModel.RefreshLoginItem();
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

		/// <summary>
		/// The setter drives the main window state directly and refreshes the tooltip text that
		/// depends on it.
		/// </summary>
		public bool IsAppMaximized
		{
			get
			{
				return isAppMaximized;
			}
			set
			{
				isAppMaximized = value;
				Application.Current.MainWindow.WindowState = (isAppMaximized ? WindowState.Maximized : WindowState.Normal);
				RaisePropertyChanged(() => MaximizeBtnToolTip);
			}
		}

		public bool IsMenuExtended
		{
			get
			{
				return isMenuExtended;
			}
			set
			{
				isMenuExtended = value;
				RaisePropertyChanged(() => IsMenuExtended);
			}
		}

		/// <summary>
		/// The backing field starts true, so the page counts as offline until AddDevicePages loads
		/// a real device view model.
		/// </summary>
		public bool IsOfflineMode
		{
			get
			{
				return isOfflineMode;
			}
			set
			{
				isOfflineMode = value;
				RaisePropertyChanged(() => IsOfflineMode);
			}
		}

		/// <summary>
		/// OnSimpleEvent pulses this true and then false.
		/// </summary>
		public bool OfflineNoticeBlink
		{
			get
			{
				return offlineNoticeBlink;
			}
			set
			{
				offlineNoticeBlink = value;
				RaisePropertyChanged(() => OfflineNoticeBlink);
			}
		}

		/// <summary>
		/// InitializeDevices and AddDevice set this around loading, and a successful
		/// SwitchToOffline clears it.
		/// </summary>
		public bool IsInitializing
		{
			get
			{
				return isInitializing;
			}
			private set
			{
				isInitializing = value;
				RaisePropertyChanged(() => IsInitializing);
			}
		}

		/// <summary>
		/// HandleWebError latches this so it handles only the first web error; RetryDeviceInit and
		/// a successful offline switch clear it.
		/// </summary>
		public bool DownloadFailed
		{
			get
			{
				return downloadFailed;
			}
			private set
			{
				downloadFailed = value;
				RaisePropertyChanged(() => DownloadFailed);
			}
		}

		public string NetworkErrorMsg { get; set; }

		/// <summary>
		/// Both texts are localized; the tooltip is raised again on language change and when
		/// IsAppMaximized is set.
		/// </summary>
		public string MaximizeBtnToolTip
		{
			get
			{
				if (!isAppMaximized)
				{
					return Utility.GetLocalizedValue<string>("resAppMaxTooltip");
				}
				return Utility.GetLocalizedValue<string>("resAppRestoreTooltip");
			}
		}

		public HomePageViewModel(INavigationService navigationService)
		{
			Logger.Info("Initializing homepage view model");
			NativeMethods.Acquire();
			// Registers the collection with lockObj so WPF bindings can follow changes made on
			// other threads; this happens before InitializeDevices adds anything.
			System.Windows.Data.BindingOperations.EnableCollectionSynchronization(DeviceViewModels, lockObj);
			this.navigationService = navigationService;
			deviceManager = DeviceManager.Instance;
			// Initialize must run before InitializeDevices, which reads DiscoveredDevices.
			deviceManager.Initialize();
			LanguageSwitcher.Instance.LanguageChanged += OnUILanguageChanged;
			RetryDeviceInitCommand = new RelayCommand(RetryDeviceInit);
			AppLoadedCommand = new RelayCommand(OnAppLoaded);
			AppExitCommand = new RelayCommand(OnAppExit);
			AppOpenCommand = new RelayCommand(OnAppOpen);
			AppCloseCommand = new RelayCommand<CancelEventArgs>(OnAppClose);
			AppMoveCommand = new RelayCommand<MouseButtonEventArgs>(OnTitleBarMouseLeftButtonDown);
			AppMinimizeCommand = new RelayCommand(OnAppMinimize);
			// Needs Application.Current.MainWindow to exist when the view model is built; the
			// setter writes the same state back to the window.
			IsAppMaximized = Application.Current.MainWindow.WindowState == WindowState.Maximized;
			IsMenuExtended = true;
			UserManager.Instance.UserSettingsIO.PropertyChanged += OnUserSettingsChanged;
			SimpleEventDispatcher.Handler += OnSimpleEvent;
			// InitializeDevices is async void, so the constructor returns at its first await and
			// the page can be bound while IsInitializing is still true.
			InitializeDevices();
		}

		private void OnAppLoaded(object parameters)
		{
			// Uses whatever update and restart flags AddDevicePages has set so far;
			// InitializeDevices shows the prompts again when it finishes.
			this.ShowProductModuleUpdateMessage(needUpdate, needRestart);
		}

		/// <summary>
		/// needUpdate takes precedence over needRestart. On OK, the update path runs an application
		/// update check and reports only a failed or up-to-date result, while the restart path
		/// exits through OnAppExit. Any exception from the prompts is swallowed.
		/// </summary>
		private void ShowProductModuleUpdateMessage(bool needUpdate, bool needRestart)
		{
			try
			{
				// Prompt customer to update the application or restart
				if (needUpdate)
				{
					var result = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgProductUpdateRequiresAppUpdate"),
						null, MessageBoxButton.OKCancel);

					if (result == MessageBoxResult.OK)
					{
						var checkStatus = AppGroupUpdateManager.Instance.CheckApplicationUpdate();
						if (checkStatus == UpdateCheckStatus.CheckFailed)
						{
							Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), null, MessageBoxButton.OK);
						}
						else if (checkStatus == UpdateCheckStatus.SystemIsUpToDate)
						{
							Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgAppIsUpToDate"), null, MessageBoxButton.OK);
						}
					}
				}
				else if (needRestart)
				{
					var result = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgProductUpdateRequiresRestart"),
						null, MessageBoxButton.OKCancel);
					if (result == MessageBoxResult.OK)
					{
						OnAppExit(null);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void OnSimpleEvent(SimpleEventType simpleEventType, object parameters)
		{
			// Once user started something that requires the device to be online for starting up,
			// show them a button blinking action to notice.
			if (simpleEventType == SimpleEventType.ShowOfflineNotice && IsOfflineMode)
			{
				// Setting true and then false raises two change notifications, so a binding can
				// start an animation on the rising edge; the stored value ends as false.
				OfflineNoticeBlink = true;
				OfflineNoticeBlink = false;
			}
		}

		private void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names are matched as literal strings against those raised by the settings
			// object.
			if ("WindowWidth" == e.PropertyName)
			{
				windowWidth = UserManager.Instance.UserSettingsIO.GetWindowWidth();
				Logger.Info(string.Format("windowWidth is {0}", windowWidth));
				RaisePropertyChanged(() => WindowWidth);
			}

			if ("WindowHeight" == e.PropertyName)
			{
				windowHeight = UserManager.Instance.UserSettingsIO.GetWindowHeight();
				RaisePropertyChanged(() => WindowHeight);
			}
		}

		private async void InitializeDevices()
		{
			// With discovered devices, pending product installs are completed first, then a page
			// is added per device and the window is shown. A WebException from that block goes to
			// HandleWebError, and the offline check still runs afterwards; the outer catch covers
			// web errors from the offline path.
			IsInitializing = true;
			try
			{
				try
				{
					if (deviceManager.DiscoveredDevices != null && deviceManager.DiscoveredDevices.Count > 0)
					{
						Logger.Info("Check for pending product installs.");
						var productPackageManager = ProductPackageManager.Instance;
						await productPackageManager.CheckAndUpdatePendigInstalls();

						Logger.Info(string.Format("Initialize devices. Found {0} devices.", deviceManager.DiscoveredDevices.Count));
						await AddDevicePages(productPackageManager, deviceManager.DiscoveredDevices);
						ShowWindow();
					}
				}
				catch (WebException ex)
				{
					await HandleWebError(ex);
				}

				// Allow for going offline even when there are more than one device
				if (ShouldShowOffline())
				{
					// Reached when nothing was discovered or no view model loaded, including after
					// a handled web error.
					Logger.Info("No device found, switching to offline mode");
					await SwitchToOffline();
					ShowWindow();
				}
			}
			catch (WebException ex)
			{
				await HandleWebError(ex);
			}

			IsInitializing = false;
			// Device events are subscribed only after startup loading ends, so hot-plug events
			// raised before this point are not handled here.
			deviceManager.DeviceEventHandler += OnDeviceEvent;
			this.ShowProductModuleUpdateMessage(needUpdate, needRestart);
		}

		/// <summary>
		/// Returns true unless the process was started with /background. In that case it also shows
		/// the main window if it is hidden or collapsed; in a background launch it leaves the
		/// window alone.
		/// </summary>
		private bool ShowWindow()
		{
			// Cases with command-line argument other than "/background" must show windows, including, 
			// "silent" launch for fresh install and "/update" launch for in-app update
			if (Environment.GetCommandLineArgs().Length == 0
					|| !Environment.GetCommandLineArgs().Contains("/background"))
			{
				if ((Application.Current.MainWindow.Visibility == Visibility.Hidden)
					|| (Application.Current.MainWindow.Visibility == Visibility.Collapsed))
				{
					Application.Current.MainWindow.Show();
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Called when initializing devices and when device is plugged in
		/// </summary>
		private async Task AddDevicePages(IProductPackageManager productViewModelLibraryService, List<Device> devices)
		{
			try
			{
				// Devices load one at a time, and a null view model is skipped. The first
				// exception ends the loop for the remaining devices.
				foreach (var device in devices)
				{
					ProductViewModel productViewModel;

					productViewModel = await productViewModelLibraryService.LoadProductViewModel(device);

					if (productViewModel != null)
					{
						Logger.Info("View model loaded successfully. Show product page.");
						DeviceViewModels.Add(productViewModel);
						// This compares references with devices[0]. AddDevice passes a one-item
						// list, so every device added that way becomes the selection.
						if (device == devices[0])
						{
							SelectedProductViewModel = productViewModel;
						}
						// If the offline device is still listed, the following will remove the dummy one.
						if (DeviceViewModels.Count == 2 && DeviceViewModels[0].DeviceName == OfflineDeviceName)
						{
							// A count of exactly two matches the offline placeholder followed by
							// the first real page.
							DeviceViewModels.RemoveAt(0);
						}
						IsOfflineMode = false;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format("Product view model not loaded. Error: {0}", ex));
				// The |= keeps a flag set once any device load has hit that exception, directly or
				// as the inner exception; nothing in this class resets either flag.
				needUpdate |= ex is VersionMismatchException || ex.InnerException is VersionMismatchException;
				needRestart |= ex is UpdateExistingLibraryFailedException || ex.InnerException is UpdateExistingLibraryFailedException;

				// The exception itself or its inner exception can be passed on; because of the
				// DownloadFailed latch, only the first call acts.
				if (ex is WebException)
				{
					await HandleWebError(ex as WebException);
				}
				if (ex.InnerException is WebException)
				{
					await HandleWebError(ex.InnerException as WebException);
				}
			}
		}

		private async Task HandleWebError(WebException e)
		{
			// Later errors return here until RetryDeviceInit or SwitchToOffline clears the latch.
			if (DownloadFailed)
			{
				return;
			}
			DownloadFailed = true;
			var isSpecificError = false;
			// going offline so that a device in factory mode can recover by uploading a good firmware,
			// which would require the speaker to connect to the net first, rather than just show retry UI
			if (ShouldShowOffline())
			{
				Logger.Info("Web Error, switching to offline mode first, then try to handle");
				await SwitchToOffline();
				ShowWindow();
			}

			// An HTTP response marks the error as specific and selects resNetworkError, and only a
			// 407 status also sets ProxyIssue. Without a response, the network check and then the
			// internet check choose NoNetwork or NoInternet, and the message is resInternetError.
			NetworkIssue = NetworkIssueType.UnknowError;

			if (e.Response != null && e.Response is HttpWebResponse)
			{
				var response = e.Response as HttpWebResponse;
				Logger.Debug("Web Error " + (int)response.StatusCode + ": " + response.StatusDescription);
				if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
				{
					NetworkIssue = NetworkIssueType.ProxyIssue;
					isSpecificError = true;
				}
				isSpecificError = true;
			}
			else if (!NetworkConnectionService.Instance.IsNetworkAvailable())
			{
				NetworkIssue = NetworkIssueType.NoNetwork;
			}
			else if (!NetworkConnectionService.Instance.IsInternetAvailable())
			{
				NetworkIssue = NetworkIssueType.NoInternet;
			}

			NetworkErrorMsg = Utility.GetLocalizedValue<string>(isSpecificError ? "resNetworkError" : "resInternetError");
			RaisePropertyChanged(() => NetworkErrorMsg);

			// In this method, a specific error with a known issue can only be the proxy case, so
			// that is when the dialog opens.
			if ((NetworkIssue != NetworkIssueType.UnknowError) && isSpecificError)
			{
				ShowNetworkResolveDialog(NetworkIssue);
			}

			// watchInternetConn stops the handler being added again while the internet stays down;
			// OnNetworkChanged resets it.
			if (!watchInternetConn && !NetworkConnectionService.Instance.IsInternetAvailable())
			{
				Logger.Info("Internet connection down, register network callback");
				watchInternetConn = true;
				NetworkConnectionService.Instance.NetworkAvailabilityChanged += OnNetworkChanged;
			}
		}

		private void ShowNetworkResolveDialog(NetworkIssueType issue)
		{
			// The main window owns the dialog only when ShowWindow made it visible; in a
			// background launch the dialog has no owner. OK runs ResolveInitIssue for the same
			// issue.
			var dialog = new ResolveNetworkIssueDialog();
			if (ShowWindow())
			{
				dialog.Owner = Application.Current.MainWindow;
			}
			var result = dialog.ShowDialogWith(issue);
			if (result == MessageBoxResult.OK)
			{
				ResolveInitIssue(issue);
			}
		}

		private async Task SwitchToOffline()
		{
			// If loading returns null, nothing changes, and any exception is only logged.
			try {
				Logger.Info("Swithcing to offline mode:");
				var offlineDevice = DeviceManager.Instance.DemoDevice;
				// The renamed demo device is what AddDevicePages recognizes as the placeholder.
				offlineDevice.DeviceName = OfflineDeviceName;
				var productPackageManager = ProductPackageManager.Instance;
				
				var offlineProductViewModel = await productPackageManager.LoadProductViewModel(offlineDevice);
				
				if (offlineProductViewModel != null)
				{
					IsOfflineMode = true;
					DeviceViewModels.Add(offlineProductViewModel);
					SelectedProductViewModel = offlineProductViewModel;
					// i is fixed at the count minus one, which is the number of entries before the
					// new one, and each of those is taken from the front and cleaned up. Example:
					// three entries after adding give i = 2, so two removals leave only the
					// offline page.
					for (int i = DeviceViewModels.Count - 1, j = 0; j < i; j++)
					{
						Logger.Info("Remove device:" + DeviceViewModels[0].ProductName);
						var item = DeviceViewModels[0];
						DeviceViewModels.RemoveAt(0);
						item.Cleanup();
						item = null;
					}
					// Consider the offline device "initialized"
					if (IsOfflineMode)
					{
						IsInitializing = false;
						DownloadFailed = false;
					}
				}
			}
			catch (Exception e){
				Logger.Error("Error switching to offline device", e);
			}
		}

		private void ResolveInitIssue(NetworkIssueType issue)
		{
			// For firewall issues it requests authorization for the executing assembly and opens
			// the firewall console if that still fails. Proxy, NoInternet and NoNetwork open the
			// matching settings page, using settings URIs on Windows 10 and control panel applets
			// otherwise. UnknowError does nothing.
			if (issue == NetworkIssueType.FirewallIssue)
			{
				var firewallHelper = FirewallHelper.Instance;
				string filePath = Assembly.GetExecutingAssembly().Location;
				string programName = "Sound Blaster Connect";
				firewallHelper.GrantAuthorization(filePath, programName);
				if (!firewallHelper.HasAuthorization(filePath))
				{
					SystemUtils.ProcessStart("wf.msc");
				}
			}
			else if (issue == NetworkIssueType.ProxyIssue)
			{
				if (SystemUtils.IsWindows10())
				{
					SystemUtils.ProcessStart("ms-settings:network-proxy");
				}
				else
				{
					SystemUtils.ProcessStart("inetcpl.cpl");
				}
			}
			else if (issue == NetworkIssueType.NoInternet)
			{
				if (SystemUtils.IsWindows10())
				{
					SystemUtils.ProcessStart("ms-settings:network-status");
				}
				else
				{
					SystemUtils.ProcessStart("control /name Microsoft.NetworkAndSharingCenter");
				}
			}
			else if (issue == NetworkIssueType.NoNetwork)
			{
				if (SystemUtils.IsWindows10())
				{
					SystemUtils.ProcessStart("ms-settings:network-status");
				}
				else
				{
					SystemUtils.ProcessStart("ncpa.cpl");
				}
			}
		}

		private async void RetryDeviceInit(object parameters)
		{
			// Nothing happens while the internet is unreachable; otherwise it clears the latch so
			// a new web error can be handled.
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
				// The query is deferred and runs as foreach enumerates it, so each device is
				// checked with DeviceMatch against the collection as AddDevice grows it.
				var discoveredDevices = from d in deviceManager.DiscoveredDevices
										where !DeviceViewModels.Any(
											vm =>
												{
													return vm.DeviceMatch(d);
												})
										select d;
				foreach (var device in discoveredDevices)
				{
					await AddDevice(device);
				}
			}
		}

		/// <summary>
		/// The handler runs on the captured dispatcher at DataBind priority. ShouldShowOffline is
		/// checked first, so with no discovered devices or no view models, any event type switches
		/// to offline and resets the profile manager and preset pools.
		/// </summary>
		private async void OnDeviceEvent(DeviceEvent deviceEvent)
		{
			Logger.Info(string.Format("Device event occurred {0}", deviceEvent.EventType.ToString()));

			// Send back to the main thread to manipulate the ViewModels
			await mainThreadDispatcher.InvokeAsync(new Action(async () =>
            {
				// The Action wraps an async lambda, so InvokeAsync completes at the lambda's first
				// await, not when the load finishes.
				if (ShouldShowOffline())
				{
					await SwitchToOffline();
                    // Clear ProfileManager's ProfileMapper when there is no device
                    ProfileManagerPool.Instance.ResetAll();
                    PresetServicePool.Instance.ResetPresetService(deviceEvent.Device);
				}
				else if (DeviceEventType.DeviceAdded.Equals(deviceEvent.EventType))
				{
					await AddDevice(deviceEvent.Device);
				}
				else if (DeviceEventType.DeviceRemoved.Equals(deviceEvent.EventType))
				{
					RemoveDevice(deviceEvent.Device);
				}
			}), DispatcherPriority.DataBind);
		}

		private bool ShouldShowOffline()
		{
			// Once the offline page is in DeviceViewModels, the last condition is false, so only
			// the first two decide.
			return (deviceManager.DiscoveredDevices == null ||
					deviceManager.DiscoveredDevices.Count == 0 ||
					DeviceViewModels.Count == 0);
		}

		private async Task AddDevice(Device device)
		{
			// Wraps AddDevicePages for one device and sets IsInitializing around it;
			// RetryDeviceInit and device-added events use it.
			IsInitializing = true;
			Logger.Info(string.Format("Adding device {0}", device?.DeviceName));
			await AddDevicePages(ProductPackageManager.Instance, new List<Device> { device });
			IsInitializing = false;
		}

		private void OnNetworkChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
		{
			// Transitions to unavailable are ignored. When the network returns, it loops until the
			// internet check passes, clears watchInternetConn so HandleWebError can register
			// again, and retries initialization.
			if (!e.IsAvailable)
			{
				return;
			}
			System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
			while (!NetworkConnectionService.Instance.IsInternetAvailable()) { continue; }
			watchInternetConn = false;
			RetryDeviceInit(null);
		}

		private void RemoveDevice(Device device)
		{
			// The profile manager and preset pools are reset for the device even when no view
			// model matches it.
			Logger.Info(string.Format("Removing device {0}", device?.DeviceName));
            // Clear the pool once the device was disconnected
            ProfileManagerPool.Instance.ResetProfileManager(device);
            PresetServicePool.Instance.ResetPresetService(device);
            var deviceViewModel = DeviceViewModels.FirstOrDefault(c => c.DeviceMatch(device));
			if (deviceViewModel != null)
			{
				if (DeviceViewModels.Count == 1)
				{
					// SwitchToOffline's removal loop cleans up the departing view model once the
					// offline page loads.
					SwitchToOffline();
				}
				else
				{
					int index = DeviceViewModels.IndexOf(deviceViewModel);
					// Selection moves to a neighbour before removal: index 0 gives way to index 1,
					// and any other index gives way to index 0.
					if (SelectedProductViewModel == deviceViewModel)
					{
						if (index == 0)
							SelectedProductViewModel = DeviceViewModels[1];
						else
							SelectedProductViewModel = DeviceViewModels[0];
					}
					try
					{
						DeviceViewModels.Remove(deviceViewModel);
						deviceViewModel.Cleanup();
						deviceViewModel.OnDestroy();
						deviceViewModel = null;
					}
					catch (Exception e)
					{
						Logger.Error(string.Format("DeviceViewModels.Remove throws {0}", e));
					}
				}
			}
		}

		private bool IsWinRTSpeechRecognizeSupported(string language)
		{
			try
			{
				// Creating a recognizer and starting dictation for the language tests support; any
				// exception means unsupported.
				var recognizer = new Platform.Input.SpeechRecognition.WinRTSpeechRecognizer();
				recognizer.InitializeDictationRecognizer(language);
				recognizer.Dispose();
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void InitializeVoiceControl()
		{
			// The saved voice access state enables the service, the current UI culture is used
			// when no language is saved, and a failed probe forces it off. The background
			// recognizer starts only if still enabled, and start errors are ignored.
			var srService = SpeechRecognitionService.Instance;
			var savedUserLanguage = UserManager.Instance.UserSettingsIO.GetSelectedLanguage();
			srService.IsEnabled = UserManager.Instance.UserSettingsIO.GetVoiceAccessState();
			if (string.IsNullOrEmpty(savedUserLanguage))
			{
				savedUserLanguage = Thread.CurrentThread.CurrentUICulture.Name;
			}
			if (!IsWinRTSpeechRecognizeSupported(savedUserLanguage))
			{
				srService.IsEnabled = false;
			}

			srService.Language = savedUserLanguage;
			if (srService.IsEnabled)
			{
				try
				{
					srService.StartBackgroundRecognizer();
				}
				catch (Exception)
				{
				}
			}
		}

		private void InitializeHotKey()
		{
		}

		private void OnAppExit(object parameters)
		{
			Window mainWindow = Application.Current.MainWindow;
			if (mainWindow != null)
			{
                // A Tag of true marks this as a real exit, so OnAppClose lets the close go ahead
                // instead of cancelling it.
                mainWindow.Tag = true;
                mainWindow.Close();
			}
		}

		private void OnAppOpen(object parameters)
		{
			if (Application.Current.MainWindow != null)
			{
				Window mainWindow = Application.Current.MainWindow;
				// A minimized window is restored to Normal first, because Show alone would leave
				// it minimized.
				if (mainWindow.WindowState == WindowState.Minimized)
				{
					mainWindow.WindowState = WindowState.Normal;
				}
				Application.Current.MainWindow.Show();
			}
		}

		private void OnAppMinimize(object parameters)
		{
			Window mainWindow = Application.Current.MainWindow;
			if (mainWindow != null)
			{
				mainWindow.WindowState = WindowState.Minimized;
			}
		}

		private void OnAppClose(CancelEventArgs e)
		{
			// Every close request saves settings and hides the window; unless Tag parses as true,
			// the close is cancelled and the app keeps running hidden.
			UserManager.Instance.UserSettingsIO.Save();
			var mainWindow = Application.Current.MainWindow;
			if (mainWindow != null)
			{
				mainWindow.Hide();
				if (null != e)
				{
					if (!bool.Parse(mainWindow.Tag.ToString()))
					{
						e.Cancel = true;
					}
				}
			}
		}

		private void OnTitleBarMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Only single clicks start a drag, so double clicks do not call DragMove.
			if (e.ClickCount <= 1)
			{
				DragWindow(null, e);
			}
		}

		private void DragWindow(object sender, MouseButtonEventArgs e)
		{
			Application.Current.MainWindow?.DragMove();
		}

		private bool SwitchSizeResourceFile(ResourceDictionary dictionary, string oldFileKeyword, string newFileKeyword)
		{
			// Replaces the first merged dictionary whose source contains oldFileKeyword with one
			// whose path has the keyword swapped, appended last so its keys win; returns false
			// when none matches. Example: Small and Large turn Styles.Small.xaml into
			// Styles.Large.xaml.
			var oldResourceFile = dictionary.MergedDictionaries.FirstOrDefault(c => c.Source.OriginalString.Contains(oldFileKeyword));
			if (oldResourceFile != null)
			{
				var newResourceFile = new Uri(oldResourceFile.Source.OriginalString.Replace(oldFileKeyword, newFileKeyword), UriKind.RelativeOrAbsolute);
				dictionary.MergedDictionaries.Remove(oldResourceFile);
				dictionary.MergedDictionaries.Add(new ResourceDictionary()
				{
					Source = newResourceFile
				});
				return true;
			}
			return false;
		}

		private void OnUILanguageChanged()
		{
			RaisePropertyChanged(() => MaximizeBtnToolTip);
		}

		private Lazy<ObservableCollection<ProductViewModel>> lazyDeviceViewModels = new Lazy<ObservableCollection<ProductViewModel>>();

		private double windowWidth = UserManager.Instance.UserSettingsIO.GetWindowWidth();

		private double windowHeight = UserManager.Instance.UserSettingsIO.GetWindowHeight();

		private ProductViewModel selectedProductViewModel;

		/// <summary>
		/// Captured at construction, so device events are marshalled to the thread that built the
		/// view model.
		/// </summary>
		protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

		/// <summary>
		/// Static, so every instance uses the same lock for collection synchronization.
		/// </summary>
		private static Object lockObj = new object();

		/// <summary>
		/// Set by AddDevicePages and read by ShowProductModuleUpdateMessage.
		/// </summary>
		private bool needUpdate = false;

		private bool needRestart = false;

		private volatile bool watchInternetConn = false;

		private bool isOfflineMode = true;
	}
}
