using System.Net;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Raises DownloadProgressChanged while product files are downloaded during loading.
    /// </summary>
    public interface IProductPackageManager
    {
        /// <summary>
        /// asynchronously loads product view model
        /// </summary>
        Task<ProductViewModel> LoadProductViewModel(Device device);

        /// <summary>
        /// Updated pending product module installs using information from registry
        /// </summary>
        /// <returns></returns>
        Task CheckAndUpdatePendigInstalls();

        /// <summary>
        /// On product file dowload progress changed
        /// </summary>
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
    }
}
