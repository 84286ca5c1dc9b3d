/*
 * Dashboard page type for a device that adds nothing beyond the base product page.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;

namespace Talrerio.SXFiConnect.SXFiOffline.ViewModels
{
    public class DashboardPageViewModel : ProductPageViewModel
    {
        public DashboardPageViewModel(Device device) : base(device)
        {
        }
    }
}
