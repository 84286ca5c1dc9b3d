/*
 * Contract for building a device's product view model from its installed package and for finishing
 * pending installs.
 */
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;
using System.Threading.Tasks;

namespace Talrerio.SXFiConnect.Services
{
    public interface IProductPackageManager
    {
        Task<ProductViewModel> LoadProductViewModel(Device device);

        Task CheckAndUpdatePendigInstalls();
    }
}
