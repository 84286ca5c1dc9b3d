/*
 * A settings-page view model base that shows a device's firmware and driver versions, checks the
 * update service for newer ones and walks the user through downloading and installing them.
 * Subclasses supply how firmware version and serial number are read. The driver version comes from
 * the device's first endpoint. Initialize gathers all three, runs blocking update checks and
 * raises UpdateAvailableHandler. The button commands and the startup path go through
 * AcquireAndUpdateFirmware or AcquireAndUpdateDriver, which re-check, prompt, download with a
 * progress dialog and hand the file to UpdateFirmware or to a ComponentUpdate.
 */
using System.Threading.Tasks;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using ZalnoBex.UI.Framework.Services;
using System.Windows.Input;
using System.Net;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Events;
using System.IO;

namespace ZalnoBex.UI.Framework.Settings
{
    /// <summary>
    /// Derived pages must implement GetFirmwareInfo and GetSerialNumber and call Initialize before
    /// the version and update properties hold real values.
    /// </summary>
    public abstract class CloudUpdateDeviceSettingsPageViewModel : SimpleDeviceSettingsPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts at construction time, so until a check runs the page shows when the view model
        /// was created rather than "-".
        /// </summary>
        protected DateTime lastCheckFirmwareUpdateTime = DateTime.Now;
        protected string firmwareversion = "";
        protected string serial = "";

        protected DateTime lastCheckDriverUpdateTime = DateTime.Now;
        protected string driverversion = "";

        /// <summary>
        /// Only wires commands and services; nothing is read from the device until Initialize runs.
        /// </summary>
        public CloudUpdateDeviceSettingsPageViewModel(Talrerio.Platform.Devices.Models.Device device, string productLongName) : base(device, productLongName)
        {
            Logger.Debug("Init CloudUpdateDeviceSettingsPageViewModel...");

            FirmwareUpdateCommand = new RelayCommand(FirmwareUpdate);
            DriverUpdateCommand = new RelayCommand(DriverUpdate);

            // All instances share the ProductPackageManager singleton as their updater unless a
            // caller replaces Updater.
            Updater = ProductPackageManager.Instance;

            ShowFmwVersionHistoryCommand = new RelayCommand(ShowFmwVersionHistory);
            // Kept for the version-history commands; driver updates create their own
            // ComponentUpdate per call.
            componentUpdate = new ComponentUpdate();

            ShowDrvVersionHistoryCommand = new RelayCommand(ShowDrvVersionHistory);
        }

        /// <summary>
        /// Initialize calls this before the firmware update check, which reads firmwareversion, so
        /// an override should fill that field here for the check to use the device's version.
        /// </summary>
        protected abstract void GetFirmwareInfo();

        /// <summary>
        /// An override that leaves serial empty makes IsShowSerial false.
        /// </summary>
        protected abstract void GetSerialNumber();

        public RelayCommand FirmwareUpdateCommand { get; private set; }
        public RelayCommand DriverUpdateCommand { get; private set; }

        public RelayCommand<MouseButtonEventArgs> FirmwareVersionCommand { get; set; }
        public RelayCommand<MouseButtonEventArgs> DriverVersionCommand { get; set; }

        public IUpdater Updater { get; set; }

        /// <summary>
        /// Raised with true whenever either check finds an update, and from Initialize with the
        /// combined result.
        /// </summary>
        public event UpdateAvailableDelegate UpdateAvailableHandler;

        private bool hasFirmwareUpdate = false;
        public bool HasFirmwareUpdate
        {
            get
            {
                return hasFirmwareUpdate;
            }
            set
            {
                hasFirmwareUpdate = value;
                RaisePropertyChanged(() => HasFirmwareUpdate);
            }
        }

        public string LastCheckFirmwareUpdateTime
        {
            get
            {
                // Shows "-" when the stored time lies after the current clock, for example if the
                // updater reports a future LastChecked.
                if (lastCheckFirmwareUpdateTime > DateTime.Now) return "-";
                return lastCheckFirmwareUpdateTime.ToString();
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return firmwareversion;
            }
        }

        public string Serial
        {
            get
            {
                return serial;
            }
        }

        private bool hasDriverUpdate = false;
        public bool HasDriverUpdate
        {
            get
            {
                return hasDriverUpdate;
            }
            set
            {
                hasDriverUpdate = value;
                RaisePropertyChanged(() => HasDriverUpdate);
            }
        }

        public string LastCheckDriverUpdateTime
        {
            get
            {
                if (lastCheckDriverUpdateTime > DateTime.Now) return "-";
                return lastCheckDriverUpdateTime.ToString();
            }
        }

        public string DriverVersion
        {
            get
            {
                return driverversion;
            }
        }

