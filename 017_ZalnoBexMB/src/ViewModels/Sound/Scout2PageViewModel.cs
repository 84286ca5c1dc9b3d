/*
 * Drives one device's combined page, which pairs a radar broadcast feature with a scout mode
 * sub-page and is shown when either of them is available. The constructor builds the mode
 * sub-view-model and subscribes to its page events and to network changes. It also loads the
 * on/off states stored for this device name, which the toggle command uses. Radar readiness is
 * checked in a fixed order: registry install entry, then a wireless DNS address, then firewall
 * authorization. The first failure sets the error type that SolveIssue uses to pick a remedy, and
 * the check reruns afterwards. Endpoint changes and sub-page events are handled on the captured
 * dispatcher, which raises page added or removed events.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Network;
using Talrerio.Platform.Storage;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.ViewModels;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Threading;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class Scout2PageViewModel : ProductPageViewModel
    {
        private ScoutModePageViewModel scoutModeViewModel;

        private ScoutRadarViewModel scoutRadarFeatureViewModel;

        /// <summary>
        /// True only when the device's aggregated endpoints expose the position feature. It is set
        /// in the constructor and on endpoint changes, and its read-only property raises no change
        /// notification.
        /// </summary>
        private bool isScoutRadarAvailable;

        private string scoutRadarErrorMessage;

        /// <summary>
        /// Holds the result of the last availability check. SolveIssue switches on it, so with
        /// NoError a click only reruns the check.
        /// </summary>
        private ScoutRadarErrorType scoutRadarErrorType;

        /// <summary>
        /// This flag and the one below hold which features were on at the last switch-off, stored
        /// per device name. The toggle command restores them on the next switch-on.
        /// </summary>
        private bool lastScoutRadarEnabled;

        private bool lastScoutModeEnabled;

        public ScoutModePageViewModel ScoutModeViewModel
        {
            get { return scoutModeViewModel; }
            set
            {
                scoutModeViewModel = value;
                RaisePropertyChanged(() => ScoutModeViewModel);
            }
        }

        public ScoutRadarViewModel ScoutRadarFeatureViewModel
        {
            get { return scoutRadarFeatureViewModel; }
            set
            {
                scoutRadarFeatureViewModel = value;
                RaisePropertyChanged(() => ScoutRadarFeatureViewModel);
            }
        }


        public GalaSoft.MvvmLight.Command.RelayCommand SolveIssueCommand { get; private set; }

        public string ScoutRadarErrorMessage
        {
            get { return scoutRadarErrorMessage; }
            set
            {
                scoutRadarErrorMessage = value;
                RaisePropertyChanged(() => ScoutRadarErrorMessage);
            }
        }

        public bool IsScoutRadarAvailable
        {
            get { return isScoutRadarAvailable; }
        }

        public RelayCommand Scout2ClickToToggleCommand { get; set; }

        /// <summary>
        /// Captures the dispatcher of the thread that constructs this object, so the Invoke calls
        /// below run on that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;



        public Scout2PageViewModel(Device device)
            : base(device)
        {
            scoutModeViewModel = new ScoutModePageViewModel(device);
            scoutModeViewModel.ProductPageViewModelEventHandler += OnScoutModePageViewModelEventArrived;

            // The radar feature is set up before page availability is computed. The error check
            // runs even when the device has no radar feature, so an error message can be set
            // regardless.
            isScoutRadarAvailable = InitializeScoutRadarFeature();
            IsPageAvailable = isScoutRadarAvailable || scoutModeViewModel.IsPageAvailable;
            CheckScoutRadarAvailability();


            SolveIssueCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SolveIssue);


            NetworkConnectionService.Instance.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;


            lastScoutRadarEnabled = UserManager.Instance.UserSettingsIO.GetLastScoutRadarEnabled(device.DeviceName);
            lastScoutModeEnabled = UserManager.Instance.UserSettingsIO.GetLastScoutModeEnabled(device.DeviceName);

            // If either feature is on, a click turns both off and stores which were on; otherwise
            // it restores the stored states. Example: radar on and mode off, then click turns
            // radar off and stores true and false. The next click sets broadcasting back to true
            // and runs the disable-mode command.
            Scout2ClickToToggleCommand = new RelayCommand((k) =>
            {
                bool status1 = this.ScoutRadarFeatureViewModel != null && this.ScoutRadarFeatureViewModel.IsBroadCasting;
                bool status2 = this.ScoutModeViewModel.ScoutFeatureViewModel.IsEnabled;

                if (status1 || status2)
                {
                    if (status1)
                    {
                        this.ScoutRadarFeatureViewModel.IsBroadCasting = false;
                    }

                    if (status2)
                    {
                        this.ScoutModeViewModel.DisableScoutModeCommand.Execute(null);
                    }

                    // States are written only in this switch-off branch. This way a click while
                    // both are off restores the last active combination rather than recording off
                    // and off.
                    lastScoutRadarEnabled = status1;
                    UserManager.Instance.UserSettingsIO.SetLastScoutRadarEnabled(device.DeviceName, lastScoutRadarEnabled);
                    lastScoutModeEnabled = status2;
                    UserManager.Instance.UserSettingsIO.SetLastScoutModeEnabled(device.DeviceName, lastScoutModeEnabled);
                }
                else
                {
                    // Assigned directly rather than guarded on the value, because the remembered
                    // value may be either true or false.
                    if (this.ScoutRadarFeatureViewModel != null)
                    {
                        this.ScoutRadarFeatureViewModel.IsBroadCasting = lastScoutRadarEnabled;
                    }
                    // Mode is restored through its commands, so the disable command also runs when
                    // the stored state is off.
                    if (lastScoutModeEnabled)
                    {
                        this.ScoutModeViewModel.EnableScoutModeCommand.Execute(null);
                    }
                    else
                    {
                        this.ScoutModeViewModel.DisableScoutModeCommand.Execute(null);
                    }
                }
            });
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs networkAvailabilityEventArgs)
        {
            CheckScoutRadarAvailability();
        }

        /// <summary>
        /// Resets to NoError first so that passing checks clear an earlier error. The checks stop
        /// at the first failure, so only one message appears: with nothing installed and no Wi-Fi,
        /// the result is NotInstalled.
        /// </summary>
        private void CheckScoutRadarAvailability()
        {
            scoutRadarErrorType = ScoutRadarErrorType.NoError;
            ScoutRadarErrorMessage = string.Empty;

            if (!IsScoutRadarInstalled())
            {
                scoutRadarErrorType = ScoutRadarErrorType.NotInstalled;
                ScoutRadarErrorMessage = Utility.GetResourceString("resScoutRadarWindowsNotInstalled", "");
                return;
            }

            if (!IsWifiConnected())
            {
                scoutRadarErrorType = ScoutRadarErrorType.NoNetwork;
                ScoutRadarErrorMessage = Utility.GetResourceString("resScoutRadarConnectionProblem", "");
                return;
            }

            if (!IsAppAuthorized())
            {
                scoutRadarErrorType = ScoutRadarErrorType.FirewallBlocking;
                ScoutRadarErrorMessage = Utility.GetResourceString("resScoutRadarFirewallProblem", "");
                return;
            }
        }


        /// <summary>
        /// An existing radar view-model is kept when the feature is still present, so repeated
        /// endpoint changes do not replace it. A missing feature sets it to null, which the toggle
        /// command checks before use.
        /// </summary>
        private bool InitializeScoutRadarFeature()
        {
            bool result = true;
            var positionFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "AudioPositionFeatureId");
            if (positionFeature != null)
            {
                if (ScoutRadarFeatureViewModel == null)
                {
                    ScoutRadarFeatureViewModel = new ScoutRadarViewModel();
                }
            }
            else
            {
                result = false;
                ScoutRadarFeatureViewModel = null;
            }
            return result;
        }

        /// <summary>
        /// The feature counts as installed whenever the version value can be read from the registry
        /// key; its content is not examined.
        /// </summary>
        private bool IsScoutRadarInstalled()
        {
            ModifyRegistry regKey = new ModifyRegistry();
            regKey.BaseRegistryKey = Constants.ScoutRadarBaseKey;
            regKey.SubKey = Constants.ScoutRadarKeyPath;
            var installedVersion = regKey.Read(Constants.ScoutRadarRegistryVersionName);
            return installedVersion != null;
        }

        private string GetScoutRadarPath()
        {
            ModifyRegistry regKey = new ModifyRegistry();
            regKey.BaseRegistryKey = Constants.ScoutRadarBaseKey;
            regKey.SubKey = Constants.ScoutRadarKeyPath;
            return  regKey.Read(Constants.ScoutRadarRegistryExeFullPathName);
        }

        /// <summary>
        /// Authorization is checked for the executable path stored in the same registry key.
        /// </summary>
        private bool IsAppAuthorized()
        {
            var instance = FirewallHelper.Instance;
            string fullPath = GetScoutRadarPath();
            return instance.HasAuthorization(fullPath);
        }

        /// <summary>
        /// Requires general network availability plus a DNS address on a wireless interface that is
        /// neither null nor IPAddress.None. A connection without such an address is reported as the
        /// NoNetwork error.
        /// </summary>
        private bool IsWifiConnected()
        {
            if (!NetworkConnectionService.Instance.IsNetworkAvailable())
            {
                return false;
            }

            IPAddress ip = NetworkConnectionService.Instance.GetDnsIpAddress(NetworkInterfaceType.Wireless80211);
            if (ip == null || ip.Equals(IPAddress.None))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each error type launches its own remedy. For a firewall block, authorization is first
        /// granted directly, and the firewall settings are opened only if the recheck still fails.
        /// The final availability check refreshes the error type and message.
        /// </summary>
        private void SolveIssue()
        {
            switch (scoutRadarErrorType)
            {
                case ScoutRadarErrorType.NotInstalled:
                    Utility.ProcessStart(Constants.ScoutRadarDownloadLink);
                    break;
                case ScoutRadarErrorType.FirewallBlocking:
                    var instance = FirewallHelper.Instance;
                    string fullPath = GetScoutRadarPath();
                    instance.GrantAuthorization(fullPath, Constants.ScoutRadarAppName);
                    if (!IsAppAuthorized())
                    {
                        Utility.ProcessStart(Constants.FirewallLancher);
                    }
                    break;
                case ScoutRadarErrorType.NoNetwork:
                    Utility.ProcessStart(Constants.NetworkConnectionsLancher);
                    break;
            }
            CheckScoutRadarAvailability();
        }


        /// <summary>
        /// Rerunning the check reloads the error message from resources in the new language.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            CheckScoutRadarAvailability();
        }

        /// <summary>
        /// Runs synchronously on the captured dispatcher at DataBind priority. A page event is
        /// raised only when combined availability flips, using the page's title resource key.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                isScoutRadarAvailable = InitializeScoutRadarFeature();
                bool result = IsScoutRadarAvailable || ScoutModeViewModel.IsPageAvailable;

                if (IsPageAvailable != result)
                {
                    IsPageAvailable = result;
                    var eventType = result ? ProductPageViewModelEventType.PageAdded : ProductPageViewModelEventType.PageRemoved;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resScout2Title"));
                }
            }, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// A sub-page added event shows this page if it is hidden. A sub-page removed event hides
        /// it only when the radar feature is also unavailable, because radar alone keeps the page
        /// shown.
        /// </summary>
        protected void OnScoutModePageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (IsPageAvailable == false && args.EventType == ProductPageViewModelEventType.PageAdded)
                {
                    IsPageAvailable = true;
                    var eventType = ProductPageViewModelEventType.PageAdded;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resScout2Title"));
                }
                else if (isScoutRadarAvailable == false && args.EventType == ProductPageViewModelEventType.PageRemoved)
                {
                    IsPageAvailable = false;
                    var eventType = ProductPageViewModelEventType.PageRemoved;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resScout2Title"));
                }
            }, DispatcherPriority.DataBind);
        }
    }
}
