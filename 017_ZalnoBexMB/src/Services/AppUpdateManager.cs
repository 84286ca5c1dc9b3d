/*
 * Checks for, downloads and launches updates for one piece of software through an update control
 * object, keeping the last check time and latest known version in per-user registry values.
 * CheckApplicationUpdate goes through the private IsApplicationUpdateAvailable, which stamps the
 * check time, reads the installed version and asks the control. When an update exists, the version
 * is stored and the remembered download filename is cleared. BeginDownload runs the control's
 * Download on a new thread, forwards progress through AppUpdateManagerHandler and records the
 * resulting filename. BeginInstall only acts once that filename is set, so it must follow a
 * finished download; it can report installer exit through AppInstallCompletionHandler.
 */
using ZalnoBex.MB.Utilities;
using System;
using System.Reflection;
using System.Threading;

namespace ZalnoBex.MB.Services
{
    using log4net;
    using System.Diagnostics;
    using System.IO;

    public class AppUpdateManager
    {
        /// <summary>
        /// Created in the constructor; BeginDownload and the check path return early when it is
        /// null.
        /// </summary>
        internal CTSwUpd.CCTSoftwareUpdate softwareUpdateCtrl;

        /// <summary>
        /// Download target folder, later combined with DownloadedFilename to build the installer
        /// path.
        /// </summary>
        private string DownloadedFilePath = Path.GetTempPath();
        /// <summary>
        /// Empty after a successful check and filled in by the download thread once Download
        /// returns; BeginInstall does nothing while it is null or empty.
        /// </summary>
        private string DownloadedFilename;
        public bool UpdatingInProgress;

        public string SoftwareId { get; set; }

        public string SoftwareName { get; set; }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event AppUpdateManagerDownloadDelegate AppUpdateManagerHandler;

        public event AppUpdateManagerInstallCompletedDelegate AppInstallCompletionHandler;

        public AppUpdateManager(string softwareId, string softwareName)
        {
            softwareUpdateCtrl = new CTSwUpd.CCTSoftwareUpdate();
            this.SoftwareId = softwareId;
            this.SoftwareName = softwareName;
        }

        public UpdateCheckInfo CheckApplicationUpdate()
        {
            string newSwVer;
            string newSwVerEx;
            long newSwFileSize;
            UpdateCheckStatus status = IsApplicationUpdateAvailable(out newSwVer, out newSwVerEx, out newSwFileSize);
            if (status == UpdateCheckStatus.UpdateIsAvailable)
            {
                // Storing the version makes GetLatestSWVersion return it, and clearing the
                // filename keeps BeginInstall from running a file from an earlier download.
                this.UpdatingInProgress = true;
                SetLatestSWVersion(newSwVer);
                this.DownloadedFilename = "";
                return new UpdateCheckInfo { Status = UpdateCheckStatus.UpdateIsAvailable, SoftwareName = this.SoftwareName, NewSoftwareVersion = newSwVer, NewSoftwareVersionEx = newSwVerEx, NewSoftwareSize = newSwFileSize };
            }
            else
            {
                // On no update or a failed check, only the status and name are filled; version
                // fields stay unset.
                return new UpdateCheckInfo { Status = status, SoftwareName = this.SoftwareName};
            }
        }

        private void OnDownloadProgressCallback(CTSwUpd.CCTSoftwareUpdate.DownloadStatus status, int progressPercent)
        {
            // Each progress report is passed on with SoftwareId prepended, identifying which
            // manager it belongs to.
            this.AppUpdateManagerHandler?.Invoke(SoftwareId, status, progressPercent);
        }

        public void BeginDownload()
        {
            if (this.softwareUpdateCtrl == null)
                return;

            // BeginDownload returns at once; callers learn of progress only through the event, and
            // DownloadedFilename changes only after Download returns on this thread.
            Thread theThread = new Thread(() =>
            {
                string szTargetFilename;
                this.softwareUpdateCtrl.Download(null, this.DownloadedFilePath, null, this.OnDownloadProgressCallback, out szTargetFilename);
                this.DownloadedFilename = szTargetFilename;
            });
            try
            {
                theThread.Start();
            }
            catch (Exception ex)
            {
                // A failure to start the thread is logged as a warning and not rethrown.
                Logger.Warn(ex);
            }
        }


        public void BeginInstall(bool monitorInstallCompletion = false)
        {

            if (string.IsNullOrEmpty(this.DownloadedFilename))
                return;

            string pSfFilePath = Path.Combine(DownloadedFilePath, DownloadedFilename);

            try
            {
                // Process.Start can return null, so the Exited hook is attached only when
                // monitoring was requested and a process object came back; EnableRaisingEvents
                // must be true for Exited to fire.
                Process install = Process.Start(pSfFilePath);
                if (monitorInstallCompletion && install != null)
                {
                    install.EnableRaisingEvents = true;
                    install.Exited += this.InstallProcessExited;
                }

            }
            catch (Exception ex)
            {
                // Launch failures are logged at debug level and swallowed, so callers get no
                // signal.
                Logger.Debug(string.Format("Exception occurred when lauching installer for {0}, exception is {1}", this.SoftwareId, ex));
            }
        }

