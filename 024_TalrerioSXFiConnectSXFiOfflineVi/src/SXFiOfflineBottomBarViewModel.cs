/*
 * Bottom bar for a device whose Init override is empty and does not call the base Init.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;

namespace Talrerio.SXFiConnect.SXFiOffline.ViewModels
{
    public class SXFiOfflineBottomBarViewModel : BottomBarViewModel
    {
        public SXFiOfflineBottomBarViewModel(Device device) : base(device)
        {
        }

        protected override void Init()
        {
        }
    }
}
