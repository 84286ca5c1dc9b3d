using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// LastUpdated tells when the config was last refreshed.
    /// </summary>
    public interface IProductConfigService
    {
        DateTime LastUpdated { get; }

        /// <summary>
        /// Returns the config tree
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="forceDownload">forcefully download the file instead of using the local copy</param>
        /// <returns>product config tree</returns>
        Task<ProductViewModelConfig> GetProductConfigAsync(string deviceName, bool forceDownload = false);

        /// <summary>
        /// Returns the product names this app can load a config for.
        /// </summary>
        Task <List<string>> GetSupportedProducts();

        /// <summary>
        /// Must be called before the config is requested so the service knows the app's product
        /// info.
        /// </summary>
        void Configure(AppProductInfo appProductInfo);
    }
}
