using Talrerio.Platform.Network;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.SBConnect2.DeviceLibrary;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace Talrerio.SBConnect2.Services
{
	/// <summary>
	/// Service singleton for retrieving product config information from online or cache
	/// </summary>
	public class ProductConfigService : IProductConfigService
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static ProductConfigService Instance { get; } = new ProductConfigService();

		/// <summary>
		/// A cached list whose LastUpdated is more than this many days old counts as stale, e.g.
		/// one saved 15 days ago triggers a download.
		/// </summary>
		public const int DAYS_UPDATE_CYCLE = 14;

        /// <summary>
        /// Flag indicating an attempt to retrieve product config data
        /// has taken place yet since it is triggered from a webservice
        /// </summary>
        public bool configHasBeenDownloaded = false;

        private ProductConfigCollection CachedConfigList
		{
			get;
			set;
		}

		public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

		public VersionChecker VersionChecker { get; set; } = new VersionChecker();

		private ProductConfigService()
		{
		}

		private string GetConfigFilePath()
		{
			string appDataPath = DeploymentUtils.GetProductsFolder();
			return Path.Combine(appDataPath, "SBCDProducts.json");
		}

		/// <summary>
		/// Retrieves list of product configs from the internet
		/// </summary>
		/// <returns></returns>
		/// <exception cref="WebException" />
		public async Task<ProductConfigCollection> RetrieveConfigListAsync()
		{
			// Value of ?? does not matter, just not to override existing files in this location later.
			string filename = Path.Combine(Path.GetTempPath(), "SBCDProducts.json");
			// Stays null when the download reports failure, the file is empty or the JSON does not
			// parse. Exceptions from the retriever reach the caller.
			ProductConfigCollection updatedList = null;

			try
			{
				// The "ProductsConfigUrl" setting when the host sets it, otherwise the product's own list.
				string url = Constants.ProductsConfigUrlSetting ?? "https://files.vendor.example/bin/apps/swureleases/win/sbcommand/release/SBCDProducts.json";
				bool success = await FileRetriever.RetrieveFile(url, filename);

				if (success)
				{
					string jsonString;
					using (StreamReader reader = File.OpenText(filename))
					{
						jsonString = await reader.ReadToEndAsync();
					}
					if (!string.IsNullOrEmpty(jsonString))
					{
						updatedList = JsonConvert.DeserializeObject<ProductConfigCollection>(jsonString);
						// This format must match the one LoadConfigListFromFile parses with, or
						// the saved timestamp cannot be read back.
						JsonSerializerSettings settings = new JsonSerializerSettings() { DateFormatString = "yyyy-MM-ddTH:mm:ss.fffK" };
						// The download time replaces any LastUpdated in the downloaded file, so
						// the age check counts from this moment.
						updatedList.LastUpdated = DateTime.Now;

						string timeStampedJson = JsonConvert.SerializeObject(updatedList, settings);
						await SaveConfigListToFile(timeStampedJson);

						// Set only after the list was parsed and saved. Once true,
						// GetProductConfigAsync does not download again in this process.
						configHasBeenDownloaded = true;
					}
				}
			}
			catch (JsonException je)
			{
				Logger.Info($"Error when parsing downloaded product json", je);
			}
			finally
			{
				// The temp file is removed on every path, including when the retriever throws.
				if (File.Exists(filename))
				{
					File.Delete(filename);
				}
			}
			return updatedList;
		}

		/// <summary>
		/// The order is forced download, then the saved file, then a stale or missing-device check
		/// that may download once. Returns null when the device is still absent after a download in
		/// this process.
		/// </summary>
		public async Task<ProductViewModelConfig> GetProductConfigAsync(string deviceName, bool forceDownload = false)
		{
            if (forceDownload)
            {
                if (!configHasBeenDownloaded)
                {
                    try
                    {
                        // A failed retrieval can set the cache to null; the file load below then
                        // refills it.
                        CachedConfigList = await RetrieveConfigListAsync();
                    }
                    catch (WebException e)
                    {
                        Logger.Error($"Error downloading product config list. Error is {e}");
                    }
                }
            }
			// load products.json into cached variable 
			if (CachedConfigList == null)
			{
				CachedConfigList = await LoadConfigListFromFile();
			}
			// Check if the list is older than 14 days (Time to update the config), or the device is missing
			if (CachedConfigList == null ||
				CachedConfigList.LastUpdated < DateTime.Now - TimeSpan.FromDays(DAYS_UPDATE_CYCLE) ||
				CachedConfigList.Configs.Any(config => config.DeviceName.Equals(deviceName)) == false)
			{
				// If config list is updated, return online config, else return null

				// Chek if device is an offline device, if so, return it instead of attempting to get online config, otherwise we get a "device not found" when being offline
				if ("SBX2Offline".Equals(deviceName)) return GetOfflineConfigList().Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName));

                // Only the first stale or missing-device lookup downloads. Later ones return null
                // rather than retry.
                if (!configHasBeenDownloaded)
                {
                    try
                    {
                        ProductConfigCollection updatedList = await RetrieveConfigListAsync();
                        if (updatedList != null)
                            CachedConfigList = updatedList;
                    }
                    catch (WebException e)
                    {
                        Logger.Error($"Error downloading product config list. Error is {e}");
                        // The download error is rethrown only when no cached entry exists for the
                        // device; otherwise the stale cached entry is returned.
                        if (CachedConfigList == null || CachedConfigList.Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName)) == null)
                            throw e;
                    }
                }
				else
					return null;
			}
			// A null cache gives null rather than an exception.
			return CachedConfigList?.Configs.FirstOrDefault(config => config.DeviceName.Equals(deviceName)); ;
		}

		/// <summary>
		/// This method returns a fake Config list, for testing only
		/// </summary>
		private ProductConfigCollection GetOfflineConfigList()
        {
            // Built fresh on each call with an empty update URL and hash, so it never takes part
            // in the age check.
            ProductConfigCollection fakeList = new ProductConfigCollection();
            fakeList.LastUpdated = DateTime.Now;
            fakeList.Configs = new System.Collections.Generic.List<ProductViewModelConfig> {
                new ProductViewModelConfig("SBX2Offline", "Talrerio.SBConnect2.SBX2Offline", "1.0.0.0", "Talrerio.SBConnect2.SBX2Offline.ViewModels.SBX2OfflineViewModel", "", "")
            };
            return fakeList;
        }

        /// <summary>
        /// Loads List from file - if exists, or returns null
        /// </summary>
        public async Task<ProductConfigCollection> LoadConfigListFromFile()
		{
			// A missing file, a read error and a parse error all end in null and are logged only
			// at Debug level.
			try
			{
				using (StreamReader reader = File.OpenText(GetConfigFilePath()))
				{
					string jsonString = await reader.ReadToEndAsync();

					if (!string.IsNullOrEmpty(jsonString))
					{
						// Same format that RetrieveConfigListAsync writes with.
						string DateFormatString = "yyyy-MM-ddTH:mm:ss.fffK";
						IsoDateTimeConverter dateTimeConverter = new IsoDateTimeConverter { DateTimeFormat = DateFormatString };
						ProductConfigCollection fileList = JsonConvert.DeserializeObject<ProductConfigCollection>(jsonString, dateTimeConverter);
						return fileList;
					}
				}
			}
			catch (Exception e)
			{
				Logger.Debug($"Device list not available or could not be parsed {e}, stacktrace: {e.StackTrace}");
			}
			return null;
        }

		public async Task SaveConfigListToFile(string jsonString)
		{
			string filepath = GetConfigFilePath();
			FileInfo fileInfo = new FileInfo(filepath);
			DirectoryInfo configDirectory = fileInfo.Directory;
			// The products folder may not exist yet on the first save.
			if (configDirectory.Exists == false)
				Directory.CreateDirectory(configDirectory.FullName);
			// FileMode.Create truncates an existing file, and FileShare.None blocks readers until
			// the write completes.
			using (FileStream stream = new FileStream(filepath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
			{
				using (StreamWriter sw = new StreamWriter(stream))
				{
					await sw.WriteAsync(jsonString);
				}
			}
		}
	}
}
