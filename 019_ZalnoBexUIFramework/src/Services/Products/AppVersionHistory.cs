/*
 * Keeps the application's release-note history: a list of versions, each with notes, a critical
 * flag and per-device firmware and driver compatibility strings. The singleton service reads a
 * JSON copy stored in the products folder, downloads the English file and, for other cultures, a
 * localized file to temp paths, merges them by version, writes the result back to the stored copy
 * and caches it in memory. VersionHistory must run first, since it sets ReleaseNotes and its
 * FileUrl, which the download and path code read. ProductConfigService's active mode picks both
 * the remote file suffix and the stored file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Talrerio.Platform.Network;
using ZalnoBex.UI.Framework.Utils;

using log4net;

using Newtonsoft.Json;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// One release entry as deserialized from the release-note JSON; SwVersion is the value that
    /// the merge and lookup code compare through VersionChecker.
    /// </summary>
    public class AppVersionHistory
    {
        public string SwVersion { get; set; }

        public bool Critical { get; set; }

        public string SwBuild { get; set; }

        public string WhatsNew { get; set; }

        public ComponentCompatibility FwCompatibility { get; set; }

        public ComponentCompatibility DrvCompatibility { get; set; }
    }

    /// <summary>
    /// One string per device model; the code here only deserializes, serializes and passes these
    /// values on.
    /// </summary>
    public class ComponentCompatibility
    {
        public string X3 { get; set; }

        public string G3 { get; set; }

        public string AE5 { get; set; }

        public string AE9 { get; set; }

        public string AE7 { get; set; }

        public string AE5Plus { get; set; }

        public string G4 { get; set; }
    }

    /// <summary>
    /// Root of the release-note JSON. The code treats VersionHistory[0] as the newest entry, and
    /// the merge steps keep that order by putting newer entries first.
    /// </summary>
    public class VersionHistoryCollection
    {
        public string SWComponentName { get; set; }
        public List<AppVersionHistory> VersionHistory { get; set; }
    }

    public class AppVersionHistoryService : IAppVersionHistoryService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// In-memory copy returned by CheckAndRetrieveVersionHistoryAsync; it lives as long as the
        /// singleton, is replaced by a successful download and is cleared only by
        /// ClearCachedVersionHistory.
        /// </summary>
        private VersionHistoryCollection cachedVersionHistory;

        /// <summary>
        /// Settable so another IFileRetriever or VersionChecker can be assigned; all download and
        /// compare code goes through these properties.
        /// </summary>
        public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

        public VersionChecker VersionChecker { get; set; } = new VersionChecker();

        /// <summary>
        /// Null until VersionHistory is called; until then GetReleaseNoteFilePath returns an empty
        /// path.
        /// </summary>
        public ReleaseNotes ReleaseNotes { get; set; }

        /// <summary>
        /// Single shared instance; the private constructor stops other code from creating more, so
        /// every caller shares one cache.
        /// </summary>
        public static AppVersionHistoryService Instance { get; } = new AppVersionHistoryService();

        private AppVersionHistoryService()
        {
        }
        /// <summary>
        /// Stores the release-note settings and fills in their FileUrl for the current app mode;
        /// call it before any retrieval.
        /// </summary>
        public void VersionHistory(ReleaseNotes releaseNotes)
        {
            this.ReleaseNotes = releaseNotes;
            this.UpdateReleaseNotes();
        }

        /// <summary>
        /// With a version, returns the first entry that VersionChecker reports as equal to it, or
        /// null if none matches; without one, returns the first entry, which the merge code keeps
        /// as the newest. Returns null when no history could be loaded or downloaded.
        /// </summary>
        public async Task<AppVersionHistory> GetAppVersionHistoryAsync(string version = null, bool forceDownload = false)
        {
            VersionHistoryCollection versionHistory = await CheckAndRetrieveVersionHistoryAsync(forceDownload);

            if (versionHistory != null)
            {
                if (!string.IsNullOrEmpty(version))
                {
                    return versionHistory.VersionHistory.FirstOrDefault(vh => VersionChecker.CheckVersion(vh.SwVersion, version) == VersionCheckResult.CurrentMatchExpected);
                }
                return versionHistory.VersionHistory[0];
            }
            return null;
        }

        /// <summary>
        /// Decides between stored, cached and downloaded history. The stored file is read on every
        /// call. A download happens when forceDownload is set, and again whenever nothing is cached
        /// yet or ProductConfigService reports its config as downloaded, so a forced call can
        /// download twice.
        /// </summary>
        public async Task<VersionHistoryCollection> CheckAndRetrieveVersionHistoryAsync(bool forceDownload = false)
        {

            // The stored list is passed to each download so that newer stored entries can be
            // merged with the downloaded ones.
            VersionHistoryCollection localList = await this.LoadVersionHistoryFromFile();
            if (forceDownload) 
                this.cachedVersionHistory =  await RetrieveVersionHistoryAsync(localList);

            // A forced download that returned null falls back to the stored list here.
            if (cachedVersionHistory == null)
                cachedVersionHistory = localList;

            if (this.cachedVersionHistory == null || ProductConfigService.Instance.configHasBeenDownloaded)
            {
                try
                {
                    VersionHistoryCollection versionHistory = await this.RetrieveVersionHistoryAsync(localList);
                    if (versionHistory != null)
                    {
                        // A null download result leaves the current cache in place.
                        this.cachedVersionHistory = versionHistory;
                    }
                }
                catch (System.Net.WebException wex)
                {
                    Logger.Error($"Error downloading release notes: {wex}");

                    // A web failure is rethrown only when there is nothing else to return;
                    // otherwise the cached or stored list is returned.
                    if (this.cachedVersionHistory == null)
                    {
                        throw wex;
                    }
                }
            }


            return this.cachedVersionHistory;
        }

        /// <summary>
        /// Reads and deserializes the stored copy. A missing file, an empty path, or unreadable or
        /// unparsable JSON ends in a debug log and null; empty text also gives null.
        /// </summary>
        public async Task<VersionHistoryCollection> LoadVersionHistoryFromFile()
        {
            try
            {
                using (StreamReader reader = File.OpenText(this.GetReleaseNoteFilePath()))
                {
                    string storedJson = await reader.ReadToEndAsync();
                    if (!string.IsNullOrEmpty(storedJson))
                    {
                        return JsonConvert.DeserializeObject<VersionHistoryCollection>(storedJson);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug($"Version History not available or could be parsed {ex}");
            }

            return null;
        }

        
        /// <summary>
        /// Downloads the English file, merges it with the stored list, layers the localized file on
        /// top for non-English cultures, saves the result and returns it. Returns null when the
        /// English file was not retrieved.
        /// </summary>
        public async Task<VersionHistoryCollection> RetrieveVersionHistoryAsync(VersionHistoryCollection localList)
        {

            // Temp path for the English file, named after ReleaseNotes.FileName.
            string outputFile = Path.Combine(Path.GetTempPath(), this.ReleaseNotes.FileName);
            string lan = this.GetCurrentLanguage();
            VersionHistoryCollection updatedList = null;
            string localizedOutputFile = string.Empty;
            // Set by the catch blocks so the finally step keeps the temp files after a JSON or web
            // error.
            bool exception = false;

            try
            {
                Logger.Info($"{this.ReleaseNotes.FileUrl ?? ""}");
                bool enSuccess = await this.FileRetriever.RetrieveFile(this.ReleaseNotes.FileUrl, outputFile);

                // Try to download the localized release note if possible
                bool localizedSuccess = true;
                // For en-US, localizedSuccess stays true and the English file is the only source.
                if (lan != "en-US")
                {
                    // The localized download returns its temp path even when retrieval failed, so
                    // the file's existence and non-zero length decide whether it counts.
                    localizedOutputFile = await this.RetrieveLocalizedVersionHistoryAsync(lan);
                    // Some situations don't have a localized release note, check this
                    if (!string.IsNullOrEmpty(localizedOutputFile) &&
                        File.Exists(localizedOutputFile) &&
                        new FileInfo(localizedOutputFile).Length > 0)
                    {
                        localizedSuccess = true;
                    }
                    else
                    {
                        localizedSuccess = false;
                    }
                }
           
                if (localizedSuccess || enSuccess)
                {
                    string storedJson = null;

                    // All parsing, merging and saving sit inside this branch, so a localized file
                    // is used only when the English download also succeeded.
                    if (enSuccess)
                    {
                        using (StreamReader reader = File.OpenText(outputFile))
                        {
                            storedJson = await reader.ReadToEndAsync();
                        }

                        if (!string.IsNullOrEmpty(storedJson))
                        {
                            updatedList = JsonConvert.DeserializeObject<VersionHistoryCollection>(storedJson);

                            // Example of the merge below: stored [1.3, 1.2, 1.1] and downloaded
                            // [1.2, 1.1, 1.0]; 1.3 is higher than 1.2, so stored entries at or
                            // below 1.2 are removed, leaving [1.3], and the downloaded list is
                            // appended, giving [1.3, 1.2, 1.1, 1.0]. When the stored top version
                            // is not higher, the downloaded list is used as is.
                            string localVer = null;
                            string cloudVersion = null;

                            // get version number from local json file
                            if (localList != null && localList.VersionHistory != null && localList.VersionHistory.Count > 0)
                            {
                                // Only the first entry of each list is compared, since lists are
                                // kept newest first.
                                localVer = localList.VersionHistory[0]?.SwVersion;
                            }
                            // get version number from Updated list
                            if (updatedList != null && updatedList.VersionHistory != null && updatedList.VersionHistory.Count > 0)
                            {
                                cloudVersion = updatedList.VersionHistory[0]?.SwVersion;
                            }
                            
                            // check if the version number from local json > version from Updated list
                            if (localVer != null && cloudVersion != null && VersionChecker.CheckVersion(localVer, cloudVersion) == VersionCheckResult.CurrentHigher)
                            {
                                //remove entries from local list that are <= cloud list version
                                localList.VersionHistory.RemoveAll(v => VersionChecker.CheckVersion(v.SwVersion, cloudVersion) == VersionCheckResult.ExpectedHigher ||
                                                                        VersionChecker.CheckVersion(v.SwVersion, cloudVersion) == VersionCheckResult.CurrentMatchExpected);
                                //merge to local list
                                localList.VersionHistory = localList.VersionHistory.Concat(updatedList.VersionHistory).ToList();
                                //Use local list that's merged with cloud list
                                updatedList = localList;
                            }
                        }

                        // The localized list is merged the same way, with the English result,
                        // possibly already merged with the stored list, as the base.
                        if ((lan != "en-US") && localizedSuccess)
                        {
                            using (StreamReader reader = File.OpenText(localizedOutputFile))
                            {
                                storedJson = await reader.ReadToEndAsync();
                            }

                            if (!string.IsNullOrEmpty(storedJson))
                            {
                                string cloudVersion = null;
                                string localizedVersion = null;

                                // Example: English result [2.1, 2.0, 1.9] and localized [2.0,
                                // 1.9]; 2.1 is higher, so English entries at or below 2.0 are
                                // dropped and the localized list appended, giving [2.1, 2.0, 1.9]
                                // with localized notes from 2.0 down. If the English top version
                                // is not higher, the localized list replaces the result entirely.
                                VersionHistoryCollection localizedList = JsonConvert.DeserializeObject<VersionHistoryCollection>(storedJson);

                                // get version number from Updated list
                                if (updatedList != null && updatedList.VersionHistory != null && updatedList.VersionHistory.Count > 0)
                                {
                                    cloudVersion = updatedList.VersionHistory[0]?.SwVersion;
                                }

                                // get version number from localized Updated list
                                if (localizedList != null && localizedList.VersionHistory != null && localizedList.VersionHistory.Count > 0)
                                {
                                    localizedVersion = localizedList.VersionHistory[0]?.SwVersion;
                                }

                                // check if the version number from download list and localized list
                                if (cloudVersion != null && localizedVersion != null)
                                {
                                    if (VersionChecker.CheckVersion(cloudVersion, localizedVersion) == VersionCheckResult.CurrentHigher)
                                    {
                                        //remove entries from cloud list that are <= localized list version
                                        updatedList.VersionHistory.RemoveAll(v => VersionChecker.CheckVersion(v.SwVersion, localizedVersion) == VersionCheckResult.ExpectedHigher ||
                                                                                VersionChecker.CheckVersion(v.SwVersion, localizedVersion) == VersionCheckResult.CurrentMatchExpected);
                                        //merge localized list into cloud list
                                        updatedList.VersionHistory = updatedList.VersionHistory.Concat(localizedList.VersionHistory).ToList();
                                    }
                                    else
                                    {
                                        //Use localized list
                                        updatedList = localizedList;
                                    }
                                }
                            }
                        }

                        // The merged result replaces the stored file, which later
                        // LoadVersionHistoryFromFile calls and the next merge read.
                        string json = JsonConvert.SerializeObject(updatedList);
                        await SaveVersionHistoryToFile(json);
                    }
                }

            }
            catch (JsonException jsonEx)
            {
                // JSON and web errors are logged and not rethrown, so the method returns
                // updatedList as it stood when the error occurred; other exception types
                // propagate.
                Logger.Info("Error when parsing downloaded ReleaseNotes json", jsonEx);
                exception = true;
            }
            catch (System.Net.WebException wex)
            {
                Logger.Error($"Can't get Release file, {wex}");
                exception = true;
            }
            finally
            {
                // Temp files are deleted only when no JSON or web error was caught; after such an
                // error they stay in the temp folder.
                if (File.Exists(outputFile) && !exception)
                {
                    File.Delete(outputFile);
                }
                if (!string.IsNullOrEmpty(localizedOutputFile) && File.Exists(localizedOutputFile) && !exception)
                {
                    File.Delete(localizedOutputFile);
                }
            }

            return updatedList;
        }

        /// <summary>
        /// Builds the stored file path in the products folder from the active mode: an internal or
        /// external suffix for beta modes and none for Public. Returns an empty string when
        /// ReleaseNotes is not set, which makes the file read fail and return null.
        /// </summary>
        private string GetReleaseNoteFilePath()
        {
            string storageFolder = DeploymentUtils.GetProductsFolder();

            if (this.ReleaseNotes == null)
            {
                return string.Empty;
            }

            ProductConfigService.AppMode activeMode = ProductConfigService.Instance.GetActiveMode();

            var releaseType = string.Empty;
            switch (activeMode)
            {
                case ProductConfigService.AppMode.InternalBeta:
                    releaseType += "_internal";
                    break;
                case ProductConfigService.AppMode.ExternalBeta:
                    releaseType += "_external";
                    break;
                case ProductConfigService.AppMode.Public:
                    break;

            }
            // The placeholder in the fixed name is replaced by the mode suffix, or removed for
            // Public.
            string fileName = "sbcommand_winRELEASETYPE.json".Replace("RELEASETYPE", releaseType);
            return Path.Combine(storageFolder, fileName);
        }

        /// <summary>
        /// Derives the localized URL by replacing en-US in the English URL with the current culture
        /// name, so en-US becomes de-DE for a German culture; a URL without en-US is copied
        /// unchanged.
        /// </summary>
        public void SetLocalizedFileUrl()
        {
            string lan = this.GetCurrentLanguage();
            string url = this.ReleaseNotes.FileUrl.Replace("en-US", lan);

            this.ReleaseNotes.LocalizedFielUrl = url;
        }

        /// <summary>
        /// Reads CultureInfo.DefaultThreadCurrentCulture, the process-wide default, not the calling
        /// thread's current culture.
        /// </summary>
        public string GetCurrentLanguage()
        {
            return System.Globalization.CultureInfo.DefaultThreadCurrentCulture.Name;
        }

        /// <summary>
        /// Downloads the localized file to a temp path prefixed with the culture name; the
        /// retriever's result is ignored and web errors are only logged, so the path is returned
        /// whether or not a file was written.
        /// </summary>
        public async Task<string> RetrieveLocalizedVersionHistoryAsync(string lan)
        {
            string outputFile = Path.Combine(Path.GetTempPath(), lan + "_" + this.ReleaseNotes.FileName);
            // Runs before the download so that LocalizedFielUrl matches the current culture.
            this.SetLocalizedFileUrl();
            try
            {
                Logger.Info($"{this.ReleaseNotes.LocalizedFielUrl ?? ""}");

                await this.FileRetriever.RetrieveFile(this.ReleaseNotes.LocalizedFielUrl, outputFile);

            }
            catch (System.Net.WebException wex)
            {
                Logger.Error($"Can't get localized release file, {wex}");
            }

            return outputFile;
        }

        /// <summary>
        /// Writes the JSON to the stored path, creating the products folder if needed;
        /// FileMode.Create replaces any existing file, and FileShare.None keeps other readers out
        /// while writing.
        /// </summary>
        public async Task SaveVersionHistoryToFile(string jsonString)
        {
            string container = GetReleaseNoteFilePath();
            FileInfo fi = new FileInfo(container);

            var dir = fi.Directory;
            if (!dir.Exists)
            {
                System.IO.Directory.CreateDirectory(dir.FullName);
            }

            using (FileStream stream = new FileStream(container, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            using (StreamWriter sw = new StreamWriter(stream))
            {
                await sw.WriteAsync(jsonString);
            }
        }

        /// <summary>
        /// Drops the in-memory list and deletes the stored file, so the next
        /// CheckAndRetrieveVersionHistoryAsync has to download.
        /// </summary>
        public void ClearCachedVersionHistory()
        {
            if (this.cachedVersionHistory != null)
            {
                this.cachedVersionHistory = null;
            }

            this.DeleteReleaseNoteFile();
        }

        /// <summary>
        /// Sets FileUrl from a fixed template, filling in a beta suffix for the active mode or
        /// nothing for Public. These suffixes differ from the ones GetReleaseNoteFilePath uses for
        /// the stored file name.
        /// </summary>
        public void UpdateReleaseNotes()
        {
            ProductConfigService.AppMode activeMode = ProductConfigService.Instance.GetActiveMode();

            var releaseType = string.Empty;
            switch (activeMode)
            {
                case ProductConfigService.AppMode.InternalBeta:
                    releaseType += "_internalbeta";
                    break;
                case ProductConfigService.AppMode.ExternalBeta:
                    releaseType += "_externalbeta";
                    break;
                case ProductConfigService.AppMode.Public:
                    break;

            }
            this.ReleaseNotes.FileUrl = "https://files.vendor.example/res/apps/swfwcompatibility/windows/sbcommand/en-US/sbcommand_winRELEASETYPE.json".Replace("RELEASETYPE", releaseType);
        }

        /// <summary>
        /// Uses the same mode-based path as loading and saving, so it removes only the file for the
        /// current mode.
        /// </summary>
        private void DeleteReleaseNoteFile()
        {
            string container = GetReleaseNoteFilePath();
            if (File.Exists(container))
            {
                File.Delete(container);
            }
        }
    }
}
