/*
 * Checks, downloads and installs updates for two applications, the connection service and Sound
 * Blaster Connect 2, each run by its own AppUpdateManager, and merges their results into one
 * status. A check stores both UpdateCheckInfo results and, when an update is available, opens a
 * DownloadUpdateDialog whose button events arrive in OnDownloadUpdateStatusChanged. Downloads run
 * one at a time, connection service first, and its Completed callback starts the second download
 * while the progress bar is split evenly between the apps. Installation keeps the same order, and
 * the application shuts down once the Sound Blaster Connect 2 install has begun. The dialog, the
 * active download controller and the progress counters are shared by the dialog events and the
 * download callbacks.
 */
using CTSwUpd;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Views.AppUpdate;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZalnoBex.MB.Services
{
/// <summary>
/// Reached through the static Instance field, because the constructor is protected.
/// </summary>
public class AppGroupUpdateManager
    {
        protected AppGroupUpdateManager()
        {
            appUpdateStatusAlgo = new AppUpdateStatusAlgo();
            connServiceAppUpdateManager = new AppUpdateManager("CONNECTION_SERVICE", "Connection Service");
            sbxAppUpdateManager = new AppUpdateManager("SOUND_BLASTER_CONNECT_2", "Sound Blaster Connect 2");
            // Both managers report to the same callback, which tells them apart by the softwareId
            // string.
            connServiceAppUpdateManager.AppUpdateManagerHandler += OnDownloadProgressCallback;
            sbxAppUpdateManager.AppUpdateManagerHandler += OnDownloadProgressCallback;
        }

        /// <summary>
        /// This method checks App Update status. there are four states : CheckingIsFailed , UpdateIsAvailable, LatestVersion and AbandonedVersion
        /// If there is an update available then Update Avilable Dialog is displayed.
        ///
        /// </summary>
        /// <returns>UpdateCheckStatus</returns>
        public UpdateCheckStatus CheckApplicationUpdate()
        {
            // Both results are kept in fields because the download and install handlers later use
            // them to choose which app goes first.
            connServiceUpdateCheck = connServiceAppUpdateManager.CheckApplicationUpdate();
            sbxUpdateCheck = sbxAppUpdateManager.CheckApplicationUpdate();
            // for new update mechanism
            checks.Clear();
            checks.Add(sbxUpdateCheck);
            checks.Add(connServiceUpdateCheck);
            numAppsToUpdate = 0;

            UpdateCheckStatus status = appUpdateStatusAlgo.ConsolidateUpdateCheckStatus(checks);
            // This count later divides every progress report, so with two apps each download fills
            // at most half of the bar.
            numAppsToUpdate = appUpdateStatusAlgo.GetNumAppsToUpdate(checks);
            // Check for update available, if there is an update then show dialog
            if (status == UpdateCheckStatus.UpdateIsAvailable)
            {
                UpdateDialog = new DownloadUpdateDialog();
                UpdateDialog.Owner = Application.Current.MainWindow;
                UpdateDialog.DownloadUpdateStatusChanged += OnDownloadUpdateStatusChanged;
                UpdatingInProgress = true;

                // Resetting the counters makes a new download start the bar from zero instead of
                // from a value left by an earlier run.
                completedAppsPercent = 0;
                currentPercent = 0;
                try
                {
                    UpdateDialog.ShowDialogWith(GetUpdateDescription(sbxUpdateCheck, connServiceUpdateCheck),
                        Utility.GetResourceString("resStrAppTitleBlasterXAce2C", ""), Utility.GetResourceString("resStrDownloadingApplication", ""));
                }
                catch (Exception e)
                {
                    // A failure to show the dialog is only logged, and the consolidated status is
                    // still returned.
                    Logger.Info(string.Format("Exception {0}", e));
                }
            }

            return status;
        }

        /// <summary>
        /// Joins the two messages with blank lines when both apps have updates, returns the only
        /// non-empty one otherwise, and returns an empty string when neither has an update.
        /// </summary>
        private string GetUpdateDescription(UpdateCheckInfo sbxCheckInfo, UpdateCheckInfo connectionServiceCheckInfo)
        {
            string sbxUpdateDescription = GetUpdateDescription(sbxCheckInfo);
            string connectionServiceUpdateDescription = GetUpdateDescription(connectionServiceCheckInfo);
            if (string.IsNullOrEmpty(sbxUpdateDescription))
            {
                return connectionServiceUpdateDescription;
            }

            if (string.IsNullOrEmpty(connectionServiceUpdateDescription))
            {
                return sbxUpdateDescription;
            }

            return sbxUpdateDescription + "\n\n\n" + connectionServiceUpdateDescription;
        }

        private string GetUpdateDescription(UpdateCheckInfo info)
        {
            // A missing check, or one without an available update, yields an empty string, which
            // the combining overload treats as nothing to show.
            if (info == null || info.Status != UpdateCheckStatus.UpdateIsAvailable)
            {
                return "";
            }

            return string.Format(Utility.GetResourceString("resStrMsgNewAppIsAvailable", ""),
                 info.SoftwareName, info.NewSoftwareVersionEx, FileSizeUtility.SizeSuffix(info.NewSoftwareSize));
        }

        /// <summary>
        /// Download events from either manager land here, and they are ignored once the dialog has
        /// been closed and set to null.
        /// </summary>
        private void OnDownloadProgressCallback(string softwareId, CCTSoftwareUpdate.DownloadStatus status, int progressPercent)
        {
            Logger.Debug("CTSwUpd Callback: " + status + " " + progressPercent);

            if (UpdateDialog != null)
            {
                switch (status)
                {
                    case CCTSoftwareUpdate.DownloadStatus.Progress:
                        // The dialog is a WPF window, so its updates and the shared counters are
                        // handled on the application dispatcher thread.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            // Progress is scaled into the app's share of the bar: with two apps,
                            // the second app at 60 percent gives 50 + 60 / 2 = 80. Only values
                            // above currentPercent are shown, so the bar never moves backwards,
                            // and reports of 100 are skipped because the Completed case sets the
                            // final value.
                            if (completedAppsPercent < 100 && progressPercent != 100 &&
                                completedAppsPercent + (progressPercent / numAppsToUpdate) > currentPercent)
                            {
                                currentPercent = completedAppsPercent + (progressPercent / numAppsToUpdate);
                                UpdateDialog.SetDownloadProgress(completedAppsPercent + (progressPercent / numAppsToUpdate), false);
                            }
                        });
                        break;

                    case CCTSoftwareUpdate.DownloadStatus.Completed:
                        // download connection service first
                        if (numAppsToUpdate == 2 && softwareId.Equals("CONNECTION_SERVICE"))
                        {
                            // The cancel target is switched to the second manager's controller so
                            // CancelDownload reaches the download that is running.
                            softwareUpdateCtrl = sbxAppUpdateManager.softwareUpdateCtrl;
                            sbxAppUpdateManager.BeginDownload();

                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                completedAppsPercent = 50;
                                UpdateDialog.SetDownloadProgress(completedAppsPercent, false);
                            });
                        }
                        else
                        {
                            // With a single app, or when the second app finishes, the bar is set
                            // to 100 with true, the only SetDownloadProgress call here that passes
                            // it.
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                completedAppsPercent = 100;
                                UpdateDialog.SetDownloadProgress(completedAppsPercent, true);
                            });
                        }
                        break;

                    case CCTSoftwareUpdate.DownloadStatus.DownloadCanceled:
                        CloseAndReleaseUpdateDialog();
                        break;

                    case CCTSoftwareUpdate.DownloadStatus.DownloadFailed:
                        // The failure message is shown on the dispatcher thread before the dialog
                        // is closed.
                        Application.Current.Dispatcher.Invoke(new Action(() => Utility.ShowMessageBox(Utility.GetResourceString("resStrMsgFailToDownloadUpdate", ""), "Sound Blaster Connect 2", MessageBoxButton.OK)));
                        CloseAndReleaseUpdateDialog();
                        break;

                    // Any other download status closes the dialog without a message.
                    default:
                        CloseAndReleaseUpdateDialog();
                        break;
                }
            }
        }

        private bool HasUpdate(UpdateCheckInfo info)
        {
            return info != null && info.Status == UpdateCheckStatus.UpdateIsAvailable;
        }

        /// <summary>
        /// Handles the dialog's buttons; each case reads the check results stored by
        /// CheckApplicationUpdate.
        /// </summary>
        private void OnDownloadUpdateStatusChanged(DownloadUpdateStatus AStatus)
        {
            switch (AStatus)
            {
                case DownloadUpdateStatus.ProceedDownload:
                    {
                        if (HasUpdate(connServiceUpdateCheck))
                        {
                            // softwareUpdateCtrl is set before each download begins so a later
                            // CancelDownload stops the download that is actually running.
                            softwareUpdateCtrl = connServiceAppUpdateManager.softwareUpdateCtrl;
                            connServiceAppUpdateManager?.BeginDownload();
                            // Removing the handler before adding it keeps repeated download
                            // attempts from subscribing it twice and installing twice.
                            connServiceAppUpdateManager.AppInstallCompletionHandler -= OnAppInstallCompletion;
                            connServiceAppUpdateManager.AppInstallCompletionHandler += OnAppInstallCompletion;
                        }
                        else
                        {
                            // Reached when only Sound Blaster Connect 2 has an update, so it is
                            // the sole download.
                            softwareUpdateCtrl = sbxAppUpdateManager?.softwareUpdateCtrl;
                            sbxAppUpdateManager?.BeginDownload();
                        }
                    }
                    break;

                // Precondition: user systems should already been downloaded
                case DownloadUpdateStatus.ProceedInstall:
                    {
                        // The dialog is closed before either install starts.
                        CloseAndReleaseUpdateDialog();
                        if (HasUpdate(connServiceUpdateCheck))
                        {
                            // The connection service installs first, and OnAppInstallCompletion
                            // starts the Sound Blaster Connect 2 install when that one also has an
                            // update.
                            connServiceAppUpdateManager?.BeginInstall(true);
                        }
                        else if (HasUpdate(sbxUpdateCheck))
                        {
                            // The app shuts down right after starting its own install.
                            sbxAppUpdateManager?.BeginInstall(false);
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                Application.Current.Shutdown();
                            });
                        }
                    }
                    break;

                case DownloadUpdateStatus.CancelDownload:
                    UpdatingInProgress = false;
                    try
                    {
                        // A non-zero result from Cancel is logged as a failure; exceptions are
                        // caught and logged too, so cancelling never throws to the dialog.
                        if (softwareUpdateCtrl != null && softwareUpdateCtrl.Cancel() != 0)
                        {
                            Logger.Debug("softwareUpdateCtrl: Cancel failed");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(string.Format("softwareUpdateCtrl: Cancel failed, exception is {0}", e));
                    }
                    break;

                case DownloadUpdateStatus.CancelUpdate:
                    UpdatingInProgress = false;
                    CloseAndReleaseUpdateDialog();
                    break;
                default:
                    break;
            }
        }

        private void OnAppInstallCompletion(string softwareId)
        {
            Logger.Debug(string.Format("{0} has been installed", softwareId));

            // Only a finished connection service install moves on to Sound Blaster Connect 2, and
            // the application then shuts down.
            if (softwareId.Equals("CONNECTION_SERVICE") && HasUpdate(sbxUpdateCheck))
            {
                sbxAppUpdateManager?.BeginInstall(false);

                Application.Current.Dispatcher.Invoke(delegate
                {
                    Application.Current.Shutdown();
                });
            }
        }

        private void CloseAndReleaseUpdateDialog()
        {
            // Runs on the dispatcher because callers include download callbacks, and the null
            // check lets several paths call it without closing twice.
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (UpdateDialog != null)
                {
                    UpdateDialog.Close();
                    UpdateDialog = null;
                }
            });
        }

        /// <summary>
        /// Consolidates both statuses without storing check results or opening any dialog.
        /// </summary>
        public UpdateCheckStatus IsApplicationUpdateAvailable()
        {
            UpdateCheckStatus connectionServiceStatus = connServiceAppUpdateManager.IsApplicationUpdateAvailable();
            UpdateCheckStatus sbxStatus = sbxAppUpdateManager.IsApplicationUpdateAvailable();
            return appUpdateStatusAlgo.ConsolidateUpdateCheckStatus(new List<UpdateCheckStatus> { connectionServiceStatus, sbxStatus });
        }

        /// <summary>
        /// This method gets last checking updated time.
        /// If the SDK hasn't checked any update before, this method will return the minimum DateTime .
        /// </summary>
        /// <returns>Last Time checks</returns>
        public DateTime GetLastCheckApplicationUpdateDate()
        {
            DateTime connectionServiceCheckTime = connServiceAppUpdateManager.GetLastCheckApplicationUpdateDate();
            DateTime sbxCheckTime = sbxAppUpdateManager.GetLastCheckApplicationUpdateDate();
            // Returns the earlier of the two times, so an app that has never been checked makes
            // the group look overdue.
            return connectionServiceCheckTime < sbxCheckTime ? connectionServiceCheckTime : sbxCheckTime;
        }

        private bool IsAutoCheckApplicationUpdateNow()
        {
            DateTime lastCheckTime = GetLastCheckApplicationUpdateDate();
            var timeInterval = DateTime.Now - lastCheckTime;
            // A check is due when the earlier time is more than 14 days back, or when it lies in
            // the future: 20 days ago gives true, 3 days ago false, tomorrow true.
            return timeInterval.TotalDays > 14 ? true : lastCheckTime> DateTime.Now;
        }

        /// <summary>
        /// If the last check update date time is 2 weeks ago from Now, it will call CheckUpdate function
        /// of SDK to check app update.
        /// </summary>
        public void AutoCheckApplicationUpdate()
        {
            if (IsAutoCheckApplicationUpdateNow())
            {
                CheckApplicationUpdate();
            }
        }

		// member variables
        public bool UpdatingInProgress = false;
        /// <summary>
        /// Built eagerly when the class is first used, which runs the constructor and creates both
        /// managers.
        /// </summary>
        public static AppGroupUpdateManager Instance = new AppGroupUpdateManager();

        /// <summary>
        /// Controller of the download currently running, used only to cancel it.
        /// </summary>
        private CCTSoftwareUpdate softwareUpdateCtrl = null;
        private readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        private DownloadUpdateDialog UpdateDialog = null;

        private static AppGroupUpdateManager instance = null;

        private AppUpdateManager sbxAppUpdateManager;
        private AppUpdateManager connServiceAppUpdateManager;
        private UpdateCheckInfo sbxUpdateCheck = null;
        private UpdateCheckInfo connServiceUpdateCheck = null;

        private List<UpdateCheckInfo> checks = new List<UpdateCheckInfo>();

        /// <summary>
        /// Number of apps with updates from the last check; it divides each progress report.
        /// </summary>
        private int numAppsToUpdate = 0;
        /// <summary>
        /// Progress already credited to finished downloads: 0, then 50 after the first of two, then
        /// 100.
        /// </summary>
        private int completedAppsPercent = 0;
        /// <summary>
        /// Highest progress shown so far, which keeps the bar from moving backwards.
        /// </summary>
        private int currentPercent = 0;
        private readonly AppUpdateStatusAlgo appUpdateStatusAlgo;
    }
}
