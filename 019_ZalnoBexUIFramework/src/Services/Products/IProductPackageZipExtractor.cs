/*
 * Extracts a product bundle file into the given folder.
 */
namespace ZalnoBex.UI.Framework.Services.Products
{
    public interface IProductPackageZipExtractor
    {
        void ExtractProductPackage(string extractFoler, string bundleFile);
    }
}
