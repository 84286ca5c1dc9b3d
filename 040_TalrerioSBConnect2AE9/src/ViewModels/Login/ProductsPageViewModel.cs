/*
 * Products page view model that forwards the device to its framework base class without adding
 * behaviour.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    public class ProductsPageViewModel : BaseProductsPageViewModel
    {
        public ProductsPageViewModel(Device device)
            : base(device)
        {
        }
    }
}