        /// <summary>
        /// Bound by the new-firmware dialog and filled just before that dialog is shown.
        /// </summary>
        public string NewFirmwareInfo { get; set; }
        /// <summary>
        /// Two-way value of the dialog's "don't show again" choice, saved per firmware version
        /// after the dialog closes.
        /// </summary>
        public bool IsNotShowDialogAgain { get; set; }

        /// <summary>
        /// Set only for device "X3" below a fixed firmware version and never cleared here, so it
        /// stays true for this instance once set.
        /// </summary>
        public bool IsMustUpdate { get; set; }

        private ProgressMessageBox progressMessageBox;

        /// <summary>
        /// Virtual so a derived page can hide firmware update controls; the base always shows them.
        /// </summary>
        public virtual bool IsShowFirmwareUpdate
        {
            get { return true; }
        }

        public RelayCommand ShowFmwVersionHistoryCommand { get; set; }

        public virtual bool IsLEDFeatureAvalible
        {
            get { return false; }
        }

        public virtual bool LEDIndicator { get; set; }

        public bool IsShowSerial
        {
            get
            {
                return !string.IsNullOrEmpty(serial);
            }
        }

        private ComponentUpdate componentUpdate;
        public RelayCommand ShowDrvVersionHistoryCommand { get; set; }

        /// <summary>
        /// The order matters: the three Get calls must fill firmwareversion and driverversion
        /// before the update checks read them.
        /// </summary>
        public virtual void Initialize()
        {
            GetFirmwareInfo();
            GetSerialNumber();
            GetDriverInfo();

            // Runs the async check on a thread-pool thread and blocks until it finishes, so both
            // flags are set when Initialize returns. It passes false as the last argument, where
            // the button handlers pass true.
            this.HasFirmwareUpdate = Task.Run(() => { return Updater?.HasComponentUpdateAsync(this.device.DeviceName, EComponent.Firmware, firmwareversion, false); }).GetAwaiter().GetResult();
            // Both timestamps take Updater.LastChecked right after their own check, so each
            // reflects the check just made.
            this.lastCheckFirmwareUpdateTime = this.Updater.LastChecked;
            RaisePropertyChanged(() => LastCheckFirmwareUpdateTime);

            this.HasDriverUpdate = Task.Run(() => { return Updater?.HasComponentUpdateAsync(this.device.DeviceName, EComponent.Driver, driverversion, false); }).GetAwaiter().GetResult();
            this.lastCheckDriverUpdateTime = this.Updater.LastChecked;
            RaisePropertyChanged(() => LastCheckDriverUpdateTime);

            // Reports true if either firmware or driver has an update, false only when both are
            // current.
            UpdateAvailableHandler?.Invoke(HasFirmwareUpdate || HasDriverUpdate);
        }

        private void GetDriverInfo()
        {
            // With no endpoints, driverversion stays empty and no change notification is raised.
            if (device.DeviceEndpoints.Any())
            {
                // Keeps the text after the last underscore of the first endpoint's driver version,
                // e.g. "abc_1.0.3" gives "1.0.3"; a value with no underscore is kept whole.
                driverversion = device.DeviceEndpoints[0].DriverVersion.Split(new char[] { '_' }).Last();

                RaisePropertyChanged(() => DriverVersion);
            }
        }

