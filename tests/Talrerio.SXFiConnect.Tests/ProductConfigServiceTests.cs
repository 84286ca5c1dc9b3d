/*
 * Tests the product configuration service and the package manager with file retrievers that write
 * fixed text or bytes in place of a download. The service holds a cached list in memory, a saved
 * list on disk and a flag marking that a download has already happened; Reset clears all three,
 * and each class calls it in both its constructor and Dispose. Entry and List build the JSON by
 * hand, so a test can choose each entry's version and hash and the list's age. All three classes
 * share one collection, so they never run alongside each other over the shared singletons and
 * folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Talrerio.Platform.Network;
using Talrerio.SXFiConnect.DeviceLibrary;
using Talrerio.SXFiConnect.Services;
using Xunit;
using ZalnoBex.UI.Framework.Utils;

namespace Talrerio.SXFiConnect.Tests
{
    /// <summary>Writes a fixed text as the downloaded file (or fails like the network) and records each uri.</summary>
    public class TextFileRetriever : IFileRetriever
    {
        /// <summary>
        /// A null text makes every retrieval fail with WebException.
        /// </summary>
        private readonly string text;
        public List<string> Uris { get; } = new List<string>();
        public TextFileRetriever(string text) { this.text = text; }

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            // The uri is recorded before the failure check, so failed attempts are counted as
            // well.
            Uris.Add(uri);
            if (text == null) throw new WebException("offline");
            File.WriteAllText(fileDest, text);
            return Task.FromResult(true);
        }
    }

    /// <summary>Writes fixed bytes as the downloaded file.</summary>
    public class BytesFileRetriever : IFileRetriever
    {
        private readonly byte[] bytes;
        public BytesFileRetriever(byte[] bytes) { this.bytes = bytes; }

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            File.WriteAllBytes(fileDest, bytes);
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// The service is the program's singleton and keeps its list in the products folder under
    /// SXFiProducts.json; each test starts from an empty cache and no saved list.
    /// </summary>
    [Collection("ProductConfigService")]
    public class ProductConfigServiceTests : IDisposable
    {
        internal static string SavedFile => Path.Combine(DeploymentUtils.GetProductsFolder(), ProductConfigService.PRODUCTCONFIGFILE);

        private readonly ProductConfigService service = ProductConfigService.Instance;

        public ProductConfigServiceTests()
        {
            Reset();
        }

        public void Dispose() => Reset();

        internal static void Reset()
        {
            File.Delete(SavedFile);
            // CachedConfigList is non-public and is cleared by reflection; without this, a list
            // loaded by an earlier test would answer the next one.
            typeof(ProductConfigService).GetProperty("CachedConfigList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ProductConfigService.Instance, null);
            // Clearing the flag lets the next test download again.
            ProductConfigService.Instance.configHasBeenDownloaded = false;
        }

        internal static void Save(string json)
        {
            Directory.CreateDirectory(DeploymentUtils.GetProductsFolder());
            File.WriteAllText(SavedFile, json);
        }

        /// <summary>
        /// Every entry's hash is "ab cd", lower case with a space, and its update URL is built from
        /// the name; the tests expect the service to return the hash as "ABCD".
        /// </summary>
        internal static string Entry(string name, string version) =>
            "{\"DeviceName\":\"" + name + "\",\"DeviceAssemblyName\":\"" + name + "\",\"DeviceAssemblyVersion\":\"" + version +
            "\",\"DeviceViewModelClassPath\":\"" + name + ".VM\",\"UpdateURL\":\"http://127.0.0.1/" + name + ".zip\",\"Hash\":\"ab cd\"}";

        /// <summary>
        /// The "fff" and "K" parts keep the milliseconds and the offset, so the list's age reads
        /// back as it was written.
        /// </summary>
        internal static string List(DateTime updated, params string[] entries) =>
            "{\"LastUpdated\":\"" + updated.ToString("yyyy-MM-ddTHH:mm:ss.fffK") + "\",\"Configs\":[" + string.Join(",", entries) + "]}";

        [Fact]
        public async Task GetProductConfigAsync_ReadsTheDeviceFromTheSavedList()
        {
            // A list saved just now counts as fresh, so Dev1 comes from it and nothing is
            // downloaded.
            Save(List(DateTime.Now, Entry("Other", "1.0"), Entry("Dev1", "2.1")));
            var retriever = new TextFileRetriever(null);
            service.FileRetriever = retriever;

            var config = await service.GetProductConfigAsync("Dev1");

            Assert.Equal("Dev1.VM", config.DeviceViewModelClassPath);
            Assert.Equal("ABCD", config.Hash);
            Assert.Empty(retriever.Uris);
        }

        [Fact]
        public async Task GetProductConfigAsync_AnswersTheOfflineDeviceFromTheBuiltInList()
        {
            service.FileRetriever = new TextFileRetriever(null);

            // The built-in entry answers even though any download here would fail.
            var config = await service.GetProductConfigAsync("SXFiOffline");

            Assert.Equal("Talrerio.SXFiConnect.SXFiOffline.ViewModels.SXFiOfflineViewModel", config.DeviceViewModelClassPath);
        }

        [Fact]
        public async Task GetProductConfigAsync_UnknownDevice_DownloadsOnceThenReturnsNull()
        {
            Save(List(DateTime.Now, Entry("Dev1", "2.1")));
            var retriever = new TextFileRetriever(List(DateTime.Now, Entry("Dev1", "2.2"), Entry("Dev2", "1.0")));
            service.FileRetriever = retriever;

            // Unknown is missing from the fresh saved list, so the service downloads once;
            // Unknown2 finds the download flag set and gets null with no second attempt, and Dev2
            // is then served from the downloaded list.
            Assert.Null(await service.GetProductConfigAsync("Unknown"));
            Assert.Null(await service.GetProductConfigAsync("Unknown2"));
            Assert.Equal("1.0", (await service.GetProductConfigAsync("Dev2")).DeviceAssemblyVersion);

            Assert.Single(retriever.Uris);
            // The downloaded list replaces the saved file.
            Assert.Contains("Dev2", File.ReadAllText(SavedFile));
        }

        [Fact]
        public async Task GetProductConfigAsync_BrokenDownloadAndNoSavedList_GivesNull()
        {
            // With nothing saved and a download that does not parse, the lookup gives null and
            // does not throw.
            service.FileRetriever = new TextFileRetriever("{ not json");

            Assert.Null(await service.GetProductConfigAsync("Dev1"));
        }

        [Fact]
        public async Task GetProductConfigAsync_RefreshesAListOlderThanTheUpdateCycle()
        {
            // One day past the update cycle makes the saved list stale, so the downloaded 3.0 is
            // returned in place of the saved 2.1.
            Save(List(DateTime.Now.AddDays(-ProductConfigService.DAYS_UPDATE_CYCLE - 1), Entry("Dev1", "2.1")));
            service.FileRetriever = new TextFileRetriever(List(DateTime.Now, Entry("Dev1", "3.0")));

            Assert.Equal("3.0", (await service.GetProductConfigAsync("Dev1")).DeviceAssemblyVersion);
        }

        [Fact]
        public async Task GetProductConfigAsync_DownloadError_UsesStaleListOrRethrows()
        {
            Save(List(DateTime.Now.AddDays(-30), Entry("Dev1", "2.1")));
            service.FileRetriever = new TextFileRetriever(null);

            // The download fails, but Dev1 is still found in the old saved list; Dev2, which that
            // list lacks, lets the WebException through.
            Assert.Equal("2.1", (await service.GetProductConfigAsync("Dev1")).DeviceAssemblyVersion);
            await Assert.ThrowsAsync<WebException>(() => service.GetProductConfigAsync("Dev2"));
        }
    }

    /// <summary>
    /// Whether a product module is updated, decided from the app's version against the module's.
    /// </summary>
    [Collection("ProductConfigService")]
    public class ProductPackageVersionTests : IDisposable
    {
        public ProductPackageVersionTests() => ProductConfigServiceTests.Reset();

        public void Dispose() => ProductConfigServiceTests.Reset();

        [Fact]
        public async Task CheckAndUpdateProductPackage_ModuleNeedingANewerApp_KeepsTheInstalledCopy()
        {
            var retriever = new TextFileRetriever("package");
            ProductPackageManager.Instance.FileRetriever = retriever;

            var config = new ProductViewModelConfig("SXFiTestDev", "SXFiTestDev", "99.0.0.0", "SXFiTestDev.VM", "http://127.0.0.1/p.zip", "00");

            Assert.True(await ProductPackageManager.Instance.CheckAndUpdateProductPackage(config));
            Assert.Empty(retriever.Uris);
        }

        [Fact]
        public async Task CheckAndUpdateProductPackage_MissingModule_DownloadsAndRefusesAPackageWithAnotherHash()
        {
            ProductConfigService.Instance.FileRetriever = new TextFileRetriever(ProductConfigServiceTests.List(DateTime.Now, ProductConfigServiceTests.Entry("SXFiTestDev", "0.1.0.0")));
            var retriever = new TextFileRetriever("not the package");
            ProductPackageManager.Instance.FileRetriever = retriever;
            var config = new ProductViewModelConfig("SXFiTestDev", "SXFiTestDev", "0.1.0.0", "SXFiTestDev.VM", "http://127.0.0.1/old.zip", "00");

            var ex = await Assert.ThrowsAsync<WebException>(() => ProductPackageManager.Instance.CheckAndUpdateProductPackage(config));

            Assert.Contains("Validation failed", ex.Message);
            // The package is fetched from the URL in the downloaded list, not from the one in
            // config.
            Assert.Equal(new[] { "http://127.0.0.1/SXFiTestDev.zip" }, retriever.Uris);
            // The package that failed validation is not left in the products folder.
            Assert.False(File.Exists(Path.Combine(DeploymentUtils.GetProductsFolder(), "SXFiTestDev.zip")));
        }
    }

    /// <summary>
    /// Updating an installed module that is older than the listed one. This assembly, copied to the
    /// module's path, stands for the installed module (file version 0.9).
    /// </summary>
    [Collection("ProductConfigService")]
    public class ProductPackageUpdateTests : IDisposable
    {
        /// <summary>
        /// The absolute path of the module file inside the SXFiTestDev product folder.
        /// </summary>
        private readonly string module = new FileInfo(DeploymentUtils.GetProductFolder("SXFiTestDev") + "\\SXFiTestDev.dll").FullName;
        private readonly ProductViewModelConfig config = new ProductViewModelConfig("SXFiTestDev", "SXFiTestDev", "1.0.0.0", "SXFiTestDev.VM", "http://127.0.0.1/p.zip", "00");

        public ProductPackageUpdateTests()
        {
            ProductConfigServiceTests.Reset();
            Directory.CreateDirectory(DeploymentUtils.GetProductsFolder());
            // Overwrites any earlier copy, so each test starts from the same installed module.
            File.Copy(typeof(ProductPackageUpdateTests).Assembly.Location, module, true);
        }

        public void Dispose()
        {
            ProductConfigServiceTests.Reset();
            File.Delete(module);
            File.Delete(module + ".bkp");
        }

        private static void ListModule(string hash) =>
            ProductConfigService.Instance.FileRetriever = new TextFileRetriever(ProductConfigServiceTests.List(DateTime.Now, ProductConfigServiceTests.Entry("SXFiTestDev", "1.0.0.0").Replace("ab cd", hash)));

        [Fact]
        public async Task CheckAndUpdateProductPackage_PackageFailingValidation_LeavesTheInstalledModuleInPlace()
        {
            // Kept to show that the module's bytes are untouched after the failed update.
            byte[] installed = File.ReadAllBytes(module);
            ListModule("ab cd");
            ProductPackageManager.Instance.FileRetriever = new TextFileRetriever("not the package");

            await Assert.ThrowsAsync<WebException>(() => ProductPackageManager.Instance.CheckAndUpdateProductPackage(config));

            Assert.Equal(installed, File.ReadAllBytes(module));
        }

        [Fact]
        public async Task CheckAndUpdateProductPackage_BackupLeftByAnEarlierUpdate_DoesNotBlockTheNext()
        {
            // An earlier update that had to wait for a restart left its backup behind.
            File.WriteAllText(module + ".bkp", "earlier module");
            var package = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed, which is
            // when the archive finishes writing itself; the entry is named by the module's path
            // relative to the products folder, and the extra 1 in the Substring skips the
            // separator.
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(module.Substring(new FileInfo(DeploymentUtils.GetProductsFolder()).FullName.Length + 1)).Open()))
            {
                writer.Write("new module");
            }
            // The MD5 is taken over the finished zip; BitConverter writes pairs joined by hyphens,
            // and replacing them with spaces gives the spaced form the list uses.
            ListModule(BitConverter.ToString(MD5.Create().ComputeHash(package.ToArray())).Replace("-", " "));
            ProductPackageManager.Instance.FileRetriever = new BytesFileRetriever(package.ToArray());

            Assert.True(await ProductPackageManager.Instance.CheckAndUpdateProductPackage(config));

            Assert.Equal("new module", File.ReadAllText(module));
            // The leftover backup does not stop the update, and no backup remains once the new
            // module is in place.
            Assert.False(File.Exists(module + ".bkp"));
        }
    }
}
