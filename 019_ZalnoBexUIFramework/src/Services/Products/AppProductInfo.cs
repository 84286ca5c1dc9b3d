/*
 * Holds the software name and the local file and URL of its products configuration; the two config
 * values can be changed only from within this assembly.
 */
namespace ZalnoBex.UI.Framework.Services.Products
{
    public class AppProductInfo
    {
        public string SoftwareName { get; }

        public string ProductsConfigFile { get; internal set; }

        public string ProductsConfigUrl { get; internal set; }

        public AppProductInfo(string softwareName, string productsConfigFile, string productsConfigUrl)
        {
            this.SoftwareName = softwareName;
            this.ProductsConfigFile = productsConfigFile;
            this.ProductsConfigUrl = productsConfigUrl;
        }
    }
}
