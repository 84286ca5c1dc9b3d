using System.IO;
using System.Threading.Tasks;
using Talrerio.Platform.Network;
using Talrerio.SBConnect2.Services;
using Xunit;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.Tests
{
    /// <summary>Serves a fixed product list as the downloaded file and counts the downloads.</summary>
    public class ListRetriever : IFileRetriever
    {
        public int Downloads;
        private readonly string json;
        public ListRetriever(string json) { this.json = json; }

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            Downloads++;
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
            File.Delete(saved);
            var retriever = new ListRetriever("{\"Configs\":[{\"DeviceName\":\"G6\",\"DeviceAssemblyName\":\"G6Lib\",\"DeviceAssemblyVersion\":\"2.0\",\"DeviceViewModelClassPath\":\"G6.VM\",\"UpdateURL\":\"\",\"Hash\":\"a b\"}]}");
            ProductConfigService service = ProductConfigService.Instance;
            service.FileRetriever = retriever;
            try
            {
                var offline = await service.GetProductConfigAsync("SBX2Offline");
                Assert.Equal("Talrerio.SBConnect2.SBX2Offline.ViewModels.SBX2OfflineViewModel", offline.DeviceViewModelClassPath);
                Assert.Equal(0, retriever.Downloads);

                var online = await service.GetProductConfigAsync("G6");
                Assert.Equal("G6Lib", online.DeviceAssemblyName);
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
    }
}
