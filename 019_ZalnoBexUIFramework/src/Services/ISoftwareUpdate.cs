/*
 * Contract for a software update client. Setup gives the software id, name and installed version.
 * CheckUpdate or AutoCheckUpdate return an UpdateCheckInfo, and BeginDownload and BeginInstall
 * start the later steps. Download progress, install completion and availability arrive through the
 * three events, each keyed by softwareId where the delegate carries one.
 */
using CTSwUpd;
using System;

namespace ZalnoBex.UI.Framework.Services
{
    public delegate void UpdateManagerDownloadDelegate(string softwareId, CCTSoftwareUpdate.DownloadStatus status, int progressPercent);
    public delegate void UpdateManagerInstallCompletedDelegate(string softwareId);
    public delegate void UpdateManagerUpdateAvailableDelegate(bool updateAvailable);

    public enum UpdateCheckStatus
    {
        /// <summary>
        /// The aliases below share values, so a switch can list only one name per value. ToString
        /// on 0 may return any of its three names.
        /// </summary>
        NoUpdateIsAvailable,
        UpdateIsAvailable,
        FailToCheck,

        // The names the SXFi home page reads.
        CheckFailed = FailToCheck,
        SystemIsUpToDate = NoUpdateIsAvailable,
        FirmwareIsTheLatest = NoUpdateIsAvailable,
    }

    public interface ISoftwareUpdate
    {
        string SoftwareName { get; }
        void Setup(string softwareId, string softwareName, string softwareVersion);
        UpdateCheckInfo AutoCheckUpdate();
        UpdateCheckInfo CheckUpdate();
        void BeginDownload();
        void BeginInstall(bool monitorInstallCompletion = false);
        void Cancel();

        string GetLatestSWVersion();
        DateTime GetLastCheckDate();
        bool WasUpdateAvailable();

        event UpdateManagerDownloadDelegate UpdateManagerHandler;
        event UpdateManagerInstallCompletedDelegate InstallCompletionHandler;
        event UpdateManagerUpdateAvailableDelegate UpdateAvailableHandler;
    }
}
