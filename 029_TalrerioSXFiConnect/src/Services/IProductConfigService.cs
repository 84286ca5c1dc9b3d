/*
 * Contract for looking up a device's product configuration, optionally forcing a fresh download of
 * the list.
 */
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SXFiConnect.DeviceLibrary;
using System.Threading.Tasks;

namespace Talrerio.SXFiConnect.Services
{
    public interface IProductConfigService
    {
        Task<ProductViewModelConfig> GetProductConfigAsync(string deviceName, bool forceDownload = false);
    }
}
