/*
 * Tests ProductConfigService and ProductPackageManager. Covered are reading the saved product
 * list, merging it with a downloaded one, handling broken files, installing a package from a local
 * ProductServer, and the need to call Configure first. Configure points the shared service at a
 * file name unique to each test under the products folder, and Dispose deletes that file, so tests
 * do not see each other's saved lists. TextFileRetriever replaces the network: a null text throws
 * WebException, and any other text is written to the requested destination. Entry and List build
 * the list JSON, and each test picks the list's LastUpdated stamp and each entry's version to
 * steer the merge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Talrerio.Platform.Network;
using TalrerioProductServer;
using Xunit;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Tests
{
    /// <summary>Serves a fixed text as the downloaded file, or fails like the network.</summary>
    public class TextFileRetriever : IFileRetriever
    {
        private readonly string text;
        public TextFileRetriever(string text) { this.text = text; }

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            // Throws before writing anything, so the destination file is never created.
            if (text == null) throw new WebException("offline");
            File.WriteAllText(fileDest, text);
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// The service keeps its list under the products folder (DeploymentUtils), as in the program;
    /// each test uses its own file name there and deletes it afterwards.
    /// </summary>
    public class ProductConfigServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each fact gets its own GUID-prefixed
        /// file.
        /// </summary>
        private readonly string name = Guid.NewGuid() + "_Products.json";
        private string SavedFile => Path.Combine(DeploymentUtils.GetProductsFolder(), name);

        public void Dispose()
        {
            File.Delete(SavedFile);
        }

        private void Save(string json)
        {
            // The folder is created first because File.WriteAllText does not create missing
            // directories.
            Directory.CreateDirectory(DeploymentUtils.GetProductsFolder());
            File.WriteAllText(SavedFile, json);
        }

        /// <summary>
        /// The assembly name, view-model path and update URL are all built from name. dac becomes
        /// DeviceAssemblyVersion, and every entry carries the hash "ab cd".
        /// </summary>
        private static string Entry(string name, string dac) =>
            "{\"DeviceName\":\"" + name + "\",\"DeviceAssemblyName\":\"" + name + ".dll\",\"DeviceAssemblyVersion\":\"" + dac +
            "\",\"DeviceViewModelClassPath\":\"" + name + ".VM\",\"UpdateURL\":\"http://127.0.0.1/" + name + ".zip\",\"Hash\":\"ab cd\"}";

        /// <summary>
        /// The timestamp keeps milliseconds and the time-zone offset (K), so LastUpdated reads back
        /// as the same moment.
        /// </summary>
        private static string List(DateTime updated, params string[] entries) =>
            "{\"LastUpdated\":\"" + updated.ToString("yyyy-MM-ddTHH:mm:ss.fffK") + "\",\"Configs\":[" + string.Join(",", entries) + "]}";

        private ProductConfigService Configure()
        {
            var service = ProductConfigService.Instance;
            // The same name is used here and in SavedFile, so the tests read and write the file
            // the service uses.
            service.Configure(new AppProductInfo("Test App", name, "http://127.0.0.1/Products.json"));
            return service;
        }

        [Fact]
        public async Task GetProductConfigAsync_ReadsTheDeviceFromTheSavedList()
        {
            Save(List(DateTime.Now, Entry("Other", "1.0"), Entry("Dev1", "2.1")));
            var service = Configure();
            // The retriever is offline, so Dev1, the second entry, has to come from the saved
            // file. Its hash "ab cd" is expected back as "ABCD".
            service.FileRetriever = new TextFileRetriever(null);

            var config = await service.GetProductConfigAsync("Dev1");

            Assert.Equal("Dev1.VM", config.DeviceViewModelClassPath);
            Assert.Equal("2.1", config.DeviceAssemblyVersion);
            Assert.Equal("ABCD", config.Hash);
            Assert.Contains("Dev1", await service.GetSupportedProducts());
        }

        [Fact]
        public async Task RetrieveConfigList_KeepsLocalListWhenItsOwnEntryIsNewer_AndSavesIt()
        {
            var service = Configure();
            // The local list is 30 days old, but its own entry, Test App at 1.10, is higher than
            // the download's 1.9 when fields compare as numbers. So the local list wins.
            var local = JsonConvert.DeserializeObject<ProductConfigCollection>(List(DateTime.Now.AddDays(-30), Entry("Test App", "1.10"), Entry("Local", "1.0")));
            service.FileRetriever = new TextFileRetriever(List(DateTime.Now, Entry("Test App", "1.9")));

            var result = await service.RetrieveConfigListAsync(local);

            // The same object comes back, and it has also been saved with a LastUpdated stamp from
            // the last minute rather than from 30 days ago.
            Assert.Same(local, result);
            var saved = await service.LoadConfigListFromFile();
            Assert.Equal(new[] { "Test App", "Local" }, saved.Configs.Select(c => c.DeviceName));
            Assert.True(saved.LastUpdated > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public async Task RetrieveConfigList_TakesTheDownloadWhenItIsNewer()
        {
            var service = Configure();
            // This time the download's own entry, 1.10, beats the local 1.9, so the downloaded
            // list with its extra New entry is returned.
            var local = JsonConvert.DeserializeObject<ProductConfigCollection>(List(DateTime.Now, Entry("Test App", "1.9")));
            service.FileRetriever = new TextFileRetriever(List(DateTime.Now, Entry("Test App", "1.10"), Entry("New", "1.0")));

            var result = await service.RetrieveConfigListAsync(local);

            Assert.Equal(new[] { "Test App", "New" }, result.Configs.Select(c => c.DeviceName));
        }

        [Fact]
        public async Task RetrieveConfigList_BrokenDownloadLeavesSavedListAlone()
        {
            string saved = List(DateTime.Now, Entry("Dev1", "1.0"));
            Save(saved);
            var service = Configure();
            // The download is not valid JSON: the result must be null, the saved file must be
            // unchanged, and no file of the list's name may remain in the temp folder.
            service.FileRetriever = new TextFileRetriever("{ not json");

            Assert.Null(await service.RetrieveConfigListAsync(null));
            Assert.Equal(saved, File.ReadAllText(SavedFile));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), name)));
        }

        [Fact]
        public async Task LoadConfigList_MissingOrBrokenFileGivesNull()
        {
            var service = Configure();
            // Checked first with no file at all, then with a file holding a truncated JSON array.
            Assert.Null(await service.LoadConfigListFromFile());
            Save("[");
            Assert.Null(await service.LoadConfigListFromFile());
        }

        [Fact]
        public async Task PackageManager_InstallsAListedDevicesPackage_AndRefusesOneWhoseHashDiffers()
        {
            string folder = DeploymentUtils.GetProductFolder("AE9");
            using (var server = new ProductServer())
            {
                // The AE-9 plug-in of this build, copied beside the tests by the project reference.
                server.AddDevice("AE9", "AE9", AppDomain.CurrentDomain.BaseDirectory, "Talrerio.SBConnect2.AE9.ViewModels.AE9ViewModel", "Talrerio.SBConnect2.AE9");
                var service = ProductConfigService.Instance;
                // The list URL points at the local server, so the config is fetched over HTTP
                // through WebFileRetriever.
                service.Configure(new AppProductInfo("Test App", name, server.ListUrl));
                service.FileRetriever = new WebFileRetriever();
                var manager = ProductPackageManager.Instance;
                try
                {
                    var config = await service.GetProductConfigAsync("AE9", true);
                    byte[] package = server.Packages["AE9"];
                    byte[] altered = (byte[])package.Clone();
                    // Flipping the lowest bit of the last byte keeps the package's size but makes
                    // it differ from the published one.
                    altered[altered.Length - 1] ^= 1;

                    server.Packages["AE9"] = altered;
                    // The altered package must throw WebException and leave neither the product
                    // folder nor the downloaded AE9.zip behind.
                    await Assert.ThrowsAsync<WebException>(() => manager.CheckAndUpdateProductPackage(config, null));
                    Assert.False(Directory.Exists(folder));
                    Assert.False(File.Exists(Path.Combine(DeploymentUtils.GetProductsFolder(), "AE9.zip")));

                    server.Packages["AE9"] = package;
                    // With the original bytes restored, the install succeeds and leaves the
                    // plug-in DLL and a language folder.
                    Assert.True(await manager.CheckAndUpdateProductPackage(config, null));
                    Assert.True(File.Exists(Path.Combine(folder, "Talrerio.SBConnect2.AE9.dll")));
                    Assert.True(Directory.Exists(DeploymentUtils.GetProductLanguageFolder("AE9")));
                }
                finally
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    // The service is one per process: the other tests start from no cached list.
                    typeof(ProductConfigService).GetProperty("CachedConfigList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, null);
                }
            }
        }

        [Fact]
        public async Task GetSupportedProducts_WithoutAnyListGivesNone()
        {
            var service = Configure();
            // Clears the private cached list by reflection; the per-test saved file does not exist
            // and the download is broken, so no list can be found.
            typeof(ProductConfigService).GetProperty("CachedConfigList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, null);
            service.FileRetriever = new TextFileRetriever("{ not json");

            Assert.Empty(await service.GetSupportedProducts());
        }

        [Fact]
        public void Configure_IsRequiredBeforeUse()
        {
            // Configuring with null leaves the service unconfigured, so reading AppProductInfo
            // then throws NotConfiguredException.
            ProductConfigService.Instance.Configure(null);
            Assert.Throws<NotConfiguredException>(() => ProductConfigService.Instance.AppProductInfo);
        }
    }
}
