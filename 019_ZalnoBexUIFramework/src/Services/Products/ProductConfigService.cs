/*
 * Loads, downloads, caches and saves the product configuration list, and picks its download URL
 * and local file name from the app mode. Configure must run first: it stores the AppProductInfo
 * and, in a beta mode, rewrites that object's URL and file name. GetActiveMode reads the mode from
 * marker files in the products folder, and SetActiveMode writes the internal-beta marker and then
 * reconfigures. CheckAndRetrieveProductConfigAsync reads the saved file and calls
 * RetrieveConfigListAsync when a download is forced, the list is stale, or the device is missing.
 * The result is kept in CachedConfigList, and saving and loading share one date format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ZalnoBex.UI.Framework.Utils;
using log4net;
using System.Reflection;
using Talrerio.Platform.Storage;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Talrerio.Platform.Network;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class ProductConfigService : IProductConfigService
    {
        /// <summary>
        /// Null until Configure is called.
        /// </summary>
        private AppProductInfo appProductInfo;

        /// <summary>
        /// Throws NotConfiguredException rather than returning null, so any path-building member
        /// fails fast before Configure.
        /// </summary>
        public AppProductInfo AppProductInfo
        {
            get
            {
                if(appProductInfo == null)
                {
                    throw new NotConfiguredException("ProductConfigFileUrl is not configured");
                }

                return appProductInfo;
            }

        }

        /// <summary>
        /// Normal has the same underlying value as Public, so the two compare equal.
        /// </summary>
        public enum AppMode
        {
            Public,
            ExternalBeta,
            InternalBeta,

            // Another name callers use: the public, non-beta mode.
            Normal = Public
        }
        /// <summary>
        /// Age in days of LastUpdated after which the cached list counts as stale.
        /// </summary>
        public const int DAYS_UPDATE_CYCLE = 7;

        /// <summary>
        /// Set only after a downloaded list has been parsed and saved. Once true, the stale path in
        /// CheckAndRetrieveProductConfigAsync returns null instead of downloading again.
        /// </summary>
        public bool configHasBeenDownloaded;

        /// <summary>
        /// Rewrites fields of the passed object in place. For example, in ExternalBeta mode
        /// ".../release/Products.json" becomes ".../external/ProductsPBeta.json". In Public mode
        /// nothing changes.
        /// </summary>
        public void Configure(AppProductInfo appProductInfo)
        {
            this.appProductInfo = appProductInfo;

            // Must come after the field is stored, because GetActiveMode reads appProductInfo.
            AppMode activeMode = GetActiveMode();
            Logger.Info(string.Format("AppMode: {0}", activeMode));

            if (appProductInfo != null
                && appProductInfo.SoftwareName == "Sound Blaster Command")
            {
                switch (activeMode)
                {
                    case AppMode.InternalBeta:
                        // Both starting points are handled because SetActiveMode calls this again
                        // on an object that may already hold the external URL.
                        // ".../external/ProductsPBeta.json" then becomes
                        // ".../internal/ProductsBeta.json".
                        if (AppProductInfo.ProductsConfigUrl.Contains("/release/"))
                        {
                            AppProductInfo.ProductsConfigUrl = appProductInfo.ProductsConfigUrl.Replace("/release/", "/internal/")
                                .Replace("Products.json", "ProductsBeta.json");
                            AppProductInfo.ProductsConfigFile = appProductInfo.ProductsConfigFile.Replace("Products.json", "ProductsBeta.json");
                        }
                        else if (AppProductInfo.ProductsConfigUrl.Contains("/external/"))
                        {
                            AppProductInfo.ProductsConfigUrl = appProductInfo.ProductsConfigUrl.Replace("/external/", "/internal/")
                                .Replace("ProductsPBeta.json", "ProductsBeta.json");
                            AppProductInfo.ProductsConfigFile = appProductInfo.ProductsConfigFile.Replace("ProductsPBeta.json", "ProductsBeta.json");
                        }

                        Logger.Debug(AppProductInfo.ProductsConfigUrl ?? "");
                        break;
                    case AppMode.ExternalBeta:
                        AppProductInfo.ProductsConfigUrl = appProductInfo.ProductsConfigUrl.Replace("/release/", "/external/")
                            .Replace("Products.json", "ProductsPBeta.json");
                        AppProductInfo.ProductsConfigFile = appProductInfo.ProductsConfigFile.Replace("Products.json", "ProductsPBeta.json");
                        Logger.Info(AppProductInfo.ProductsConfigUrl ?? "");
                        break;
                }
            }
            else
            {
                // For every other software name, only internal beta changes anything: "/testing/"
                // becomes "/beta/" and the file becomes ProductsBeta.json.
                if (activeMode == AppMode.InternalBeta)
                {
                    AppProductInfo.ProductsConfigUrl = appProductInfo.ProductsConfigUrl.Replace("/testing/", "/beta/")
                        .Replace("Products.json", "ProductsBeta.json");
                    AppProductInfo.ProductsConfigFile = appProductInfo.ProductsConfigFile.Replace("Products.json", "ProductsBeta.json");
                    Logger.Debug(AppProductInfo.ProductsConfigUrl ?? "");
                }
            }
        }

        private const string DEVELOPERFILE = "config.cfg";
        private const string EXTERNALBETA = "ExternalBetaConfig.cfg";

        /// <summary>
        /// The internal-beta marker is checked first, so if both marker files exist the mode is
        /// InternalBeta. Any other software name is always Public.
        /// </summary>
        public AppMode GetActiveMode()
        {
            if (appProductInfo != null && appProductInfo.SoftwareName == "Sound Blaster Command")
            {
                if (File.Exists(Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductsFolder(), DEVELOPERFILE)))
                {
                    return AppMode.InternalBeta;
                }
                else if (File.Exists(Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductsFolder(), EXTERNALBETA)))
                {
                    return AppMode.ExternalBeta;
                }
                else
                {
                    return AppMode.Public;
                }
            }
            return AppMode.Public;
        }

        /// <summary>
        /// Only InternalBeta for the one software name is acted on; every other request is ignored.
        /// </summary>
        public void SetActiveMode(AppMode appMode)
        {
            if (appProductInfo != null && appProductInfo.SoftwareName == "Sound Blaster Command"
                && appMode == AppMode.InternalBeta)
            {
                // The stream returned by File.Create is disposed at once, so only the empty marker
                // file stays behind.
                File.Create(Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductsFolder(), DEVELOPERFILE)).Dispose();
                Configure(appProductInfo);
            }
        }

        /// <summary>
        /// Null until the first load or download; shared by the freshness check and the retrieval
        /// methods.
        /// </summary>
        private ProductConfigCollection CachedConfigList { get; set; }

        /// <summary>
        /// Settable, so a different retriever or version checker can be supplied.
        /// </summary>
        public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

        public VersionChecker VersionChecker { get; set; } = new VersionChecker();

        public static ProductConfigService Instance { get; } = new ProductConfigService();

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProductConfigService()
        {
        }

        public DateTime LastUpdated
        {
            get
            {
                return GetLastUpdated();
            }
        }

        /// <summary>
        /// Loads the saved file on first use by blocking on the async loader. When nothing is
        /// available it returns DateTime.MinValue, which makes the list look stale.
        /// </summary>
        private DateTime GetLastUpdated()
        {
            if (CachedConfigList == null)
            {
                CachedConfigList = Task.Run(() => LoadConfigListFromFile()).GetAwaiter().GetResult();
            }
            if (CachedConfigList != null)
            {
                return CachedConfigList.LastUpdated;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Depends on Configure, since the file name comes from AppProductInfo.
        /// </summary>
        private string GetConfigFilePath()
        {
            string productConfigFolder = DeploymentUtils.GetProductsFolder();
            return Path.Combine(productConfigFolder, AppProductInfo.ProductsConfigFile);
        }

        /// <summary>
        /// Downloads the list to a temp file, parses it, keeps whichever list has the higher
        /// version for this software, stamps it and saves it. Returns null when the download
        /// reports failure, the content is empty, or the JSON cannot be parsed. Non-JSON exceptions
        /// propagate to the caller.
        /// </summary>
        public async Task<ProductConfigCollection> RetrieveConfigListAsync(ProductConfigCollection localList)
        {
            var tempPath = Path.Combine(Path.GetTempPath(), AppProductInfo.ProductsConfigFile);
            ProductConfigCollection newConfigList = null;
            try
            {
                var fileDownloaded = await FileRetriever.RetrieveFile(AppProductInfo.ProductsConfigUrl, tempPath);
                if (fileDownloaded)
                {
                    string jsonString = null;
                    using (StreamReader reader = File.OpenText(tempPath))
                    {
                        jsonString = await reader.ReadToEndAsync();
                    }

                    if (!String.IsNullOrEmpty(jsonString))
                    {
                        newConfigList = JsonConvert.DeserializeObject<ProductConfigCollection>(jsonString);
                        // make sure we keep local DAC version and use the higher one
                        var latestDAC = localList?.Configs?.FirstOrDefault(c => c.DeviceName == appProductInfo.SoftwareName)?.DeviceAssemblyVersion;
                        // Both versions are looked up from the entry whose DeviceName equals this
                        // software's name.
                        var newDAC = newConfigList?.Configs?.FirstOrDefault(c => c.DeviceName == appProductInfo.SoftwareName)?.DeviceAssemblyVersion;

                        // The whole local list replaces the download only when both versions exist
                        // and the checker reports the local one as higher. If either version is
                        // missing, the downloaded list is kept.
                        if (latestDAC != null && newDAC != null && VersionChecker.CheckVersion(latestDAC, newDAC) == VersionCheckResult.CurrentHigher)
                        {
                            newConfigList = localList;
                        }
                        // This format matches the one LoadConfigListFromFile uses to read the file
                        // back.
                        JsonSerializerSettings settings = new JsonSerializerSettings
                        {
                            DateFormatString = "yyyy-MM-ddTH:mm:ss.fffK"
                        };
                        // Applied even when the local list was kept, so that list counts as fresh
                        // for another DAYS_UPDATE_CYCLE days.
                        newConfigList.LastUpdated = DateTime.Now;
                        jsonString = JsonConvert.SerializeObject(newConfigList, settings);
                        await SaveConfigListToFile(jsonString);
                        configHasBeenDownloaded = true;
                    }
                }

            }
            catch (JsonException je)
            {
                Logger.Info("Error when parsing downloaded product json", je);
            }
            finally
            {
                // Runs on success and on failure, so the temp download never outlives the call.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }

            return newConfigList;
        }

        /// <summary>
        /// Matches DeviceName with case-sensitive Equals. Returns null when no collection is
        /// available or no entry matches.
        /// </summary>
        public async Task<ProductViewModelConfig> GetProductConfigAsync(string deviceName, bool forceDownload = false)
        {
            var config = await CheckAndRetrieveProductConfigAsync(deviceName, forceDownload);
            if (config != null)
            {
                return config.Configs.FirstOrDefault(config1 => config1.DeviceName.Equals(deviceName));
            }
            return null;
        }

        /// <summary>
        /// When a forced download yields null, the local file's list is used instead.
        /// </summary>
        public async Task<ProductConfigCollection> CheckAndRetrieveProductConfigAsync(string deviceName = null, bool forceDownload = false)
        {
            ProductConfigCollection localConfigs = await LoadConfigListFromFile();
            if (forceDownload)
            {
                CachedConfigList = await RetrieveConfigListAsync(localConfigs);
            }

            if (CachedConfigList == null)
            {
                CachedConfigList = localConfigs;
            }

            // Refreshes when there is no list, when it is older than seven days, or when the named
            // device is absent. For example, a LastUpdated eight days ago is earlier than now
            // minus seven days, so it refreshes.
            if (CachedConfigList == null
                || GetLastUpdated() < DateTime.Now - TimeSpan.FromDays(DAYS_UPDATE_CYCLE)
                || (deviceName != null && !CachedConfigList.Configs.Any(config => config.DeviceName.Equals(deviceName))))
            {
                // The offline name gets a fresh empty list that is not cached, so no download is
                // tried.
                if ("SBXOffline".Equals(deviceName))
                {
                    return GetOfflineConfigList();
                }

                if (!configHasBeenDownloaded)
                {
                    try
                    {
                        // A null result leaves the current cache in place.
                        ProductConfigCollection newConfigList = await RetrieveConfigListAsync(localConfigs);
                        if (newConfigList != null)
                        {
                            CachedConfigList = newConfigList;
                        }
                    }
                    catch (WebException we)
                    {
                        Logger.Error(string.Format("Error downloading product config list. Error is {0}", we));
                        // The error is rethrown only when nothing usable is cached; otherwise the
                        // older list is returned.
                        if (CachedConfigList == null
                            || (deviceName != null && CachedConfigList.Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName)) == null))
                        {
                            throw we;
                        }
                    }
                }
                else
                {
                    // After one download in this instance, a list that still fails the checks
                    // yields null.
                    return null;
                }
            }
            return CachedConfigList;
        }

        /// <summary>
        /// Empty list stamped now, so it never looks stale.
        /// </summary>
        private ProductConfigCollection GetOfflineConfigList()
        {
            ProductConfigCollection configCollection = new ProductConfigCollection();
            configCollection.LastUpdated = DateTime.Now;
            configCollection.Configs = new List<ProductViewModelConfig>();
            return configCollection;
        }

        /// <summary>
        /// Returns null when the file is missing, empty or unparsable. Every exception is swallowed
        /// and logged at debug level.
        /// </summary>
        public async Task<ProductConfigCollection> LoadConfigListFromFile()
        {
            try
            {
                using (StreamReader reader = File.OpenText(GetConfigFilePath()))
                {
                    var jsonString = await reader.ReadToEndAsync();

                    if (!String.IsNullOrEmpty(jsonString))
                    {
                        string dateFormat = "yyyy-MM-ddTH:mm:ss.fffK";
                        IsoDateTimeConverter dateTimeConverter = new IsoDateTimeConverter { DateTimeFormat = dateFormat };
                        return JsonConvert.DeserializeObject<ProductConfigCollection>(jsonString, dateTimeConverter);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug(string.Format("Device list not available or could not be parsed {0}, stacktrace: {1}", e, e.StackTrace));
            }
            return null;
        }

        /// <summary>
        /// Creates the folder if needed, then overwrites the file, because FileMode.Create
        /// truncates it. The file is held with no sharing while it is written.
        /// </summary>
        public async Task SaveConfigListToFile(string jsonString)
        {
            string filePath = GetConfigFilePath();
            DirectoryInfo configFileDir = new FileInfo(filePath).Directory;
            if (!configFileDir.Exists)
            {
                Directory.CreateDirectory(configFileDir.FullName);
            }

            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            using (var sw = new StreamWriter(stream))
            {
                await sw.WriteAsync(jsonString);
            }
        }

        /// <summary>
        /// Lists only entries that have a view model class path; a missing list gives an empty
        /// result.
        /// </summary>
        public async Task<List<string>> GetSupportedProducts()
        {
            ProductConfigCollection productConfigs = await CheckAndRetrieveProductConfigAsync();
            if (productConfigs?.Configs == null) return new List<string>();
            return productConfigs.Configs.Where(p => p.DeviceViewModelClassPath != null).Select(p => p.DeviceName).ToList();
        }

        /// <summary>
        /// Also includes entries flagged AllowBeta, even when they have no view model class path.
        /// </summary>
        public async Task<List<string>> GetSupportedProductsIncludingBeta()
        {
            ProductConfigCollection productConfigs = await CheckAndRetrieveProductConfigAsync();
            if (productConfigs?.Configs == null) return new List<string>();
            return productConfigs.Configs.Where(p => p.DeviceViewModelClassPath != null || p.AllowBeta).Select(p => p.DeviceName).ToList();
        }
    }
}
