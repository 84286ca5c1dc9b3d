/*
 * Keeps the list of product configurations that map each device name to its module assembly,
 * version, view model type and package location. The list is held in memory, stored as JSON under
 * the products folder, and downloadable from PRODUCTCONFIGFILE_URL. GetProductConfigAsync tries
 * memory, then the file, and downloads when the list is missing, stale or lacks the device. Each
 * successful download is stamped and saved to the file, and configHasBeenDownloaded stops
 * GetProductConfigAsync from downloading again.
 */
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Network;
using Talrerio.SXFiConnect.DeviceLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Talrerio.SXFiConnect.Services
{
    public class ProductConfigService : IProductConfigService
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The constructor is private, so all callers share this instance's cache and download
        /// flag.
        /// </summary>
        public static ProductConfigService Instance { get; } = new ProductConfigService();

        private ProductConfigCollection CachedConfigList { get; set; }

        public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

        public VersionChecker VersionChecker { get; set; } = new VersionChecker();

        public const string PRODUCTCONFIGFILE = "SXFiProducts.json";
        /// <summary>
        /// The "ProductsConfigUrl" setting when the host sets it, otherwise the product's own list.
        /// </summary>
        public static string PRODUCTCONFIGFILE_URL = Constants.ProductsConfigUrlSetting ?? "https://downloads.example/windows/v1.0/product/Products.json";

        /// <summary>
        /// Age in days after which a stored list is stale; a list stamped 20 days ago is older than
        /// 14 days and triggers a download.
        /// </summary>
        public const int DAYS_UPDATE_CYCLE = 14;

        /// <summary>
        /// Set only after a downloaded list was parsed and saved.
        /// </summary>
        public bool configHasBeenDownloaded;

        private ProductConfigService()
        {            
        }

        private string GetConfigFilePath()
        {
            string folder = DeploymentUtils.GetProductsFolder();
            return Path.Combine(folder, PRODUCTCONFIGFILE);
        }

        /// <summary>
        /// Downloads to a temp file, parses it, stamps LastUpdated with the current time and saves
        /// it. The result is null when the retriever reports failure, the file is empty or parsing
        /// fails; other exceptions from the retriever propagate. The temp file is removed in every
        /// case.
        /// </summary>
        public async Task<ProductConfigCollection> RetrieveConfigListAsync()
        {
            string outputFile = Path.Combine(Path.GetTempPath(), PRODUCTCONFIGFILE);
            ProductConfigCollection updatedList = null;
            try
            {
                if (await FileRetriever.RetrieveFile(PRODUCTCONFIGFILE_URL, outputFile))
                {
                    string jsonString = null;
                    using (StreamReader reader = File.OpenText(outputFile))
                    {
                        jsonString = await reader.ReadToEndAsync();
                    }
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        updatedList = JsonConvert.DeserializeObject<ProductConfigCollection>(jsonString);
                        // Dates are saved in the same pattern that LoadConfigListFromFile parses,
                        // so the stamp survives the round trip.
                        var settings = new JsonSerializerSettings
                        {
                            DateFormatString = "yyyy-MM-ddTH:mm:ss.fffK"
                        };
                        updatedList.LastUpdated = DateTime.Now;
                        string json = JsonConvert.SerializeObject(updatedList, settings);
                        await SaveConfigListToFile(json);
                        configHasBeenDownloaded = true;
                    }
                }
            }
            catch (JsonException jex)
            {
                Logger.Info("Error when parsing downloaded product json", jex);
            }
            finally
            {
                if (File.Exists(outputFile))
                {
                    File.Delete(outputFile);
                }
            }
            return updatedList;
        }

        /// <summary>
        /// Matches device names exactly and case-sensitively. Example: with no cache and a saved
        /// file stamped 20 days ago, the file is loaded, judged stale, and a download replaces it
        /// if none has succeeded yet.
        /// </summary>
        public async Task<ProductViewModelConfig> GetProductConfigAsync(string deviceName, bool forceDownload = false)
        {           
            // A failed parse leaves the cache null, so the saved file is read next.
            if (forceDownload && !configHasBeenDownloaded)
            {
                CachedConfigList = await RetrieveConfigListAsync();
            }

            if (CachedConfigList == null)
            {
                CachedConfigList = await LoadConfigListFromFile();
            }

            if (CachedConfigList == null ||
                CachedConfigList.LastUpdated < DateTime.Now - TimeSpan.FromDays(DAYS_UPDATE_CYCLE) ||
                !CachedConfigList.Configs.Any(config => config.DeviceName.Equals(deviceName)))
            {
                // The offline device is answered from the built-in list.
                if ("SXFiOffline".Equals(deviceName))
                    return GetOfflineConfigList().Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName));

                // After a successful download no further attempt is made, and a device still
                // missing from the list gets null.
                if (!configHasBeenDownloaded)
                {
                    try
                    {
                        var config = await RetrieveConfigListAsync();
                        if (config != null)
                        {
                            CachedConfigList = config;
                        }
                    }
                    catch (System.Net.WebException wex)
                    {
                        Logger.Error($"Error downloading product config list. Error is {wex}");
                        // A network failure is tolerated only when the existing cache still holds
                        // the device, which then falls through to the lookup below.
                        if (CachedConfigList == null || CachedConfigList.Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName)) == null)
                        {
                            throw wex;
                        }
                    }
                }
                else
                {
                    return null;                    
                }
            }
            return CachedConfigList?.Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName));
        }

        /// <summary>
        /// Built-in list holding only the offline entry; it is neither cached nor saved.
        /// </summary>
        private ProductConfigCollection GetOfflineConfigList()
        {
            var offlineConfig = new ProductConfigCollection();
            offlineConfig.LastUpdated = DateTime.Now;
            offlineConfig.Configs = new List<ProductViewModelConfig>();
            offlineConfig.Configs.Add(new ProductViewModelConfig("SXFiOffline", "Talrerio.SXFiConnect.SXFiOffline", "1.0.0.0",
                "Talrerio.SXFiConnect.SXFiOffline.ViewModels.SXFiOfflineViewModel", "", ""));
            return offlineConfig;
        }

        /// <summary>
        /// A missing or unreadable file or bad JSON is logged at debug level and yields null, as
        /// does an empty file.
        /// </summary>
        public async Task<ProductConfigCollection> LoadConfigListFromFile()
        {
            try
            {
                using (StreamReader reader = File.OpenText(GetConfigFilePath()))
                {
                    var jsonString = await reader.ReadToEndAsync();
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        const string format = "yyyy-MM-ddTH:mm:ss.fffK";
                        var converter = new IsoDateTimeConverter { DateTimeFormat = format };
                        return JsonConvert.DeserializeObject<ProductConfigCollection>(jsonString, converter);
                    }
                }      
            }
            catch (Exception x)
            {
                Logger.Debug($"Device list not available or could not be parsed {x}, stacktrace: {x.StackTrace}");
            }
            return null;
        }

        /// <summary>
        /// Creates the products folder if needed and replaces any existing file, holding it
        /// exclusively while writing.
        /// </summary>
        public async Task SaveConfigListToFile(string jsonString)
        {
            string path = GetConfigFilePath();
            DirectoryInfo dinfo = new FileInfo(path).Directory;
            if (!dinfo.Exists)
            {
                Directory.CreateDirectory(dinfo.FullName);
            }
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    await sw.WriteAsync(jsonString);
                }
            }
        }
    }
}
