namespace ZalnoBex.UI.Framework.Views.AppUpdate
{
    /// <summary>
    /// DownloadUpdateStatus.
    /// </summary>
    public enum DownloadUpdateStatus
    {
        /// <summary>
        /// Means proceed with download.
        /// </summary>
        ProceedDownload,

        /// <summary>
        /// Means proceed with install.
        /// </summary>
        ProceedInstall,

        /// <summary>
        /// Means user cancelled the download process.
        /// </summary>
        CancelDownload,

        /// <summary>
        /// Means user cancelled the update process.
        /// </summary>
        CancelUpdate,

        /// <summary>
        /// Unknown status.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// DownloadUpdateStatusChangedEvent.
    /// </summary>
    /// <param name="AStatus">DownloadUpdateStatus. </param>
    public delegate void DownloadUpdateStatusChangedEvent(DownloadUpdateStatus AStatus);
}
