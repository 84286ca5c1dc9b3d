using System.Threading.Tasks;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Passing a null version selects the current app version.
    /// </summary>
    public interface IAppVersionHistoryService
    {
        /// <summary>
        /// Returns the app version history
        /// </summary>
        /// <param name="version">version history to retrieve, use null for current version</param>
        /// <param name="forceDownload">forcefully download the file instead of using the local copy</param>
        /// <returns>product config tree</returns>
        Task<AppVersionHistory> GetAppVersionHistoryAsync(string version = null, bool forceDownload = false);

        /// <summary>
        /// Checks if there were updates available online and retrieves the collectino of versionHistory
        /// including history of older versions if vailable
        /// </summary>
        /// <param name="forceDownload"></param>
        /// <returns></returns>
        Task<VersionHistoryCollection> CheckAndRetrieveVersionHistoryAsync(bool forceDownload = false);
    }
}
