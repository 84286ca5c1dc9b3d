/*
 * Shared string constants for application updates: two key names, plus a name and an identifier
 * for each of two products. Also declares the callback signatures for download progress and
 * install completion.
 */
using CTSwUpd;

namespace ZalnoBex.MB.Services
{
    public static class AppUpdateConstants
    {
        public const string RegKeyLastCheckAppUpdate = "LastCheckApplicationUpdate";
        public const string RegKeyLatestSWVersion = "LatestSWVersion";
        public const string Sbx2SoftwareName = "Sound Blaster Connect 2";
        public const string Sbx2SoftwareId = "SOUND_BLASTER_CONNECT_2";
        public const string ConnectionServiceSoftwareName = "Connection Service";
        public const string ConnectionServiceSoftwareId = "CONNECTION_SERVICE";
    }

    /// <summary>
    /// The software identifier lets one handler tell products apart.
    /// </summary>
    public delegate void AppUpdateManagerDownloadDelegate(string softwareId, CCTSoftwareUpdate.DownloadStatus status, int progressPercent);

    public delegate void AppUpdateManagerInstallCompletedDelegate(string softwareId);
}
