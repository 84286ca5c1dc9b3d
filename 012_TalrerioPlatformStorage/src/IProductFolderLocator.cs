/*
 * Declares lookups for the shared and per-user products folders, either overall or for one named
 * product.
 */
namespace Talrerio.Platform.Storage
{
    public interface IProductFolderLocator
    {
        string GetProductsFolder();

        string GetProductFolder(string productName);

        string GetUserProductsFolder();

        string GetUserProductFolder(string productName);
    }
}
