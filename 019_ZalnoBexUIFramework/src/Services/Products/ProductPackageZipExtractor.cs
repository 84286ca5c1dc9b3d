using System.IO;
using System.IO.Compression;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Unpacks a product package into a folder, replacing files already there. A file that cannot be
    /// replaced (a library in use) raises UpdateExistingLibraryFailedException.
    /// </summary>
    public class ProductPackageZipExtractor : IProductPackageZipExtractor
    {
        public void ExtractProductPackage(string extractFoler, string bundleFile)
        {
            using (var archive = ZipFile.OpenRead(bundleFile))
            {
                foreach (var entry in archive.Entries)
                {
                    string target = Path.Combine(extractFoler, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    if (entry.Name.Length == 0)
                    {
                        continue;
                    }
                    try
                    {
                        entry.ExtractToFile(target, true);
                    }
                    catch (IOException e)
                    {
                        throw new UpdateExistingLibraryFailedException("Cannot replace " + target, e);
                    }
                }
            }
        }
    }
}
