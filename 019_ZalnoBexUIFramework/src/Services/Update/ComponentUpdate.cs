/*
 * Drives updates of the application, a device's driver and its firmware. It reads the installed
 * and available versions and decides whether a check is due or a compatible update is needed. It
 * can prompt the user with a bound dialog, then download the package behind a progress box. After
 * the download it either launches the package and shuts the app down, or writes firmware bytes
 * straight to the device feature. Check dates and per-version "do not show again" flags are kept
 * in UserManager's settings, while version comparisons go through VersionChecker against app,
 * firmware and driver histories.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDDialogs;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using HIDModules;

namespace ZalnoBex.UI.Framework.Services.Update
{
    /// <summary>
    /// Derives from MvvmLight's ViewModelBase so the update dialog can bind to DialogTitle,
    /// NewVersionInfo, ReleaseNotes, IsInit and IsNotShowDialogAgain; these auto-properties notify
    /// only where OptionalUpdate calls RaisePropertyChanged explicitly.
    /// </summary>
    public class ComponentUpdate : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Member variables

        /// <summary>
        /// Progress window for the current download, created anew by each StartUpdateComponent call
        /// and read by the progress handler, which checks it for null first.
        /// </summary>
        private ProgressMessageBox progressMessageBox;
        /// <summary>
        /// Firmware feature used by the latest UpdateFirmware call, kept in a field so the one-shot
        /// value-changed handler can reach it after the firmware bytes have been sent.
        /// </summary>
        private IAggregatedFeatureAsync firmwareFeature;
        /// <summary>
        /// Keys under which per-product last-check dates are stored for the driver and firmware
        /// components; the application's date is stored through UserSettingsIO instead.
        /// </summary>
        private const string DRIVER = "Driver";
        private const string FIRMWARE = "Firmware";

        #endregion

        #region Properties

        /// <summary>
        /// Source of downloads and of the DownloadProgressChanged event; the constructor sets the
        /// package manager singleton, but the setter allows another implementation.
        /// </summary>
        public IUpdater Updater { get; set; }

        public string NewVersionInfo { get; set; }

        /// <summary>
        /// Written to settings by UpdateIsNotShowDialog after the dialog closes; the dialog reaches
        /// it through its data context, which is this object.
        /// </summary>
        public bool IsNotShowDialogAgain { get; set; }

        public string DialogTitle { get; set; }

        /// <summary>
        /// Copied from OptionalUpdate's isInit argument just before the dialog opens.
        /// </summary>
        public bool IsInit { get; set; }

        public string ReleaseNotes { get; set; }

        public VersionChecker VersionChecker { get; set; }

        public IAppVersionHistoryService AppVersionHistoryService { get; set; }

        /// <summary>
        /// This and DrvVersionHistoryService are assigned by GetFirmwareWhatsNew and
        /// GetDriverWhatsNew for the device they are given, so each holds the service of the device
        /// queried last.
        /// </summary>
        public FirmwareVersionHistoryService FMWVersionHistoryService { get; set; }

        public DriverVersionHistoryService DrvVersionHistoryService { get; set; }

        #endregion

        /// <summary>
        /// Firmware and driver history services are not set here; the what's-new methods fetch them
        /// per device on every call.
        /// </summary>
        public ComponentUpdate()
        {
            this.Updater = ProductPackageManager.Instance;
            this.VersionChecker = new VersionChecker();
            this.AppVersionHistoryService = Products.AppVersionHistoryService.Instance;
        }

        #region Public Method


        /// <summary>
        /// Downloads the package for a component while showing a progress box, then hands the file
        /// on: firmware goes to UpdateFirmware with the device, anything else to UpdateComponent,
        /// which launches it and exits. device is only used for firmware, and newVersion only for
        /// analytics labels.
        /// </summary>
        public async Task StartUpdateComponent(string softwareId, EComponent eComponent, string newVersion, Device device = null)
        {
            progressMessageBox = new ProgressMessageBox();
            // The box is owned by the main window only when that window exists and is visible;
            // otherwise it centres on screen with no owner.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                    progressMessageBox.Owner = Application.Current.MainWindow;
            }
            else
            {
                progressMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            //subscribe update event
            this.Updater.DownloadProgressChanged += Updater_DownloadProgressChanged;

            // Picks the localized title key for the progress box; an unrecognised component leaves
            // the key empty.
            string titleMessage = string.Empty;
            switch (eComponent)
            {
                case EComponent.Application:
                    titleMessage = "resStrDownloadingApplication";
                    break;
                case EComponent.Driver:
                    titleMessage = "resStrDownloadingDriver";
                    break;
                case EComponent.Firmware:
                    titleMessage = "resStrDownloadingFirmware";
                    break;
                default:
                    break;
            }

            // The dialog task is started but not awaited here, so the download runs while the box
            // is open; its text starts at 0 percent and the progress handler rewrites it.
            var dialogTask = progressMessageBox
                .ShowDialogAsync(
                string.Format(Utility.GetLocalizedValue<String>("resDownloadStatus"), 0),
                Utility.GetLocalizedValue<String>(titleMessage));

            // Stays null when the download throws, which leads to the failure message below
            // instead of letting the exception escape.
            FileInfo updateFile = null;
            try
            {
                // The application uses UpdateApplicationAsync; driver and firmware both use
                // UpdateComponentAsync with the component passed along.
                switch (eComponent)
                {
                    case EComponent.Application:
                        updateFile = await Updater.UpdateApplicationAsync(softwareId);
                        break;

                    default:
                        updateFile = await Updater.UpdateComponentAsync(softwareId, eComponent);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error during {0} update", eComponent), ex);
            }
            // Closing the box lets dialogTask complete before it is awaited; the progress handler
            // is detached afterwards so later downloads cannot write into this box.
            progressMessageBox.Close();

            //unsubscribe update event
            this.Updater.DownloadProgressChanged -= Updater_DownloadProgressChanged;

            await dialogTask;

            // Success needs both a returned file and that file existing on disk; the user must
            // confirm the completion message before installation starts.
            if (updateFile != null && updateFile.Exists)
            {
                Logger.Info(string.Format("Download of {0} successful, run installer", eComponent));

                Utility.ShowMessageBoxWithSpecificBtn(
                         Utility.GetLocalizedValue<String>("resUpdateSuccessfulContinue"),
                         Utility.GetLocalizedValue<String>("resContinue"),
                         Utility.GetLocalizedValue<String>("resStrDownloadCompleted"),
                         MessageBoxButton.OK);

                // Firmware goes to UpdateFirmware, which needs the device; every other component
                // is treated as an installer.
                if (eComponent == EComponent.Firmware)
                {
                    await UpdateFirmware(device, updateFile.FullName, newVersion);
                }
                else
                {
                    await UpdateComponent(updateFile.FullName, eComponent, newVersion);
                }
                
                
            }
            else if (updateFile == null || !updateFile.Exists)
            {
                // Any missing file, whether from an exception or from a download that returned
                // nothing, is reported with the disconnected-network message and the software id
                // as caption.
                Logger.Info(string.Format("Firware file not exist."));
                Utility.ShowMessageBox(Utility.GetLocalizedValue<String>("resInternetDisconnected"), softwareId, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Sends a usage event labelled with the version for driver and firmware, none for the
        /// application, then runs the downloaded file through Utility.ProcessStart and asks WPF to
        /// shut the application down. It is protected virtual so a subclass can change how a
        /// package is installed, and it returns an already completed task because all of its work
        /// is synchronous.
        /// </summary>
        protected virtual Task UpdateComponent(String downloadedFile, EComponent component, string newVersion)
        {
            // A null version becomes empty so the analytics label passed to SendEvent is never
            // null.
            if (newVersion == null)
                newVersion = string.Empty;

            if (component == EComponent.Driver)
                GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Driver Update", newVersion, 1);
            else if (component == EComponent.Firmware)
                GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Firmware Update", newVersion, 1);

            // Runs the downloaded package first; the shutdown request follows it.
            Utility.ProcessStart(downloadedFile);

            // Exit Application
            Application.Current.Shutdown();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs for each progress event Updater raises while StartUpdateComponent has it attached;
        /// ProgressPercentage, from 0 to 100, fills the same resDownloadStatus format used for the
        /// initial 0.
        /// </summary>
        private void Updater_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (progressMessageBox != null)
                this.progressMessageBox.SetMessage(string.Format(Utility.GetLocalizedValue<String>("resDownloadStatus"), e.ProgressPercentage));
        }

        /// <summary>
        /// Reads the device's firmware version by one of two routes and returns an empty string
        /// when the device has no endpoints or neither route yields a value.
        /// </summary>
        public string GetFirmwareInfo(Device device)
        {
            var firmwareVersion = string.Empty;
           
            // First route: the aggregated firmware feature on the render endpoint; the second
            // route below is taken only when this feature is missing.
            var feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "FirmwareFeatureId", EDataFlow.eRender);
            if (feature != null && device.DeviceEndpoints.Any())
            {
                try
                {
                    // Blocks the calling thread until the async read completes; the raw text is
                    // normalised through VersionChecker.ParseVersionString, and any failure is
                    // logged and leaves the empty result.
                    var fwVer = Task.Run(() => feature?.GetValue<string>("FirmwareVersionParameterId")).GetAwaiter().GetResult();
                    firmwareVersion = VersionChecker.ParseVersionString(fwVer).ToString();
                }
                 catch (EffectParameterNotSupportedException ex)
                {
                    // A device that does not support the parameter is logged only at debug level,
                    // unlike other failures.
                    Logger.Debug("Unable to get firmware version", ex);
                }
                catch (Exception ex)
                {
                    Logger.Info("Failed retrieve firmware version from feature", ex);
                }
            }
            else if (device.DeviceEndpoints.Any())
            {
                string major = "";
                string minor = "";
                // Fallback route through the HID module: only the low 16 bits of the first
                // endpoint's subsystem id are passed, for example 0x12345678 becomes 0x5678.
                uint subSystemId = (uint)device.DeviceEndpoints[0].HardwareInfo.SubsystemId & 0xFFFF;
                var  fwVersion = new HIDMonitorControl(false, false);
                if (fwVersion != null)
                {
                    // Fills firmwareVersion, major and minor by reference; the monitor is
                    // uninitialised straight after this single query.
                    fwVersion.GetFirmwareVersionStringEx(1054u, subSystemId, ref firmwareVersion, ref major, ref minor);
                    fwVersion.Uninitialize();
                    fwVersion = null;
                    // Keeps the text before the first space, for example "1.0.5 200" gives
                    // "1.0.5"; with no space, or a space in front, the whole string is kept.
                    int n = firmwareVersion.IndexOf(" "); //return hex first and version with space key then the build number, so we need to get the version only.
                    if (n > 0)
                    {
                        firmwareVersion = firmwareVersion.Substring(0, n);
                    }
                }
            }
            return firmwareVersion;
        }

        /// <summary>
        /// Installs a downloaded firmware file on the device. A file ending in exe is handed to
        /// UpdateComponent as an installer; any other file is validated by the device's firmware
        /// update service, read into memory and written to the firmware feature. The start command
        /// is then sent by the value-changed handler.
        /// </summary>
        private async Task UpdateFirmware(Device device, string downloadedFile, string newVersion)
        {
            // Without a device nothing happens, so StartUpdateComponent must be given one for
            // firmware.
            if (device == null)
            {
                return;
            }

            if (newVersion == null)
                newVersion = string.Empty;

            // Checked on the path's ending only and case-sensitively, so for example "fw.EXE" goes
            // down the feature route.
            if (downloadedFile.EndsWith("exe"))
            {
                await UpdateComponent(downloadedFile, EComponent.Firmware, newVersion);
                return;
            }

            firmwareFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "FirmwareFeatureId", EDataFlow.eRender);

            if (firmwareFeature == null)
            {
                return;
            }

            // Validation uses the update service registered for the device name, and a file it
            // rejects is never read or sent.
            bool result = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(device.DeviceName).ValidateUpdateFile(downloadedFile);
            if (!result)
            {
                return;
            }
            // The whole file is read into memory and sent as one byte array.
            var file = File.ReadAllBytes(downloadedFile);
            // Fires the wait event with the installing resource key before the transfer; the
            // failure path fires it again with an empty string.
            SimpleEventDispatcher.Fire(SimpleEventType.WaitForDeviceEvent, "resInstallingFirmware");

            // Attached before SetValue_FCFE so the first value change the feature reports after
            // the transfer triggers the start command.
            firmwareFeature.EffectParameterValueChangedHanlder += FirmwareFeature_EffectParameterValueChangedHanlder;
            try
            {

                // On success the handler stays attached until that change arrives; analytics
                // records value 1 here and value 0 in the failure path.
                await firmwareFeature.SetValue_FCFE(file, "FirmwareUpdateParameterId");

                GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Firmware Update", newVersion, 1);
            }
            catch (FeatureCallFailedException ex)
            {
                //The G3 updater executable that we send out is .exe file, it will not send out IFirmwareUpdate.UpdateFirmware, otherwise it will be call failed;
                Logger.Info(string.Format("Sending firmware returns {0}", ex));
                // On a failed call the handler is detached so no start command can follow, and the
                // wait event is fired with an empty string.
                firmwareFeature.EffectParameterValueChangedHanlder -= FirmwareFeature_EffectParameterValueChangedHanlder;
                SimpleEventDispatcher.Fire(SimpleEventType.WaitForDeviceEvent, string.Empty);
                GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Firmware Update", newVersion, 0);
            }
        }

        /// <summary>
        /// One-shot: detaches itself before writing byte 1 to the start parameter, so a second
        /// value change cannot send the start command again.
        /// </summary>
        private void FirmwareFeature_EffectParameterValueChangedHanlder(object parameters)
        {
            this.firmwareFeature.EffectParameterValueChangedHanlder -= FirmwareFeature_EffectParameterValueChangedHanlder;
            this.firmwareFeature.SetValue(Convert.ToByte(1), "FirmwareUpdateStartParameterId");
        }

        /// <summary>
        /// Returns the text after the last underscore of the first endpoint's driver version, for
        /// example "abc_1.2.3" gives "1.2.3"; a string without underscores is returned whole, and a
        /// null device or one without endpoints gives an empty string.
        /// </summary>
        public string GetDriverInfo(Device device)
        {
            string driverVersion = string.Empty;
            if (device?.DeviceEndpoints.Any() == true)
            {
                driverVersion = device.DeviceEndpoints[0].DriverVersion.Split('_').Last();
            }

            return driverVersion;
        }

        /// <summary>
        /// Decides whether a component's periodic check is due and, when it is, stamps the check
        /// date as now, so a second call within the period returns false. An unrecognised component
        /// keeps DateTime.MinValue, which always counts as expired, and nothing is stored for it.
        /// </summary>
        public bool ShouldCheckNow(string softwareId, EComponent component, int days = 7)
        {
            DateTime lastChecked = DateTime.MinValue;
            switch (component)
            {
                case EComponent.Application:
                    lastChecked = UserManager.Instance.UserSettingsIO.GetAppLastCheckDate();
                    break;

                case EComponent.Driver:
                    lastChecked = UserManager.Instance.GetProductSettings(softwareId)
                        .GetComponentLastCheckDate(DRIVER);
                    break;

                case EComponent.Firmware:
                    lastChecked = UserManager.Instance.GetProductSettings(softwareId)
                        .GetComponentLastCheckDate(FIRMWARE);
                    break;
                default:
                    break;
            }

            var shouldCheck = IsExpired(lastChecked, days);
            if (shouldCheck)
            {
                // Set Last Check to now
                switch (component)
                {
                    case EComponent.Application:
                        UserManager.Instance.UserSettingsIO.SetAppLastCheckDate(DateTime.Now);
                        break;

                    case EComponent.Driver:
                        UserManager.Instance.GetProductSettings(softwareId)
                            .SetComponentLastCheckDate(DRIVER, DateTime.Now);
                        break;

                    case EComponent.Firmware:
                        UserManager.Instance.GetProductSettings(softwareId)
                            .SetComponentLastCheckDate(FIRMWARE, DateTime.Now);
                        break;
                    default:
                        break;
                }
            }

            return shouldCheck;
        }


        /// <summary>
        /// True when more than days have passed or the date lies in the future. With days 7, a
        /// check 7.5 days ago gives 7.5 &gt; 7, so true; exactly 7 days gives false;
        /// DateTime.MinValue gives a span far beyond any days value.
        /// </summary>
        private bool IsExpired(DateTime lastDateTime, int days)
        {
            return ((DateTime.Now - lastDateTime).TotalDays > days || lastDateTime > DateTime.Now);
        }

        /// <summary>
        /// Shows the new-version dialog for an optional update and returns true only when the user
        /// accepts it. It returns false without a dialog when the main window is not both
        /// shown-activated and visible, or when the prompt is suppressed. On an init call it stores
        /// IsNotShowDialogAgain for this version whichever button closes the dialog.
        /// </summary>
        public bool OptionalUpdate(Device device, string softwareId, EComponent component, string version, long fileSize, bool isInit, string releaseNotes = "")
        {
            if (!(Application.Current.MainWindow.ShowActivated && Application.Current.MainWindow.IsVisible))
                return false;

            // The suppression flag is read per version string, so a different version is looked up
            // separately.
            var isNotShowDialogAgain = false;
            switch (component)
            {
                case EComponent.Application:
                    isNotShowDialogAgain = UserManager.Instance.UserSettingsIO.GetIsNotShowNewAppDialog(version);
                    break;

                case EComponent.Firmware:
                    isNotShowDialogAgain = UserManager.Instance.GetProductSettings(softwareId)
                        .GetIsNotShowNewFirmwareDialog(version);
                    break;

                case EComponent.Driver:
                    isNotShowDialogAgain = UserManager.Instance.GetProductSettings(softwareId)
                        .GetIsNotShowNewDriverDialog(version);
                    break;
            }

            var dialogTitle = GetDialogInfo(component, version, softwareId, fileSize, true);
            this.DialogTitle = dialogTitle.Item1;
            this.NewVersionInfo = dialogTitle.Item2;
            this.ReleaseNotes = releaseNotes;

            // ShouldCheckNow also stamps the check date when it returns true, so calling it here
            // starts a new period even if the user then skips.
            var shouldShowMessageBox = this.ShouldCheckNow(softwareId, component);
            // Only an init call with the flag set and no check due skips the dialog: isInit true,
            // flag true and not due give false || false || false; a call with isInit false always
            // shows it.
            shouldShowMessageBox = !isNotShowDialogAgain || shouldShowMessageBox || !isInit;

            if (shouldShowMessageBox)
            {
                //this window will pop up until the app window is activated.
                Utility.CloseUpgradeFirmwareDialog();

                // The new dialog is bound to this object, kept off the taskbar and owned by the
                // main window, after any upgrade dialog already open has been closed.
                FindNewFirmwareDialog dialogView = new FindNewFirmwareDialog();
                dialogView.DataContext = this;
                dialogView.InitializeComponent();
                dialogView.ShowInTaskbar = false;

                dialogView.Owner = Application.Current.MainWindow;

                if (isInit)
                {
                    // Inside this branch shouldShowMessageBox is always true, so the flag is reset
                    // to false before the dialog opens.
                    this.IsNotShowDialogAgain = !shouldShowMessageBox;
                    this.RaisePropertyChanged(() => IsNotShowDialogAgain);
                }
                this.RaisePropertyChanged(() => NewVersionInfo);
                this.RaisePropertyChanged(() => DialogTitle);
                this.RaisePropertyChanged(() => ReleaseNotes);
                this.IsInit = isInit;
                this.RaisePropertyChanged(() => IsInit);

                // ShowDialog gives null or false for anything other than an accepted result, and
                // both are treated as Cancel or Skip.
                var dlgResult = dialogView.ShowDialog();
                if (dlgResult.HasValue && dlgResult.Value)
                {
                    if (isInit)
                    {
                        UpdateIsNotShowDialog(softwareId, component, version);
                    }

                    return true; //OK or Update
                }
                else
                {
                    if (isInit)
                    {
                        UpdateIsNotShowDialog(softwareId, component, version);
                    }

                    return false; //Cancel or Skip
                }
            }

            return false;
        }

        /// <summary>
        /// Writes IsNotShowDialogAgain to the same per-version setting OptionalUpdate reads for
        /// this component; other components are ignored.
        /// </summary>
        private void UpdateIsNotShowDialog(string softwareId, EComponent component, string version)
        {
            switch (component)
            {
                case EComponent.Application:
                    UserManager.Instance.UserSettingsIO.SetIsNotShowNewAppDialog(version, this.IsNotShowDialogAgain);
                    break;

                case EComponent.Firmware:
                    UserManager.Instance.GetProductSettings(softwareId).SetIsNotShowNewFirmwareDialog(version, this.IsNotShowDialogAgain);
                    break;

                case EComponent.Driver:
                    UserManager.Instance.GetProductSettings(softwareId).SetIsNotShowNewDriverDialog(version, this.IsNotShowDialogAgain);
                    break;
            }
        }

        /// <summary>
        /// Returns the dialog title as Item1 and the info text as Item2. isOptional chooses between
        /// update-available and update-required resource keys; the info is formatted with software
        /// id, version and a readable size from FileSizeUtility.SizeSuffix, and deviceName feeds
        /// only the required application message. An unrecognised component gives two empty
        /// strings.
        /// </summary>
        public Tuple<string, string> GetDialogInfo(EComponent component, string version, string softwareId, long filesize, bool isOptional, string deviceName = "")
        {
            var dialogTitle = string.Empty;
            var newVersionInfo = string.Empty;

            if (isOptional)
            {
                switch (component)
                {
                    case EComponent.Application:
                        newVersionInfo = string.Format(Utility.GetLocalizedValue<String>("resAppUpdateInfo"), softwareId, version, FileSizeUtility.SizeSuffix(filesize));
                        dialogTitle = Utility.GetLocalizedValue<String>("resStrSoftwareUpdateHeader");
                        break;

                    case EComponent.Firmware:
                        newVersionInfo = string.Format(Utility.GetLocalizedValue<String>("resFirmwareUpdateInfo"), softwareId, version, FileSizeUtility.SizeSuffix(filesize));
                        dialogTitle = Utility.GetLocalizedValue<String>("resStrFirmwareUpdate");
                        break;

                    case EComponent.Driver:
                        newVersionInfo = string.Format(Utility.GetLocalizedValue<String>("resDriverUpdateInfo"), softwareId, version, FileSizeUtility.SizeSuffix(filesize));
                        dialogTitle = Utility.GetLocalizedValue<String>("resStrDriverUpdate");
                        break;

                    default:
                        break;
                }
            }
            else
            {
                switch (component)
                {
                    case EComponent.Application:
                        newVersionInfo = string.Format(
                            Utility.GetLocalizedValue<string>("resForceAppUpdateInfo"), softwareId, version, 
                                   FileSizeUtility.SizeSuffix(filesize), deviceName);
                        dialogTitle = Utility.GetLocalizedValue<String>("resAppUpdateRequired");
                        break;

                    case EComponent.Firmware:
                        newVersionInfo = string.Format(Utility.GetLocalizedValue<String>("resFirmwareUpdateRequiredInfo"), softwareId, version, FileSizeUtility.SizeSuffix(filesize));
                        dialogTitle = Utility.GetLocalizedValue<String>("resFirmwareUpdateRequired");
                        break;

                    case EComponent.Driver:
                        newVersionInfo = string.Format(Utility.GetLocalizedValue<String>("resDriverUpdateRequiredInfo"), softwareId, version, FileSizeUtility.SizeSuffix(filesize));
                        dialogTitle = Utility.GetLocalizedValue<String>("resDriverUpdateRequired");
                        break;

                    default:
                        break;
                }
            }

            return new Tuple<string, string>(dialogTitle, newVersionInfo);
        }



        /// <summary>
        /// With isNew false, returns the installed version: the executing assembly's version for
        /// the application, or what GetFirmwareInfo and GetDriverInfo read from the device, each
        /// with a usage event. With isNew true, returns the available version from config.
        /// </summary>
        public string GetVersion(Device device, EComponent component, ProductViewModelConfig config, bool isNew = false)
        {
            String version = string.Empty;

            if (isNew)
            {
                switch (component)
                {
                    case EComponent.Application:
                        version = config?.DeviceAssemblyVersion;
                        break;

                    case EComponent.Firmware:
                        version = config?.Firmware?.Version;
                        // The update service pool is consulted only when config exists but has no
                        // firmware entry; a null config leaves version null. The service's cached
                        // LatestVersion is used first, and GetLatestVersion is called only when
                        // that is empty.
                        if (config == null || config.Firmware != null)
                            break;
                        if (!String.IsNullOrEmpty(ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(device.DeviceName).LatestVersion))
                        {
                            version = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(device.DeviceName).LatestVersion;
                        }
                        else
                        {
                            version = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(device.DeviceName).GetLatestVersion();
                        }
                        break;
                    case EComponent.Driver:
                        version = config?.Driver?.Version;
                        // Same fallback as firmware, through the driver update service for the
                        // device name.
                        if (config == null || config.Driver != null)
                            break;
                        if (!String.IsNullOrEmpty(ComponentUpdateServicePool.Instance.GetDriverUpdateService(device.DeviceName).LatestVersion))
                        {
                            version = ComponentUpdateServicePool.Instance.GetDriverUpdateService(device.DeviceName).LatestVersion;
                        }
                        else
                        {
                            version = ComponentUpdateServicePool.Instance.GetDriverUpdateService(device.DeviceName).GetLatestVersion();
                        }
                        break;
                }
            }
            else
            {
                switch (component)
                {
                    case EComponent.Application:
                        version =
                            Utility.ConvertVersionToString(Assembly.GetExecutingAssembly().GetName().Version);
                        break;

                    case EComponent.Firmware:
                        version = GetFirmwareInfo(device);
                        GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Firmware", version, 0);
                        break;

                    case EComponent.Driver:
                        version = GetDriverInfo(device);
                        GoogleAnalyticsTracker.Instance.SendEvent("Usage", "Driver", version, 0);
                        break;
                }
            }
            return version;
        }

        /// <summary>
        /// Asks the history service for the latest entry by passing a null version and reports its
        /// Critical flag; a missing entry counts as no critical update.
        /// </summary>
        public async Task<bool> AppHasCriticalUpdateAsync(bool checkOnline = false)
        {
            return (await AppVersionHistoryService.GetAppVersionHistoryAsync(null, checkOnline))?.Critical == true;
        }

        private bool CheckHasUpdate(string currentVersion, string availableVersion)
        {
            var checkResult = VersionChecker.CheckVersion(currentVersion, availableVersion);
            if (checkResult == VersionCheckResult.CurrentMatchExpected || checkResult == VersionCheckResult.CurrentHigher)
            {
                Logger.Info("Version up to date, no need to do anything");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds release text for every application version newer than currentVersion, each as a
        /// localized label with the version, its WhatsNew text and a blank line, in history order.
        /// A null version or an empty history gives an empty string, and a version that is empty
        /// after cleaning includes every entry.
        /// </summary>
        public async Task<string> GetAppWhatsNew(string currentVersion)
        {
            string news = string.Empty;
            var history = await AppVersionHistoryService.CheckAndRetrieveVersionHistoryAsync(false);

            if (history == null || currentVersion == null || history.VersionHistory == null || history.VersionHistory.Count < 1)
                return news;

            currentVersion = GetPureVersionString(currentVersion);

            List<AppVersionHistory> comparedList = new List<AppVersionHistory>();
            //compared to the empty version, the first time install sb6 it no the id in reg value
            if (currentVersion.Equals(string.Empty))
            {
                comparedList = history.VersionHistory;
            }
            else if(!string.IsNullOrEmpty(currentVersion))
            {
                // Keeps entries the comparison ranks above the current version, for example
                // current 1.2 keeps 1.3 and 2.0 but not 1.2 or 1.1.
                comparedList = history.VersionHistory
                    .FindAll(vh => VersionChecker.CheckVersion(currentVersion, vh.SwVersion) == VersionCheckResult.ExpectedHigher);
            }
                      
            foreach (AppVersionHistory vh in comparedList)
            {
                string preTitle = Utility.GetLocalizedValue<String>("resAppVersion") + " ";
                news = news + preTitle + vh.SwVersion;
                news = news + "\n";
                news = news + vh.WhatsNew;
                news = news + "\n\n";
            }
            return news;

        }

        /// <summary>
        /// Cuts off a parenthesised suffix together with the character in front of it: "1.2.3
        /// (Beta)" has "(" at 6, and Remove(5) gives "1.2.3". Text without "(" is returned
        /// unchanged.
        /// </summary>
        public string GetPureVersionString(string currentVersion)
        {
            string fixedCurrentVersion = currentVersion;
            int index = currentVersion.IndexOf("(");
            if (index > -1)
            {
                fixedCurrentVersion = currentVersion.Remove(index - 1);
            }
            return fixedCurrentVersion;
        }

        /// <summary>
        /// Decides whether the device's installed firmware or driver fits the application. Each app
        /// history entry lists, per device name, the component version it goes with;
        /// componentVersion is compared with the running app's entry and, when the device is ahead,
        /// with the latest app's entry. The result is None, UpdateFirmware or UpdateDriver when the
        /// device is behind, or UpdateApp when a newer app knows a newer component.
        /// </summary>
        public async Task<CompatibleUpdateResult> HasCompatibleUpdate(string deviceName, EComponent eComponent, string appCurrentVersion, string componentVersion, bool checkOnline = false)
        {
            CompatibleUpdateResult result = CompatibleUpdateResult.None;
            appCurrentVersion = GetPureVersionString(appCurrentVersion);

            AppVersionHistory curAppVesionHistory = await AppVersionHistoryService.GetAppVersionHistoryAsync(appCurrentVersion, checkOnline);
            AppVersionHistory latestAppVersionHistory = await AppVersionHistoryService.GetAppVersionHistoryAsync(null, checkOnline);

            // Without history for the running app, or without an entry for this device, nothing is
            // suggested.
            if (curAppVesionHistory == null)
                return result;

            if (eComponent == EComponent.Firmware)
            {
                if (curAppVesionHistory.FwCompatibility == null)
                    return result;

                string fwVersionInSession = GetComponentVersionInSession(deviceName, curAppVesionHistory.FwCompatibility);
                if (string.IsNullOrEmpty(fwVersionInSession))
                    return result;

                // CheckVersion takes the current value first, so a match means the device already
                // has what the running app lists.
                var firmwareComparison = VersionChecker.CheckVersion(componentVersion, fwVersionInSession);
                if (firmwareComparison == VersionCheckResult.CurrentMatchExpected)
                {
                    return result; // Already on the latest firmware
                }
                else if (firmwareComparison == VersionCheckResult.CurrentHigher)
                {
                    // The device is ahead of the running app, so the latest app's entry decides.
                    if (latestAppVersionHistory?.FwCompatibility == null)
                        return result;
                    string fwVersionInLatestAppSession = GetComponentVersionInSession(deviceName, latestAppVersionHistory.FwCompatibility);
                    var appLatestFirmwareComparison = VersionChecker.CheckVersion(componentVersion, fwVersionInLatestAppSession);
                    // Still ahead of the latest app: an app update is suggested only if the latest
                    // app lists newer firmware than the running one, for example running 1.0,
                    // latest 1.1 and device 1.3 give UpdateApp.
                    if (appLatestFirmwareComparison == VersionCheckResult.CurrentHigher)
                    {
                        appLatestFirmwareComparison = VersionChecker.CheckVersion(fwVersionInSession, fwVersionInLatestAppSession);
                        if (appLatestFirmwareComparison == VersionCheckResult.ExpectedHigher)
                        {
                            return CompatibleUpdateResult.UpdateApp;
                        }
                        else
                        {
                            return CompatibleUpdateResult.None;
                        }
                    }
                    else if (appLatestFirmwareComparison == VersionCheckResult.ExpectedHigher)
                    {
                        // The latest app lists newer firmware than the device: UpdateApp only if
                        // some history entry lists a version strictly between the running and the
                        // latest app's, for example running 1.0, device 1.2, latest 1.4 and an
                        // entry with 1.3.
                        var appVerHistories = await AppVersionHistoryService.CheckAndRetrieveVersionHistoryAsync(checkOnline);
                        List<AppVersionHistory> comparedList = appVerHistories.VersionHistory
                            .FindAll(v => GetComponentVersionInSession(deviceName, v.FwCompatibility) != null
                                && VersionChecker.CheckVersion(fwVersionInSession, GetComponentVersionInSession(deviceName, v.FwCompatibility)) == VersionCheckResult.ExpectedHigher
                                && VersionChecker.CheckVersion(GetComponentVersionInSession(deviceName, v.FwCompatibility), fwVersionInLatestAppSession) == VersionCheckResult.ExpectedHigher);
                        if (comparedList == null || comparedList.Count == 0)
                        {
                            return CompatibleUpdateResult.None;
                        }
                        else
                        {
                            return CompatibleUpdateResult.UpdateApp;
                        }
                    }
                    // Any other comparison with the latest app, such as a match, also yields
                    // UpdateApp.
                    return CompatibleUpdateResult.UpdateApp;
                }
                else // app doesn't know about the firmware version that's currently running
                {
                    // Reached when the device is behind the running app's firmware or the
                    // comparison is neither a match nor higher.
                    return CompatibleUpdateResult.UpdateFirmware;
                }
            }
            else if (eComponent == EComponent.Driver)
            {
                // The driver branch applies the same rules with DrvCompatibility, ending in
                // UpdateDriver when the device is behind.
                if (curAppVesionHistory.DrvCompatibility == null)
                    return result;

                string drVersionInSession = GetComponentVersionInSession(deviceName, curAppVesionHistory.DrvCompatibility);
                if (string.IsNullOrEmpty(drVersionInSession))
                    return result;

                var drComparison = VersionChecker.CheckVersion(componentVersion, drVersionInSession);
                if (drComparison == VersionCheckResult.CurrentMatchExpected)
                {
                    return result; // Already on the latest driver
                }
                else if (drComparison == VersionCheckResult.CurrentHigher)
                {
                    if (latestAppVersionHistory?.DrvCompatibility == null)
                        return result;
                    string drVersionInLatestAppSession = GetComponentVersionInSession(deviceName, latestAppVersionHistory.DrvCompatibility);
                    var appLatestDriverComparison = VersionChecker.CheckVersion(componentVersion, drVersionInLatestAppSession);
                    if (appLatestDriverComparison == VersionCheckResult.CurrentHigher)
                    {
                        appLatestDriverComparison = VersionChecker.CheckVersion(drVersionInSession, drVersionInLatestAppSession);
                        if (appLatestDriverComparison == VersionCheckResult.ExpectedHigher)
                        {
                            return CompatibleUpdateResult.UpdateApp;
                        }
                        else
                        {
                            return CompatibleUpdateResult.None;
                        }
                    } 
                    else if (appLatestDriverComparison == VersionCheckResult.ExpectedHigher)
                    {
                        var appVerHistories = await AppVersionHistoryService.CheckAndRetrieveVersionHistoryAsync(checkOnline);
                        List<AppVersionHistory> comparedList = appVerHistories.VersionHistory
                            .FindAll(v => GetComponentVersionInSession(deviceName, v.DrvCompatibility) != null
                                && VersionChecker.CheckVersion(drVersionInSession, GetComponentVersionInSession(deviceName, v.DrvCompatibility)) == VersionCheckResult.ExpectedHigher
                                && VersionChecker.CheckVersion(GetComponentVersionInSession(deviceName, v.DrvCompatibility), drVersionInLatestAppSession) == VersionCheckResult.ExpectedHigher);
                        if (comparedList == null || comparedList.Count == 0)
                        {
                            return CompatibleUpdateResult.None;
                        }
                        else
                        {
                            return CompatibleUpdateResult.UpdateApp;
                        }
                    }
                    return CompatibleUpdateResult.UpdateApp;
                }
                else
                {
                    return CompatibleUpdateResult.UpdateDriver;
                }
            }
            else
            {
                // The application or an unrecognised component never gets a compatibility
                // suggestion.
                return result;
            }
        }
        /// <summary>
        /// Maps a device name to its field in the compatibility record; names must match exactly,
        /// and an unknown name yields an empty string.
        /// </summary>
        private string GetComponentVersionInSession(string deviceName, ComponentCompatibility componentCompatibility)
        {
            string fwVersionInSession = string.Empty;
            switch (deviceName)
            {
                case "X3":
                    fwVersionInSession = componentCompatibility.X3;
                    break;

                case "G3":
                    fwVersionInSession = componentCompatibility.G3;
                    break;

                case "AE5":
                    fwVersionInSession = componentCompatibility.AE5;
                    break;

                case "AE5Plus":
                    fwVersionInSession = componentCompatibility.AE5Plus;
                    break;

                case "AE7":
                    fwVersionInSession = componentCompatibility.AE7;
                    break;

                case "AE9":
                    fwVersionInSession = componentCompatibility.AE9;
                    break;

                case "G4":
                    fwVersionInSession = componentCompatibility.G4;
                    break;

                default:
                    break;
            }
            return fwVersionInSession;
        }

        /// <summary>
        /// Dispatches to the what's-new builder for the component; version is the installed
        /// version, and newVersion is passed on only for drivers. An unrecognised component gives
        /// an empty string.
        /// </summary>
        public async Task<string> GetComponentReleaseNotes(EComponent component, string version, string deviceName, Device device, string newVersion = "")
        {   
            string releaseNotes = string.Empty;
            switch (component)
            {
                case EComponent.Application:
                    var appWhatsNew = await GetAppWhatsNew(version);
                    releaseNotes = appWhatsNew;
                    break;

                case EComponent.Firmware:
                    var fwWhatsNew = await GetFirmwareWhatsNew(version, deviceName, device);
                    releaseNotes = fwWhatsNew;
                    break;

                case EComponent.Driver:
                    var drvWhatsNew = await GetDriverWhatsNew(version, deviceName, device, newVersion);
                    releaseNotes = drvWhatsNew;
                    break;
            }
            return releaseNotes;
        }

        /// <summary>
        /// Uses the same selection as GetAppWhatsNew over the device's firmware history, but
        /// formats each entry's notes as a dashed list under a localized firmware label.
        /// </summary>
        public async Task<string> GetFirmwareWhatsNew(string currentVersion, string deviceName, Device device)
        {
            // Fetched for this device on every call and kept in FMWVersionHistoryService.
            FMWVersionHistoryService = ComponentVersionHistoryServicePool.Instance.GetFirmwareVersionHistoryService(device);
            string news = string.Empty;
            if (deviceName == "X3")
            {
                var firmwareFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId", EDataFlow.eRender);
                if (firmwareFeature == null)
                {
                    deviceName = "x3_china";
                }
            }
            
            var history = await FMWVersionHistoryService.CheckAndRetrieveVersionHistoryAsync(true);

            if (history == null || currentVersion == null || history.VersionHistory == null || history.VersionHistory.Count < 1)
                return news;

            currentVersion = GetPureVersionString(currentVersion);

            List<ComponentVersionHistory> comparedList = new List<ComponentVersionHistory>();
            //compared to the empty version, the first time install sb6 it no the id in reg value
            if (currentVersion.Equals(string.Empty))
            {
                comparedList = history.VersionHistory;
            }
            else if (!string.IsNullOrEmpty(currentVersion))
            {
                comparedList = history.VersionHistory
                    .FindAll(vh => VersionChecker.CheckVersion(currentVersion, vh.Version) == VersionCheckResult.ExpectedHigher);
            }

            foreach (ComponentVersionHistory vh in comparedList)
            {
                string preTitle = Utility.GetLocalizedValue<String>("resFwVersion") + " ";
                news = news + preTitle + vh.Version;
                news = news + "\n- "; // initial one on list
                // Backslashes separate note items, so "a\b" becomes "\n- a\n- b" after the version
                // heading.
                news = news + vh.ReleaseNotes.Replace("\\", "\n- "); // following ones on list
                news = news + "\n\n";
            }
            return news;
        }

        /// <summary>
        /// Selects driver history entries by range: with both versions set, those above
        /// currentVersion up to and including newVersion; with only newVersion, everything up to
        /// it; with only currentVersion, everything above it; with neither, nothing. For example
        /// current 1.0, new 1.2 and entries 1.1, 1.2, 1.3 give 1.1 and 1.2.
        /// </summary>
        public async Task<string> GetDriverWhatsNew(string currentVersion, string deviceName, Device device, string newVersion = "")
        {
            DrvVersionHistoryService = ComponentVersionHistoryServicePool.Instance.GetDriverVersionHistoryService(device);
            string news = string.Empty;
            var history = await DrvVersionHistoryService.CheckAndRetrieveVersionHistoryAsync(true);

            if (history == null || currentVersion == null || history.VersionHistory == null || history.VersionHistory.Count < 1)
                return news;

            currentVersion = GetPureVersionString(currentVersion);
            newVersion = GetPureVersionString(newVersion);

            List<ComponentVersionHistory> comparedList = new List<ComponentVersionHistory>();
            if (currentVersion.Equals(string.Empty) && !string.IsNullOrEmpty(newVersion))
            {
                comparedList = history.VersionHistory
                    .FindAll(vh => VersionChecker.CheckVersion(newVersion, vh.Version) == VersionCheckResult.CurrentHigher 
                    || VersionChecker.CheckVersion(newVersion, vh.Version) == VersionCheckResult.CurrentMatchExpected);
            }
            else if(!string.IsNullOrEmpty(currentVersion) && !string.IsNullOrEmpty(newVersion))
            {
                comparedList = history.VersionHistory
                    .FindAll(vh => VersionChecker.CheckVersion(currentVersion, vh.Version) == VersionCheckResult.ExpectedHigher && (VersionChecker.CheckVersion(newVersion, vh.Version) == VersionCheckResult.CurrentHigher 
                    || VersionChecker.CheckVersion(newVersion, vh.Version) == VersionCheckResult.CurrentMatchExpected));
            }
            else if (!string.IsNullOrEmpty(currentVersion))
            {
                comparedList = history.VersionHistory
                    .FindAll(vh => VersionChecker.CheckVersion(currentVersion, vh.Version) == VersionCheckResult.ExpectedHigher);
            }


            foreach (ComponentVersionHistory vh in comparedList)
            {
                string preTitle = Utility.GetLocalizedValue<String>("resDrvVersion") + " ";
                news = news + preTitle + vh.Version;
                news = news + "\n";
                // Unlike the firmware text, the first note gets no leading dash; only items after
                // a backslash do.
                news = news + vh.ReleaseNotes.Replace("\\", "\n- ");
                news = news + "\n\n";
            }
            return news;
        }

        #endregion
    }
}
