/*
 * Downloads, merges and stores on disk the version history (release notes) of one device
 * component, and returns it to callers. CheckAndRetrieveVersionHistoryAsync is the entry point: it
 * builds the URLs through SetFileUrl, reads the stored JSON through LoadVersionHistoryFromFile,
 * and calls RetrieveVersionHistoryAsync when a download is due. RetrieveVersionHistoryAsync
 * downloads the English file and, for other cultures, a localized file into temp paths, merges
 * them with the stored list by comparing their top versions, and saves the result through
 * SaveVersionHistoryToFile. The virtual path and URL methods return nothing useful here; the
 * firmware and driver subclasses supply them, and the last result is kept in a cache field between
 * calls.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Network;
using ZalnoBex.UI.Framework.Utils;
using log4net;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using System.Net;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Base for the firmware and driver history services; callers use it through the per-device
    /// instances the pool creates.
    /// </summary>
    public class ComponentVersionHistoryService
    {
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Performs the HTTP downloads into local files; the setter lets another retriever replace
        /// the web one.
        /// </summary>
        public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

        /// <summary>
        /// Compares version strings in every merge below; both merge steps depend on its
        /// CurrentHigher, ExpectedHigher and CurrentMatchExpected results.
        /// </summary>
        public VersionChecker VersionChecker { get; set; } = new VersionChecker();

        public string LanFileUrl { get; internal set; } //The file URL with the current culture language.

        public string EnFileUrl { get; internal set; } //The en-culture version of file URL.
        /// <summary>
        /// Kept from construction; the methods shown here only use the name copied from it.
        /// </summary>
        protected Device device;

        /// <summary>
        /// Copied once in the constructor, so a later change to the device's name does not reach
        /// the paths or URLs built from this field.
        /// </summary>
        protected string deviceName = string.Empty;
        /// <summary>
        /// Last list returned, reused across calls; the pool hands out one instance per device
        /// name, so the cache lasts as long as that instance.
        /// </summary>
        protected ComponentVersionHistoryCollection cachedVersionHistory; 

        public ComponentVersionHistoryService(Device device)
        {
            this.device = device;
            this.deviceName = device.DeviceName;
        }
        public async Task<ComponentVersionHistoryCollection> CheckAndRetrieveVersionHistoryAsync(bool forceDownload = false)
        {
            // Without a device name no path or URL can be built, so the method returns null before
            // touching disk or network.
            if (string.IsNullOrEmpty(deviceName))
            {
                return null;
            }
            // Must run before any download, because RetrieveVersionHistoryAsync reads EnFileUrl
            // and LanFileUrl, which only this call sets.
            SetFileUrl();
            // The stored list is read on every call and passed on as the base for the merge with
            // the downloaded data.
            var localList = await LoadVersionHistoryFromFile();
            if(forceDownload)
                cachedVersionHistory = await RetrieveVersionHistoryAsync(localList);
            // When no forced download ran or it produced nothing, the stored list becomes the
            // cached result.
            if (cachedVersionHistory == null)
            {
                cachedVersionHistory = localList;
            }

            // A download also runs when nothing is cached or stored yet, or when the product
            // config service reports that its config was downloaded; a null result leaves the
            // cache as it was.
            if (cachedVersionHistory == null || ProductConfigService.Instance.configHasBeenDownloaded)
            {
                try
                {
                    var updatedList = await RetrieveVersionHistoryAsync(localList);
                    if (updatedList != null)
                    {
                        cachedVersionHistory = updatedList;
                    }
                }
                catch (WebException e)
                {
                    Logger.Error($"Error downloading release notes: {e}");
                    // A WebException that reaches here is rethrown only when there is no list at
                    // all; otherwise it is logged and the older list is returned.
                    if (cachedVersionHistory == null)
                    {
                        //if no local data and cloud download fails, we should let the exception continue to be raised to be caught by viewmodel to show download fail errors.
                        throw e;
                    }
                }
            }
            return cachedVersionHistory;
        }
        public async Task<ComponentVersionHistoryCollection> LoadVersionHistoryFromFile()
        {
            try
            {
                // Any failure while opening or parsing, such as a missing file or bad JSON, goes
                // to the catch below and ends in null.
                using (StreamReader reader = File.OpenText(GetReleaseNoteFilePath()))
                {
                    var jString = await reader.ReadToEndAsync();
                    // An empty file gives null, the same result as a missing one.
                    if (!string.IsNullOrEmpty(jString))
                    {
                        var productJsonList = JsonConvert.DeserializeObject<ComponentVersionHistoryCollection>(jString);
                        return productJsonList;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug($"Version History not available or could be parsed {e}");
            }

            return null;
        }

        public async Task<ComponentVersionHistoryCollection> RetrieveVersionHistoryAsync(ComponentVersionHistoryCollection localList)
        {
            string outputFile = GetOutputFile();

            // The full culture name, such as "fr-FR", picks the branch and names the localized
            // temp file; the server language code for the URL comes from GetCurrentLanguage.
            string lan = CultureInfo.DefaultThreadCurrentCulture.Name;
            ComponentVersionHistoryCollection updatedList = null;
            string localizedOutputFile = string.Empty;
            // Set by the two catch blocks; when set, the finally block leaves the temp files in
            // place.
            bool exception = false;
            try
            {
                var enSuccess = await FileRetriever.RetrieveFile(EnFileUrl, outputFile);
                bool localizedSuccess = true;
                // For "en-US" only the English file is fetched, and localizedSuccess stays true.
                if (lan != "en-US")
                {
                    localizedOutputFile = await RetrieveLocalizedVersionHistoryAsync(lan);
                    // Success is judged by the downloaded file, which must exist and be non-empty,
                    // because RetrieveLocalizedVersionHistoryAsync returns the path even when the
                    // download failed.
                    if (!string.IsNullOrEmpty(localizedOutputFile) && File.Exists(localizedOutputFile) && new FileInfo(localizedOutputFile).Length != 0)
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
                    string jString = null;
                    // Parsing and saving happen only inside this branch, so when only the
                    // localized download succeeds the method returns null.
                    if (enSuccess)
                    {
                        using (StreamReader reader = File.OpenText(outputFile))
                        {
                            jString = await reader.ReadToEndAsync();
                        }

                        if (!string.IsNullOrEmpty(jString))
                        {
                            updatedList = JsonConvert.DeserializeObject<ComponentVersionHistoryCollection>(jString);
                            
                            string localVersion = null;
                            string cloudVersion = null;
                            if(localList != null && localList.VersionHistory != null && localList.VersionHistory.Count>0)
                            {
                                // The first entry is taken as the list's top version.
                                localVersion = localList.VersionHistory.FirstOrDefault()?.Version;
                            }
                            if(updatedList != null && updatedList.VersionHistory != null && updatedList.VersionHistory.Count>0)
                            {
                                cloudVersion = updatedList.VersionHistory.FirstOrDefault()?.Version;
                            }
                            // When the stored list is newer than the cloud list, stored entries at
                            // or below the cloud's top version are dropped and the cloud entries
                            // are appended. Example: stored [3.0, 2.0, 1.0] and cloud [2.0, 1.0]
                            // give [3.0] followed by the cloud's [2.0, 1.0].
                            if (localVersion != null && cloudVersion != null && VersionChecker.CheckVersion(localVersion, cloudVersion) == VersionCheckResult.CurrentHigher)
                            {
                                localList.VersionHistory.RemoveAll(v => VersionChecker.CheckVersion(v.Version, cloudVersion) == VersionCheckResult.ExpectedHigher ||
                                    VersionChecker.CheckVersion(v.Version, cloudVersion) == VersionCheckResult.CurrentMatchExpected);
                                localList.VersionHistory = localList.VersionHistory.Concat(updatedList.VersionHistory).ToList();
                                updatedList = localList;
                            }
                        }
                            

                        if (lan != "en-US" && localizedSuccess)
                        {
                            using (StreamReader reader = File.OpenText(localizedOutputFile))
                            {
                                jString = await reader.ReadToEndAsync();
                            }

                            if (!string.IsNullOrEmpty(jString))
                            {
                                string cloudVersion = null;
                                string localizedVersion = null;
                                var updatedLocalizedList = JsonConvert.DeserializeObject<ComponentVersionHistoryCollection>(jString);
                                
                                if (updatedList != null && updatedList.VersionHistory != null && updatedList.VersionHistory.Count > 0)
                                {
                                    cloudVersion = updatedList.VersionHistory.FirstOrDefault()?.Version;
                                }

                                if (updatedLocalizedList != null && updatedLocalizedList.VersionHistory != null && updatedLocalizedList.VersionHistory.Count > 0)
                                {
                                    localizedVersion = updatedLocalizedList.VersionHistory.FirstOrDefault()?.Version;
                                }

                                // If either list has no top version, the English result stays as
                                // it is.
                                if (cloudVersion != null && localizedVersion != null)
                                {
                                    // The same merge is run against the localized list. Example:
                                    // English [1.2, 1.1] and localized [1.1] keep English 1.2,
                                    // followed by the localized 1.1; when the localized top is
                                    // equal or higher, the localized list replaces the English
                                    // one.
                                    if (VersionChecker.CheckVersion(cloudVersion, localizedVersion) == VersionCheckResult.CurrentHigher)
                                    {
                                        updatedList.VersionHistory.RemoveAll(v => VersionChecker.CheckVersion(v.Version, localizedVersion) == VersionCheckResult.ExpectedHigher ||
                                            VersionChecker.CheckVersion(v.Version, localizedVersion) == VersionCheckResult.CurrentMatchExpected);
                                        updatedList.VersionHistory = updatedList.VersionHistory.Concat(updatedLocalizedList.VersionHistory).ToList();
                                    }
                                    else
                                    {
                                        updatedList = updatedLocalizedList;
                                    }
                                }
                            }
                        }



                        // The merged list is written to the stored path, so the next
                        // LoadVersionHistoryFromFile call starts from it.
                        string needSaveList = JsonConvert.SerializeObject(updatedList);
                        await SaveVersionHistoryToFile(needSaveList);
                    }
                }
            }
            catch(JsonException e)
            {
                //Assume the Downloaded list is no good...keep the exisiting one.
                Logger.Info("Error when parsing downloaded ReleaseNotes json", e);
                // updatedList keeps what was assigned before the throw, so a bad localized file
                // still returns the parsed English list, though unsaved.
                exception = true;
            }
            catch (WebException e)
            {
                Logger.Error($"Can't get Release file, {e}");
                exception = true;
            }
            finally
            {
                // Temp downloads are removed after a normal run, and also after exceptions other
                // than the two caught above.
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

        public async Task SaveVersionHistoryToFile(string jsonString)
        {
            string fullPath = GetReleaseNoteFilePath();
            FileInfo fileInfo = new FileInfo(fullPath);
            DirectoryInfo directory = fileInfo.Directory;
            // The product folder may not exist yet on first save, so it is created first.
            if (!directory.Exists)
            {
                Directory.CreateDirectory(directory.FullName);
            }
            // FileMode.Create overwrites an existing file, FileShare.None blocks other readers
            // while writing, and the final argument turns on asynchronous I/O for WriteAsync.
            using (FileStream stream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    await sw.WriteAsync(jsonString);

                }
            }
        }

        public async Task<string> RetrieveLocalizedVersionHistoryAsync(string lan)
        {
            var localizedOutputFile = GetLocalizedOutputFile(lan);
            try
            {
                // A WebException is only logged here; the caller checks the file to decide whether
                // the download worked.
                await FileRetriever.RetrieveFile(LanFileUrl, localizedOutputFile);
            }
            catch (WebException e)
            {
                Logger.Error($"Can't get localized release file, {e}");
            }

            return localizedOutputFile;
        }

        /// <summary>
       /// Get the server language code for the current culture.
       /// </summary>
        public string GetCurrentLanguage()
        {
            var lan = CultureInfo.DefaultThreadCurrentCulture.Name;
            if (Constants.AppLanCodeToServerLanCode.ContainsKey(lan))
            {
                return Constants.AppLanCodeToServerLanCode[lan];
            }
            else
            {
                // Culture names not in the mapping fall back to the English server code "en".
                return "en";
            }
        }


        protected string GetReleaseType()
        {
            var appMode = ProductConfigService.Instance.GetActiveMode();
            string releaseType = string.Empty;
            // InternalBeta gives "_internal", ExternalBeta gives "_external", and Public or any
            // other mode gives an empty suffix. For example, ExternalBeta turns the driver file
            // name into "sbcommand_driver_external.json".
            switch (appMode)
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

            return releaseType;
        }

        /// <summary>
        /// The virtual method will be overrided by firmware and driver
        /// </summary>
        public virtual void SetFileUrl()
        {

        }
        /// <summary>
        /// The virtual method will be overrided by firmware and driver
        /// </summary>
        /// <returns></returns>
        protected virtual string GetReleaseNoteFilePath()
        {
            // With an empty path, File.OpenText throws in LoadVersionHistoryFromFile, which is
            // caught there and gives null.
            return string.Empty;
        }

        /// <summary>
        /// The virtual method will be overrided by firmware and driver
        /// </summary>
        /// <returns></returns>
        protected virtual string GetOutputFile()
        {
            return string.Empty;
        }

        /// <summary>
        /// The virtual method will be overrided by firmware and driver
        /// </summary>
        /// <returns></returns>
        protected virtual string GetLocalizedOutputFile(string lan)
        {
            return string.Empty;
        }
    }
}
