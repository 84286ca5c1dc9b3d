/*
 * Checks for, downloads and launches updates for one piece of software through a CCTSoftwareUpdate
 * control, and reports progress and results through three events. Setup must run first, because it
 * creates the control and stores the id and version that the check sends. A live check records its
 * time and the newest version through RegistryKeyUtility's current-user methods, so
 * AutoCheckUpdate can answer from that cache until 14 days have passed. BeginDownload saves the
 * package into the temp folder on a worker thread, and BeginInstall then runs the saved file from
 * that folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Talrerio.Platform.Storage.Utils;
using ZalnoBex.UI.Framework.Utils;
using CTSwUpd;
using log4net;

namespace ZalnoBex.UI.Framework.Services
{
    public class UpdateManager : ISoftwareUpdate
    {
        public event UpdateManagerDownloadDelegate UpdateManagerHandler;
        public event UpdateManagerInstallCompletedDelegate InstallCompletionHandler;
        public event UpdateManagerUpdateAvailableDelegate UpdateAvailableHandler;

        public string SoftwareId { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        /// <summary>
        /// Reads the stored value on every access; nothing is cached in memory.
        /// </summary>
        public DateTime LastCheck { get { return GetLastCheckDate(); } }
        /// <summary>
        /// Indicates whether update manager is now downloading/installing update
        /// Only one thread is allowed to do those tasks at a time.
        /// </summary>
        public bool Updating { get; set; }
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        internal CCTSoftwareUpdate softwareUpdateCtrl;
        /// <summary>
        /// The temp folder is both the download target and the installer's working directory.
        /// </summary>
        private string DownloadedFilePath = System.IO.Path.GetTempPath();
        /// <summary>
        /// Filled by Download's out parameter on the worker thread; while it is empty, BeginInstall
        /// does nothing.
        /// </summary>
        private string DownloadedFilename; //saved file name

        public UpdateManager()
        {
        }

        /// <summary>
        /// Creates a fresh control on each call and clears Updating; before the first call the
        /// control is null and the check, download and cancel paths skip it.
        /// </summary>
        public void Setup(string softwareId, string softwareName, string softwareVersion)
        {
            softwareUpdateCtrl = new CCTSoftwareUpdate();
            this.SoftwareId = softwareId;
            this.SoftwareName = softwareName;
            this.SoftwareVersion = softwareVersion;
            this.Updating = false;
        }

        public UpdateCheckInfo AutoCheckUpdate()
        {
            if (ShouldAutoCheckNow())
            {
                return IsApplicationUpdateAvailable();
            }
            // The cached path fills only Status; name, version and size stay unset.
            UpdateCheckStatus status = UpdateCheckStatus.NoUpdateIsAvailable;
            if(WasUpdateAvailable())    // will return a cached value if it was an update available from last check.
            {
                status = UpdateCheckStatus.UpdateIsAvailable;
            }
            return new UpdateCheckInfo { Status = status };

        }
        public UpdateCheckInfo CheckUpdate()
        {
            return IsApplicationUpdateAvailable(); // force check now
        }
        public void BeginDownload()
        {
            if (softwareUpdateCtrl == null)
            {
                return;
            }

            try
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        // Blocks this worker thread until Download returns, with progress reported
                        // through OnDownloadProgressCallback.
                        softwareUpdateCtrl.Download(null, DownloadedFilePath, null, OnDownloadProgressCallback, out DownloadedFilename);
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn(ex);
                        // Only this failure path clears the flag here; otherwise it is cleared by
                        // InstallProcessExited, Cancel or Setup.
                        Updating = false;
                    }
                });
                // Set before Start so the worker's failure path cannot clear the flag before it
                // has been raised.
                Updating = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }
        }


        private void OnDownloadProgressCallback(CCTSoftwareUpdate.DownloadStatus status, int progressPercent)
        {
            // Handlers are called straight from the download control, not through the WPF
            // dispatcher, so any UI work in them needs marshaling.
            UpdateManagerHandler?.Invoke(SoftwareId, status, progressPercent);
        }

        public void BeginInstall(bool monitorInstallCompletion = false)
        {
            if (string.IsNullOrEmpty(DownloadedFilename))
            {
                return;
            }
            // For example, a downloaded name of setup.exe becomes "<temp folder>\setup.exe".
            string installationFilename = Path.Combine(DownloadedFilePath, DownloadedFilename);
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(installationFilename);
                startInfo.WorkingDirectory = DownloadedFilePath;
                System.Diagnostics.Process appUpdateInstallProcess = Process.Start(startInfo);
                // Once the installer has started, the cached version is cleared, which raises
                // UpdateAvailableHandler(false); WasUpdateAvailable then stays false until a live
                // check finds a version again.
                SetLatestSWVersion(string.Empty); //Clear Version Info
                if (monitorInstallCompletion && appUpdateInstallProcess != null)
                {
                    // Process raises Exited only when EnableRaisingEvents is true.
                    appUpdateInstallProcess.EnableRaisingEvents = true;
                    appUpdateInstallProcess.Exited += InstallProcessExited; // Called from thread pool thread
                }

            }
            catch(Exception ex)
            {
                Logger.Debug($"Exception occurred when lauching installer for {SoftwareId}, exception is {ex}");
            }
        }

        private void InstallProcessExited(object sender, EventArgs e)
        {
            // Handlers run before Updating is cleared, so they still see the flag set.
            InstallCompletionHandler?.Invoke(SoftwareId);
            Updating = false;
        }

        public void Cancel()
        {
            if(softwareUpdateCtrl != null)
            {
                try
                {
                    // A nonzero return is treated as a failed cancel and is only logged.
                    if (softwareUpdateCtrl.Cancel() != 0)
                    {
                        Logger.Debug("softwareUpdateCtrl: Cancel failed");
                    }
                }
                catch(Exception ex)
                {
                    Logger.Debug($"softwareUpdateCtrl: Cancel failed, exception is {ex}");
                }
            }
            // Cleared whatever the outcome of the cancel.
            Updating = false;
        }
        /// <summary>
        /// Return true if there's an update available to download or install; Otherwise, it will return false.
        /// This version is to check the latest check value, if it has not performed a current check it will return the last status
        /// </summary>
        /// <returns></returns>
        public bool WasUpdateAvailable()
        {
            // Answers from the cached version alone and makes no call to the update control.
            string latestVersion = GetLatestSWVersion();
            if (!string.IsNullOrEmpty(latestVersion) &&
                 !string.IsNullOrEmpty(SoftwareVersion))
            {
                VersionChecker checker = new VersionChecker();
                VersionCheckResult result = checker.CheckVersion(SoftwareVersion, latestVersion);
                // True only when the checker returns ExpectedHigher; any other result, or an empty
                // stored or installed version, counts as no update.
                return result == VersionCheckResult.ExpectedHigher;
            }
            return false;
        }

        private UpdateCheckInfo IsApplicationUpdateAvailable()
        {
            // Renewed before checking, so a failed check or a missing control still pushes the
            // next automatic check back by 14 days.
            RenewAutoCheckApplicationUpdateDate();
            UpdateCheckInfo result = new UpdateCheckInfo();
            result.Status = UpdateCheckStatus.NoUpdateIsAvailable;
            if (softwareUpdateCtrl != null)
            {
                Logger.Debug("Installed version for " + SoftwareId + " is " + SoftwareVersion);
                int flags = 0;
                try
                {
                    string currVersion; //current version
                    string newVersion;  //new version
                    long downloadSize;
                    int errCode = softwareUpdateCtrl.Check(SoftwareId, SoftwareVersion, flags, out currVersion, out newVersion, out downloadSize);
                    // This is the only branch that reports an update; it also stores the version
                    // and raises UpdateAvailableHandler(true).
                    if (errCode == 0 && !string.IsNullOrEmpty(currVersion))
                    {
                        result.Status = UpdateCheckStatus.UpdateIsAvailable;
                        result.SoftwareName = SoftwareName;
                        result.NewSoftwareVersion = currVersion; //package version(only public version)                        
                        result.NewSoftwareVersionEx = newVersion;//detailed server version
                        result.NewSoftwareSize = downloadSize;
                        SetLatestSWVersion(currVersion);
                        Logger.Debug($"Update is available for {SoftwareId}, installed version is {currVersion}, new version is {newVersion}, new version file size is {downloadSize} bytes");
                    }
                    else if (errCode == 0 && string.IsNullOrEmpty(currVersion))
                    {
                        // Clears the cache and raises UpdateAvailableHandler(false), so the cached
                        // answer matches this result.
                        SetLatestSWVersion(string.Empty);
                        result.Status = UpdateCheckStatus.NoUpdateIsAvailable;
                    }
                    else if (errCode == 1)
                    {
                        /*All component specified by the productId should be updated*/
                        result.Status = UpdateCheckStatus.FailToCheck;
                    }
                    else
                    {
                        // Any other nonzero code also means FailToCheck and leaves the cached
                        // version unchanged.
                        result.Status = UpdateCheckStatus.FailToCheck;
                    }
                }
                catch(Exception ex)
                {
                    Logger.Debug($"Exception happened when checking app update, exception is {ex}");
                    result.Status = UpdateCheckStatus.FailToCheck;
                }
            }
            return result;
        }

        private bool ShouldAutoCheckNow()
        {
            DateTime lastCheck = GetLastCheckDate();
            // If the last check was 15 days ago, 15 > 14 and a live check runs; at exactly 14 days
            // it does not. A date in the future also forces a check.
            return (DateTime.Now - lastCheck).TotalDays > 14 || (lastCheck > DateTime.Now);
        }

        private void RenewAutoCheckApplicationUpdateDate()
        {
            RegistryKeyUtility.SetCurrentUserRegistryKey("", "LastCheck", "Sound Blaster Connect 2", DateTime.Now.ToBinary());
        }

        public DateTime GetLastCheckDate()
        {
            // An unset value yields 0, which FromBinary turns into DateTime.MinValue, so the first
            // AutoCheckUpdate always does a live check.
            long currDate = RegistryKeyUtility.GetCurrentUserRegistryKey("", "LastCheck", "Sound Blaster Connect 2", 0L);
            try
            {
                DateTime date = DateTime.FromBinary(currDate);
                return date;
            }
            catch
            {
                // A stored value that FromBinary rejects is treated as checked just now, so no
                // automatic check runs until a successful renewal.
                return DateTime.Now;
            }
        }

        public string GetLatestSWVersion()
        {
            // The version key includes SoftwareId, so each id keeps its own cache, while the
            // LastCheck key is shared by all ids.
            string latestSWVer = RegistryKeyUtility.GetCurrentUserRegistryKey("", "LatestVersion_" + SoftwareId, "Sound Blaster Connect 2", "");
            if (string.IsNullOrEmpty(latestSWVer))
            {
                // Turns a null result into an empty string, so callers only need to test for
                // empty.
                latestSWVer = "";
            }
            return latestSWVer;
        }

        private void SetLatestSWVersion(string strSWVer)
        {
            RegistryKeyUtility.SetCurrentUserRegistryKey("", "LatestVersion_" + SoftwareId, "Sound Blaster Connect 2", strSWVer);
            //// Notify the update/downloading button.
            UpdateAvailableHandler?.Invoke(!string.IsNullOrEmpty(strSWVer));
        }

    }
}
