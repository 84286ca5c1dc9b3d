/*
 * Checks two applications, the connection service and the sbx app, for updates through one
 * UpdateManager each, and shows a download dialog when either has one. Downloads run one after
 * another, connection service first, and OnDownloadProgressCallback merges them into one progress
 * bar and starts the second download when the first succeeds. The dialog's choices arrive in
 * OnDownloadUpdateStatusChanged, which starts downloads, cancels, or installs. Installing the sbx
 * app is followed by shutting the application down, and when both apps need installing the sbx
 * install waits for the connection service's install completion. The check results, the dialog and
 * the progress counters are fields shared by these handlers through the single Instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Talrerio.Platform.Storage.Utils;
using ZalnoBex.UI.Framework.Utils;
using CTSwUpd;
using log4net;



using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.Views.AppUpdate;



namespace ZalnoBex.UI.Framework.Services
{
    /// <summary>
    /// Result of one application's update check; GetUpdateDescription reads Status, SoftwareName,
    /// NewSoftwareVersionEx and NewSoftwareSize from it to build the dialog text.
    /// </summary>
    public class UpdateCheckInfo
    {
        public UpdateCheckStatus Status { get; set; }

        public string SoftwareName { get; set; }

        public string NewSoftwareVersion { get; set; }

        public string NewSoftwareVersionEx { get; set; }

        public long NewSoftwareSize { get; set; }
    }

    public class AppGroupUpdateManager
    {
        /// <summary>
        /// Logger Interface
        /// </summary>
        private readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set true when the download dialog is shown, and set back to false only by the
        /// CancelDownload and CancelUpdate choices.
        /// </summary>
        public bool UpdatingInProgress = false;

        /// <summary>
        /// Update control of the app currently downloading, which CancelDownload cancels through.
        /// </summary>
        private CCTSoftwareUpdate softwareUpdateCtrl;
        private DownloadUpdateDialog UpdateDialog;

        /// <summary>
        /// Cleared and refilled on each CheckApplicationUpdate call, with the sbx result first and
        /// the connection service result second.
        /// </summary>
        List<UpdateCheckInfo> checks = new List<UpdateCheckInfo>();

        private UpdateManager sbxAppUpdateManager;
        private UpdateManager connServiceAppUpdateManager;

        private UpdateCheckInfo sbxUpdateCheck;
        private UpdateCheckInfo connServiceUpdateCheck;

        /// <summary>
        /// Number of apps with an update; each progress report is divided by it so that two
        /// downloads share one bar.
        /// </summary>
        private int numAppsToUpdate;
        /// <summary>
        /// Share of the bar already covered by finished downloads: 0, then 50 after the first of
        /// two downloads, then 100.
        /// </summary>
        private int completedAppsPercent;
        /// <summary>
        /// Highest percent drawn so far, so that a lower late report never moves the bar back.
        /// </summary>
        private int currentPercent;

        private readonly AppUpdateStatusAlgo appUpdateStatusAlgo;

        public static AppGroupUpdateManager Instance = new AppGroupUpdateManager();

        /// <summary>
        /// Gives each manager its id, its display name and the installed version from
        /// RegistryKeyUtility. Both managers report progress to the same handler, which tells them
        /// apart by software id.
        /// </summary>
        protected AppGroupUpdateManager()
        {
            this.appUpdateStatusAlgo = new AppUpdateStatusAlgo();

            this.connServiceAppUpdateManager = new UpdateManager();
            this.connServiceAppUpdateManager.Setup("CONNECTION_SERVICE", "Connection Service", RegistryKeyUtility.GetSoftwareInstalledVersion("Connection Service"));

            this.sbxAppUpdateManager = new UpdateManager();
            this.sbxAppUpdateManager.Setup("SOUND_BLASTER_CONNECT_2", "Sound Blaster Connect 2", RegistryKeyUtility.GetSoftwareInstalledVersion("Sound Blaster Connect 2"));

            this.connServiceAppUpdateManager.UpdateManagerHandler += OnDownloadProgressCallback;
            this.sbxAppUpdateManager.UpdateManagerHandler += OnDownloadProgressCallback;
        }

        /// <summary>
        /// Runs a fresh check for both apps and consolidates the statuses. When an update is
        /// available it shows the download dialog before returning. The consolidated status is
        /// returned even if showing the dialog throws.
        /// </summary>
        public UpdateCheckStatus CheckApplicationUpdate()
        {
            this.connServiceUpdateCheck = this.connServiceAppUpdateManager.CheckUpdate();
            this.sbxUpdateCheck = this.sbxAppUpdateManager.CheckUpdate();

            this.checks.Clear();
            this.checks.Add(this.sbxUpdateCheck);
            this.checks.Add(this.connServiceUpdateCheck);

            this.numAppsToUpdate = 0;
            var consolidatedStatus = this.appUpdateStatusAlgo.ConsolidateUpdateCheckStatus(checks);
            this.numAppsToUpdate = this.appUpdateStatusAlgo.GetNumAppsToUpdate(checks);

            if (consolidatedStatus == UpdateCheckStatus.UpdateIsAvailable)
            {
                // A new dialog is created for each check and owned by the main window; it reports
                // choices to OnDownloadUpdateStatusChanged, which starts the download on
                // ProceedDownload.
                UpdateDialog = new DownloadUpdateDialog();
                UpdateDialog.Owner = System.Windows.Application.Current.MainWindow;
                UpdateDialog.DownloadUpdateStatusChanged += OnDownloadUpdateStatusChanged;
                UpdatingInProgress = true;

                this.completedAppsPercent = 0;
                this.currentPercent = 0;
                try
                {
                    UpdateDialog.ShowDialogWith(GetUpdateDescription(sbxUpdateCheck, connServiceUpdateCheck), Utility.GetLocalizedValue<string>("resStrAppTitleBlasterXAce2C"), Utility.GetLocalizedValue<string>("resStrDownloadingApplication"));
                }
                catch (Exception ex)
                {
                    // An exception while showing the dialog is logged and swallowed, so the status
                    // still reaches the caller.
                    Logger.Info(string.Format("Exception {0}", ex));
                }
            }

            return consolidatedStatus;
        }

        /// <summary>
        /// Joins the two descriptions with three newlines, or returns whichever one is not empty.
        /// If only the connection service has an update, its text alone is returned; if neither app
        /// has one, the result is empty.
        /// </summary>
        private string GetUpdateDescription(UpdateCheckInfo sbxCheckInfo, UpdateCheckInfo connectionServiceCheckInfo)
        {
            var sbxDescription = this.GetUpdateDescription(sbxCheckInfo);
            var connServiceDescription = this.GetUpdateDescription(connectionServiceCheckInfo);

            if (string.IsNullOrEmpty(sbxDescription))
            {
                return connServiceDescription;
            }

            if (string.IsNullOrEmpty(connServiceDescription))
            {
                return sbxDescription;
            }

            return sbxDescription + "\n\n\n" + connServiceDescription;
        }

        /// <summary>
        /// Returns empty text for a null result or for one without an available update; otherwise
        /// the localized message is filled with the name, NewSoftwareVersionEx and the formatted
        /// size.
        /// </summary>
        private string GetUpdateDescription(UpdateCheckInfo info)
        {
            if (info == null || info.Status != UpdateCheckStatus.UpdateIsAvailable)
            {
                return "";
            }

            return string.Format(Utility.GetLocalizedValue<string>("resStrMsgNewAppIsAvailable"), info.SoftwareName, info.NewSoftwareVersionEx, FileSizeUtility.SizeSuffix(info.NewSoftwareSize));
        }

        //
        // Callback to display download progress
        // @ progressPercent - percent of total download
        //
        private void OnDownloadProgressCallback(string softwareId, CCTSoftwareUpdate.DownloadStatus status, int progressPercent)
        {
            // Once UpdateDialog has been released, events are only logged. Payload progress is
            // merged into one bar. A success either chains to the next download or finishes the
            // bar. User cancel, an error and any other status close the dialog.
            Logger.Debug("CTSwUpd Callback: " + status.ToString() + " " + progressPercent.ToString());
            if (UpdateDialog != null)
            {
                if (status == CCTSoftwareUpdate.DownloadStatus.STS_DownloadUpdatePayload)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (this.completedAppsPercent < 100)
                        {
                            // A report of exactly 100 is skipped, because the success branch sets
                            // the bar itself.
                            if (progressPercent != 100)
                            {
                                // Example with two apps: the connection service at 40% shows 0 +
                                // 40/2 = 20. After it succeeds the base is 50, so sbx at 40% shows
                                // 70. A later report of 30% gives 65, which is below
                                // currentPercent, so it is ignored.
                                if (this.completedAppsPercent + progressPercent / this.numAppsToUpdate > this.currentPercent)
                                {
                                    this.currentPercent = this.completedAppsPercent + progressPercent / this.numAppsToUpdate;
                                    UpdateDialog.SetDownloadProgress(this.completedAppsPercent + progressPercent / this.numAppsToUpdate, false);
                                }
                            }
                        }
                    }));
                }
                else if (status == CCTSoftwareUpdate.DownloadStatus.STS_DownloadSuccess)
                {
                    // With two apps the connection service always downloads first, so its success
                    // starts the sbx download and sets the bar to the halfway base. In every other
                    // case this success is the last one, and the bar is finished with the
                    // completion flag set.
                    if (this.numAppsToUpdate == 2 && softwareId.Equals("CONNECTION_SERVICE"))
                    {
                        softwareUpdateCtrl = this.sbxAppUpdateManager.softwareUpdateCtrl;
                        this.sbxAppUpdateManager.BeginDownload();

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.completedAppsPercent = 50;
                            UpdateDialog.SetDownloadProgress(this.completedAppsPercent, false);
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.completedAppsPercent = 100;
                            UpdateDialog.SetDownloadProgress(this.completedAppsPercent, true);
                        }));
                    }
                }
                else if (status == CCTSoftwareUpdate.DownloadStatus.STS_UserCancel)
                {
                    this.CloseAndReleaseUpdateDialog();
                }
                else if (status == CCTSoftwareUpdate.DownloadStatus.STS_ErrorExit)
                {
                    // The failure message is shown on the UI thread before the dialog is closed.
                    Application.Current.Dispatcher.Invoke(new Action(() => Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToDownloadUpdate"), null, MessageBoxButton.OK)));
                    CloseAndReleaseUpdateDialog();
                }
                else
                {
                    this.CloseAndReleaseUpdateDialog();
                }
            }
        }

        private bool HasUpdate(UpdateCheckInfo info)
        {
            return info != null && info.Status == UpdateCheckStatus.UpdateIsAvailable;
        }

        private void OnDownloadUpdateStatusChanged(DownloadUpdateStatus AStatus)
        {
            switch (AStatus)
            {
                case DownloadUpdateStatus.ProceedDownload:
                {
                    // The connection service goes first when it has an update. Its install handler
                    // is removed before it is added, so a repeated ProceedDownload cannot attach
                    // it twice.
                    if (this.HasUpdate(this.connServiceUpdateCheck))
                    {
                        softwareUpdateCtrl = this.connServiceAppUpdateManager?.softwareUpdateCtrl;
                        this.connServiceAppUpdateManager?.BeginDownload();
                        this.connServiceAppUpdateManager.InstallCompletionHandler -= OnAppInstallCompletion;
                        this.connServiceAppUpdateManager.InstallCompletionHandler += OnAppInstallCompletion;
                    }
                    else
                    {
                        softwareUpdateCtrl = this.sbxAppUpdateManager?.softwareUpdateCtrl;
                        this.sbxAppUpdateManager?.BeginDownload();
                    }
                    
                    break;
                }

                case DownloadUpdateStatus.ProceedInstall:
                {
                    // The dialog closes before any install starts. With a connection service
                    // update, that app installs first and OnAppInstallCompletion then starts the
                    // sbx install; with only an sbx update, it installs at once and the
                    // application shuts down.
                    this.CloseAndReleaseUpdateDialog();

                    if (this.HasUpdate(this.connServiceUpdateCheck))
                    {
                        this.connServiceAppUpdateManager?.BeginInstall(true);
                    }
                    else if (this.HasUpdate(this.sbxUpdateCheck))
                    {
                        this.sbxAppUpdateManager?.BeginInstall(false);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Application.Current.Shutdown();
                        }));
                    }
                    break;
                }

                case DownloadUpdateStatus.CancelDownload:
                    this.UpdatingInProgress = false;

                    // A failed cancel, shown by a non-zero return or an exception, is only logged,
                    // and this case does not close the dialog.
                    try
                    {
                        if (softwareUpdateCtrl != null && softwareUpdateCtrl.Cancel() != 0)
                        {
                            Logger.Debug("softwareUpdateCtrl: Cancel failed");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(string.Format("softwareUpdateCtrl: Cancel failed, exception is {0}", ex));
                    }
                    break;

                case DownloadUpdateStatus.CancelUpdate:
                    this.UpdatingInProgress = false;
                    this.CloseAndReleaseUpdateDialog();
                    break;
            }
        }

        /// <summary>
        /// Only the connection service's completion matters here: it starts the sbx install when
        /// that app has an update, and then shuts the application down.
        /// </summary>
        void OnAppInstallCompletion(string softwareId)
        {
            Logger.Debug(softwareId + " has been installed");
            if (softwareId.Equals("CONNECTION_SERVICE"))
            {
                if (this.HasUpdate(this.sbxUpdateCheck))
                {
                    this.sbxAppUpdateManager?.BeginInstall(false);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Application.Current.Shutdown();
                    }));
                }

            }
        }

        /// <summary>
        /// Invoke runs the close on the UI thread and waits for it to finish. Clearing the field
        /// makes the progress callback ignore later events.
        /// </summary>
        private void CloseAndReleaseUpdateDialog()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (UpdateDialog != null)
                {
                    UpdateDialog.Close();
                    UpdateDialog = null;
                }
            }));
        }

        /// <summary>
        /// Consolidates only the statuses from each manager's AutoCheckUpdate, without storing the
        /// results or showing a dialog.
        /// </summary>
        public UpdateCheckStatus IsApplicationUpdateAvailable()
        {
            var connServiceUpdateCheckInfo = this.connServiceAppUpdateManager.AutoCheckUpdate();
            var sbxUpdateCheck = this.sbxAppUpdateManager.AutoCheckUpdate();

            var checks = new List<UpdateCheckStatus>() { connServiceUpdateCheckInfo.Status, sbxUpdateCheck.Status };
            return this.appUpdateStatusAlgo.ConsolidateUpdateCheckStatus(checks);
        }

        /// <summary>
        /// Returns the earlier of the two last-check times, which is the time of the app checked
        /// least recently.
        /// </summary>
        public DateTime GetLastCheckApplicationUpdateDate()
        {
            var lastCheckConnectionService = this.connServiceAppUpdateManager.LastCheck;
            var lastCheckSbx = this.sbxAppUpdateManager.LastCheck;

            if (lastCheckConnectionService < lastCheckSbx)
            {
                return lastCheckConnectionService;
            }

            return lastCheckSbx;
        }

        public void AutoCheckApplicationUpdate()
        {
        }
    }
}
