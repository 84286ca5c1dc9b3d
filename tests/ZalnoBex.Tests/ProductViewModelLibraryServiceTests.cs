using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Xunit;
using ZalnoBex.Services;

namespace ZalnoBex.Tests
{
    /// <summary>Hands out the package file the test made, whatever the update path says.</summary>
    public class PackageRetriever : IFileRetriever
    {
        private readonly string package;
        public PackageRetriever(string package) { this.package = package; }

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            File.Copy(package, fileDest);
            return Task.FromResult(true);
        }
    }

    public class ProductViewModelLibraryServiceTests
    {
        private readonly DefaultProductViewModelLibraryService service = DefaultProductViewModelLibraryService.Instance;
        private readonly string folder = DeploymentUtils.GetProductFolder("SBConV1");
        // The installed library as the service names it, and where the package entry lands (the same file on Windows).
        private string Library => new FileInfo($@"{folder}\ZalnoBex.SBConV1.dll").FullName;
        private string Extracted => Path.Combine(folder, "ZalnoBex.SBConV1.dll");

        [Fact]
        public async Task DeviceNames_MapToTheirConfigs_ExactAndCaseSensitive()
        {
            Assert.Equal("ZalnoBex.SBConV1", (await service.GetProductViewModelConfigTaskAsync("AppoGer")).DeviceAssemblyName);
            Assert.Equal("ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", (await service.GetProductViewModelConfigTaskAsync("Kratos2")).DeviceViewModelClassPath);
            Assert.Equal("ZalnoBex.AE5", (await service.GetProductViewModelConfigTaskAsync("AE5")).DeviceAssemblyName);
            Assert.Null(await service.GetProductViewModelConfigTaskAsync("appo"));
            Assert.Null(await service.GetProductViewModelConfigTaskAsync("Appo "));
        }

        [Fact]
        public async Task Update_ReplacesAnOlderLibraryOfTheSBConV1Family_OrKeepsItWhenExtractionFails()
        {
            string package = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            try
            {
                // An older library (file version 0.9) is installed in the shared SBConV1 folder.
                Directory.CreateDirectory(folder);
                File.Copy(typeof(ProductViewModelLibraryServiceTests).Assembly.Location, Library, true);
                byte[] older = File.ReadAllBytes(Library);

                // A package that is no zip fails to extract: the backup is put back.
                File.WriteAllText(package, "not a zip");
                service.FileRetriever = new PackageRetriever(package);
                await service.UpdateProductViewModelLibraryAsync("Cody");
                Assert.Equal(older, File.ReadAllBytes(Library));
                Assert.False(File.Exists(Library + ".bkp"));
                Assert.False(File.Exists(Library + ".zip"));

                // A good package for another family name is extracted into the same folder.
                File.Delete(package);
                using (ZipArchive zip = ZipFile.Open(package, ZipArchiveMode.Create))
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("ZalnoBex.SBConV1.dll").Open()))
                    writer.Write("new library");
                await service.UpdateProductViewModelLibraryAsync("AppoNor");
                Assert.Equal("new library", File.ReadAllText(Extracted));
                Assert.False(File.Exists(Library + ".bkp"));
                Assert.False(File.Exists(Library + ".zip"));
            }
            finally
            {
                File.Delete(package);
                File.Delete(Library);
                Directory.Delete(folder, true);
            }
        }
    }
}