        private void InstallProcessExited(object sender, EventArgs e)
        {
            this.AppInstallCompletionHandler?.Invoke(this.SoftwareId);
        }
        

        public DateTime GetLastCheckApplicationUpdateDate()
        {
            // The value is a DateTime.ToBinary long with 0 as the default, which decodes to
            // DateTime.MinValue; if FromBinary rejects the stored value, the current time is
            // returned instead.
            long binDate = RegistryKeyUtility.GetCurrentUserRegistryKey("", "LastCheckApplicationUpdate", this.SoftwareName, 0);
            try
            {
                return DateTime.FromBinary(binDate);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        private void RenewAutoCheckApplicationUpdateDate()
        {
            RegistryKeyUtility.SetCurrentUserRegistryKey("", "LastCheckApplicationUpdate", this.SoftwareName, DateTime.Now.ToBinary());
        }

        /// <summary>
        /// Discards the version and size outputs, but still renews the check time; unlike
        /// CheckApplicationUpdate it neither stores the version nor clears the filename.
        /// </summary>
        public UpdateCheckStatus IsApplicationUpdateAvailable()
        {
            long newSwFileSize;
            string tempSwVer;
            string tempSwVerEx;
            return IsApplicationUpdateAvailable(out tempSwVer, out tempSwVerEx, out newSwFileSize);
        }

        private UpdateCheckStatus IsApplicationUpdateAvailable(out string newSwVer, out string newSwVerEx, out long newSwFileSize)
        {
            // Renewed on every call, before the null test, so failed or skipped checks still count
            // as a check.
            RenewAutoCheckApplicationUpdateDate();
            newSwVer = "";
            newSwVerEx = "";
            newSwFileSize = 0;
            UpdateCheckStatus status = UpdateCheckStatus.NoUpdateIsAvailable;
            if (this.softwareUpdateCtrl == null)
                return status;

            string szSwId = this.SoftwareId;
            string szSwVerInst = RegistryKeyUtility.GetSoftwareInstalledVersion(this.SoftwareName);
            Logger.Debug(string.Format("Installed version for {0} is {1}", this.SoftwareName, szSwVerInst));
            int iChkType = 0;
            try
            {
                string checkedSwVer;
                string checkedSwVerEx;
                long checkedSwFileSize;
                int ret = this.softwareUpdateCtrl.Check(szSwId, szSwVerInst, iChkType, out checkedSwVer, out checkedSwVerEx, out checkedSwFileSize);
                // Return 0 with a version means an update; 0 with an empty version means none; 1
                // and any other code map to FailToCheck.
                if (ret == 0 && !string.IsNullOrEmpty(checkedSwVer))
                {
                    newSwVer = checkedSwVer;
                    newSwVerEx = checkedSwVerEx;
                    newSwFileSize = checkedSwFileSize;
                    Logger.Debug(string.Format("Update is available for {0}, installed version is {1}, new version is {2}, new version file size is {3} bytes", this.SoftwareName, szSwVerInst, newSwVerEx, newSwFileSize));
                    status = UpdateCheckStatus.UpdateIsAvailable;
                }
                else if (ret == 0 && string.IsNullOrEmpty(checkedSwVer))
                {
                    status = UpdateCheckStatus.NoUpdateIsAvailable;
                }
                else if (ret == 1)
                {
                    //Proxy server authentication is required.
                    status = UpdateCheckStatus.FailToCheck;
                }
                else
                {
                    status = UpdateCheckStatus.FailToCheck;
                }


            }
            catch (Exception ex)
            {
                // An exception leaves status at its initial NoUpdateIsAvailable.
                Logger.Debug(string.Format("Exception happened when checking app update, exception is {0}", ex));
                //consider no update is available if there is an exception
            }
            return status;

        }

        public string GetLatestSWVersion()
        {
            // "0.0.0" is used when the value is missing, and an empty stored string is mapped to
            // the same default.
            string strSWVer = RegistryKeyUtility.GetCurrentUserRegistryKey("", "LatestSWVersion", this.SoftwareName, "0.0.0");
            if (string.IsNullOrEmpty(strSWVer))
            {
                strSWVer = "0.0.0";
            }

            return strSWVer;
        }

        public void SetLatestSWVersion(string strSWVer)
        {
            // Called by CheckApplicationUpdate with the version the control reported.
            RegistryKeyUtility.SetCurrentUserRegistryKey("", "LatestSWVersion", this.SoftwareName, strSWVer);
        }
    }
}