        /// <summary>
        /// Attached only while a firmware download runs; the null check covers events arriving
        /// before the dialog exists.
        /// </summary>
        private void Updater_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (progressMessageBox != null)
            {
                // Puts the percentage into the localized status template, e.g. 42 fills the
                // template's placeholder with 42.
                progressMessageBox.SetMessage(string.Format(Utility.GetLocalizedValue<string>("resDownloadStatus"), e.ProgressPercentage));
            }
        }

        private void FirmwareUpdate()
        {
            AcquireAndUpdateFirmware(false);
        }

        private void DriverUpdate()
        {
            AcquireAndUpdateDriver(false);
        }

        /// <summary>
        /// isInit false is the button path: always report the outcome to the user and ask before
        /// downloading. isInit true is the background path: stay quiet unless the main window is
        /// shown, and respect the per-version "don't show again" setting.
        /// </summary>
        protected virtual async void AcquireAndUpdateFirmware(bool isInit = false)
        {
            string softwareId = device.DeviceName;
            try
            {
                // Also fetches product config and update size before branching, because both
                // prompts show the new version and a size such as "12.3 MB".
                bool updateAvailable = await Updater?.HasComponentUpdateAsync(softwareId, EComponent.Firmware, firmwareversion, true);
                var config = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                long updatefilesize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Firmware);

                if (!isInit)
                {
                    this.lastCheckFirmwareUpdateTime = this.Updater.LastChecked;
                    RaisePropertyChanged(() => LastCheckFirmwareUpdateTime);
                    if (updateAvailable)
                    {
                        this.HasFirmwareUpdate = true;
                        UpdateAvailableHandler?.Invoke(true);
                        var result = Utility.ShowMessageBoxWithSpecificBtn(string.Format(Utility.GetLocalizedValue<string>("resStrNewFirmwareIsAvailable"), DeviceName, config?.Firmware?.Version, FileSizeUtility.SizeSuffix(updatefilesize)), Utility.GetLocalizedValue<string>("resStrDownload"), Utility.GetLocalizedValue<string>("resFirmwareUpdateAvailable"), MessageBoxButton.OKCancel);
                        // Any answer other than OK-like results (Cancel, No or none) ends here
                        // without downloading.
                        switch (result)
                        {
                            case MessageBoxResult.Cancel:
                            case MessageBoxResult.No:
                            case MessageBoxResult.None:
                                return;
                        }
                    }
                    else
                    {
                        Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrFirmwareIsUpToDate"), DeviceName), DeviceName, MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    // Skips the prompt while the main window is hidden or not activated on show,
                    // leaving the update for a later call.
                    if (!Application.Current.MainWindow.ShowActivated || !Application.Current.MainWindow.IsVisible)
                    {
                        return;
                    }
                    bool isNotShowNewFirmwareDialog = Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(device.DeviceName).GetIsNotShowNewFirmwareDialog(config?.Firmware?.Version);
                    if (!isNotShowNewFirmwareDialog)
                    {
                        // Closes any upgrade dialog already open so only one prompt is on screen.
                        Utility.CloseUpgradeFirmwareDialog();

                        CMDDialogs.FindNewFirmwareDialog dialog = new CMDDialogs.FindNewFirmwareDialog();
                        // The dialog binds to this view model, which is why NewFirmwareInfo,
                        // IsNotShowDialogAgain and IsMustUpdate are set with change notifications
                        // before ShowDialog.
                        dialog.DataContext = this;
                        dialog.InitializeComponent();
                        dialog.ShowInTaskbar = false;
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        IsNotShowDialogAgain = isNotShowNewFirmwareDialog;
                        RaisePropertyChanged(() => IsNotShowDialogAgain);

                        this.NewFirmwareInfo = string.Format(Utility.GetLocalizedValue<string>("resStrNewFirmwareIsAvailable"), DeviceName, config?.Firmware?.Version, FileSizeUtility.SizeSuffix(updatefilesize));
                        RaisePropertyChanged(() => NewFirmwareInfo);

                        // The string comparison is lexical. An empty firmwareversion sorts before
                        // any non-empty string, so an unread version also counts as below the
                        // threshold for "X3".
                        if (string.Compare(firmwareversion, "1.2.191009.2300") < 0 && device.DeviceName == "X3")
                        {
                            IsMustUpdate = true;
                            RaisePropertyChanged(() => IsMustUpdate);
                        }
                        var ret = dialog.ShowDialog();
                        // Both outcomes store the checkbox value for this firmware version; only
                        // an accepting close goes on to the download.
                        if (ret.HasValue && ret.Value)
                        {
                            Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(device.DeviceName).SetIsNotShowNewFirmwareDialog(config?.Firmware?.Version, IsNotShowDialogAgain);
                        }
                        else
                        {
                            Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(device.DeviceName).SetIsNotShowNewFirmwareDialog(config?.Firmware?.Version, IsNotShowDialogAgain);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error checking for updates ", ex);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), DeviceName??softwareId, MessageBoxButton.OK);
                return;
            }

            // Owned by the main window only when it is visible, so the progress dialog can still
            // appear in the background path.
            progressMessageBox = new ProgressMessageBox();
            if (Application.Current.MainWindow.IsVisible)
            {
                progressMessageBox.Owner = Application.Current.MainWindow;
            }
            Updater.DownloadProgressChanged += Updater_DownloadProgressChanged;
            // The dialog is started without awaiting so the download can run while it is shown.
            var dialogTask = progressMessageBox.ShowDialogAsync(string.Format(Utility.GetLocalizedValue<string>("resDownloadStatus"), 0), Utility.GetLocalizedValue<string>("resStrDownloadingFirmware"));

            FileInfo updateFile = null;
            try
            {
                updateFile = await Updater.UpdateComponentAsync(softwareId, EComponent.Firmware);
            }
            catch (Exception ex)
            {
                Logger.Error("Error during software update", ex);
            }

            // The dialog is closed and the progress handler detached before awaiting the dialog
            // task, so no progress update reaches a closed dialog.
            progressMessageBox.Close();
            Updater.DownloadProgressChanged -= Updater_DownloadProgressChanged;
            await dialogTask;

            if (updateFile != null && updateFile.Exists)
            {
                Logger.Info("Download of firmware successful, run installer");
                Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resUpdateSuccessfulContinue"), Utility.GetLocalizedValue<string>("resContinue"), Utility.GetLocalizedValue<string>("resStrDownloadCompleted"), MessageBoxButton.OK);
                // For "X3" devices flagged as must-update, other listeners are told to revert the
                // profile before the installer starts.
                if (this.device.DeviceName == "X3" && IsMustUpdate)
                {
                    SimpleEventDispatcher.Fire(SimpleEventType.RevertProfile);
                }
                // In the base implementation this launches the installer and shuts the application
                // down.
                await this.UpdateFirmware(updateFile.FullName);

            }
            else if ((updateFile == null || !updateFile.Exists))
            {
                // Reached when the download threw or produced no file on disk.
                Logger.Info("Firware file not exist.");
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), DeviceName ?? softwareId, MessageBoxButton.OK);
                return;
            }
        }

        /// <summary>
        /// Unlike firmware, the isInit true path has no prompt: it checks quietly and then goes
        /// straight to the component update below.
        /// </summary>
        protected virtual async void AcquireAndUpdateDriver(bool isInit = false)
        {
            // A fresh ComponentUpdate per call, separate from the field used for release notes.
            ComponentUpdate driverUpdate = new ComponentUpdate();
            string softwareId = device.DeviceName;
            try
            {
                bool updateAvailable = await Updater?.HasComponentUpdateAsync(softwareId, EComponent.Driver, driverversion, true);
                var config = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                long updatefilesize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Driver);

                if (!isInit)
                {
                    this.lastCheckDriverUpdateTime = this.Updater.LastChecked;
                    RaisePropertyChanged(() => LastCheckDriverUpdateTime);
                    if (updateAvailable)
                    {
                        this.HasDriverUpdate = true;
                        UpdateAvailableHandler?.Invoke(true);
                        var result = Utility.ShowMessageBoxWithSpecificBtn(string.Format(Utility.GetLocalizedValue<string>("resStrNewDriverIsAvailable"), DeviceName, config?.Driver?.Version, FileSizeUtility.SizeSuffix(updatefilesize)), Utility.GetLocalizedValue<string>("resStrDownload"), Utility.GetLocalizedValue<string>("resDriverUpdateAvailable"), MessageBoxButton.OKCancel);
                        switch (result)
                        {
                            case MessageBoxResult.Cancel:
                            case MessageBoxResult.No:
                            case MessageBoxResult.None:
                                return;
                        }
                    }
                    else
                    {
                        Utility.ShowMessageBox(string.Format(Utility.GetLocalizedValue<string>("resStrDriverIsUpToDate"), DeviceName), DeviceName, MessageBoxButton.OK);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error checking for updates ", ex);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), DeviceName ?? softwareId, MessageBoxButton.OK);
                return;
            }

            // Reads the product config again to pass the configured driver version to the update,
            // independent of the config read inside the try.
            await driverUpdate.StartUpdateComponent(softwareId, EComponent.Driver, (await ProductConfigService.Instance.GetProductConfigAsync(softwareId))?.Driver?.Version);
        }

        /// <summary>
        /// Virtual so a device can install in place; the base runs the file, exits the application
        /// and returns an already-completed task.
        /// </summary>
        protected virtual Task UpdateFirmware(string downloadedFile)
        {
            Utility.ProcessStart(downloadedFile);
            Application.Current.Shutdown();
            return Task.CompletedTask;
        }

        protected virtual Task UpdateDriver(string downloadedFile)
        {
            Utility.ProcessStart(downloadedFile);
            Application.Current.Shutdown();
            return Task.CompletedTask;
        }

        private async void ShowFmwVersionHistory()
        {
            // Passes an empty string and no version, unlike the driver history, which resolves a
            // version first.
            string releasenotes = await componentUpdate.GetComponentReleaseNotes(EComponent.Firmware, string.Empty, device.DeviceName, device);
            Utility.ShowMessageBox(releasenotes, Utility.GetLocalizedValue<string>("resVersionHistory"));
        }

        private async void ShowDrvVersionHistory()
        {
            var config = await ProductConfigService.Instance.GetProductConfigAsync(device.DeviceName);
            // Works out which driver version's notes to request from the device and its product
            // config before fetching them.
            var componentVersion = componentUpdate.GetVersion(device, EComponent.Driver, config, true);
            string releasenotes = await componentUpdate.GetComponentReleaseNotes(EComponent.Driver, string.Empty, device.DeviceName, device, componentVersion);
            Utility.ShowMessageBox(releasenotes, Utility.GetLocalizedValue<string>("resVersionHistory"));
        }
    }
}
