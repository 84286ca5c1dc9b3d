/*
 * Tests product-config lookup and package update, with ListRetriever standing in for downloads.
 * ListRetriever writes one fixed JSON text to whatever destination it is asked for and counts its
 * calls, so a test can tell whether a lookup downloaded a list or did not. Both tests use the
 * shared ProductConfigService and ProductPackageManager instances and replace their FileRetriever,
 * so that setting carries over between tests. Each test deletes the files it creates in a finally
 * block.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Talrerio.Platform.Network;
using Talrerio.SBConnect2.DeviceLibrary;
using Talrerio.SBConnect2.Services;
using Xunit;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.Tests
{
    /// <summary>Serves a fixed product list as the downloaded file and counts the downloads.</summary>
    public class ListRetriever : IFileRetriever
    {
        /// <summary>
        /// Incremented once per RetrieveFile call; the first test reads it to show whether a
        /// download happened.
        /// </summary>
        public int Downloads;
        private readonly string json;
        public ListRetriever(string json) { this.json = json; }

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            Downloads++;
            // The uri is ignored, so every request receives the same text, written over fileDest.
            File.WriteAllText(fileDest, json);
            return Task.FromResult(true);
        }
    }

    public class ProductConfigServiceTests
    {
        [Fact]
        public async Task OfflineDevice_GetsTheBuiltInList_OthersTheDownloadedOne()
        {
            string saved = Path.Combine(DeploymentUtils.GetProductsFolder(), "SBCDProducts.json");
            // Removing the saved list first makes the first lookup that needs the list download
            // it.
            File.Delete(saved);
            var retriever = new ListRetriever("{\"Configs\":[{\"DeviceName\":\"G6\",\"DeviceAssemblyName\":\"G6Lib\",\"DeviceAssemblyVersion\":\"2.0\",\"DeviceViewModelClassPath\":\"G6.VM\",\"UpdateURL\":\"\",\"Hash\":\"a b\"}]}");
            ProductConfigService service = ProductConfigService.Instance;
            service.FileRetriever = retriever;
            try
            {
                // SBX2Offline resolves without calling the retriever, so Downloads stays at 0.
                var offline = await service.GetProductConfigAsync("SBX2Offline");
                Assert.Equal("Talrerio.SBConnect2.SBX2Offline.ViewModels.SBX2OfflineViewModel", offline.DeviceViewModelClassPath);
                Assert.Equal(0, retriever.Downloads);

                var online = await service.GetProductConfigAsync("G6");
                Assert.Equal("G6Lib", online.DeviceAssemblyName);
                // The list stores the hash as "a b", and the test expects it back as "AB".
                Assert.Equal("AB", online.Hash);
                Assert.Equal(1, retriever.Downloads);
                Assert.True(File.Exists(saved));

                // Once downloaded, a name missing from the list gives null and no second download.
                Assert.Null(await service.GetProductConfigAsync("Unknown"));
                Assert.Equal(1, retriever.Downloads);
            }
            finally
            {
                File.Delete(saved);
            }
        }

        [Fact]
        public async Task PackageFailingValidation_LeavesTheInstalledLibraryInPlace()
        {
            // An older library (file version 0.9) is installed; the package that comes down is no match for the hash.
            string folder = DeploymentUtils.GetProductFolder("SBX2Offline");
            // The path is joined with a backslash and then made absolute through FileInfo.
            string library = new FileInfo(folder + "\\Talrerio.SBConnect2.SBX2Offline.dll").FullName;
            Directory.CreateDirectory(folder);
            // Copies the test assembly to the library path so a real DLL with known bytes is in
            // place; older keeps those bytes for the comparison after the update.
            File.Copy(typeof(ProductConfigServiceTests).Assembly.Location, library, true);
            byte[] older = File.ReadAllBytes(library);
            ProductConfigService.Instance.FileRetriever = new ListRetriever("");
            // The config service gets an empty text, and the package retriever gets text that is
            // not a valid package.
            ProductPackageManager.Instance.FileRetriever = new ListRetriever("not a package");
            var config = new ProductViewModelConfig("SBX2Offline", "Talrerio.SBConnect2.SBX2Offline", "1.0.0.0", "Talrerio.SBConnect2.SBX2Offline.ViewModels.SBX2OfflineViewModel", "", "");
            try
            {
                // The update must fail with WebException, and the installed library must keep its
                // original bytes.
                await Assert.ThrowsAsync<WebException>(() => ProductPackageManager.Instance.CheckAndUpdateProductPackage(config));
                Assert.Equal(older, File.ReadAllBytes(library));
            }
            finally
            {
                File.Delete(library);
                // Also removes a backup of the library in case the update left one.
                File.Delete(library + ".bkp");
                Directory.Delete(folder, true);
            }
        }
    }
}
