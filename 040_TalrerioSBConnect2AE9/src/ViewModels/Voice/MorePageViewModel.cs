/*
 * Page view model that only forwards the device to its framework base class.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Voice;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.AE9.ViewModels.Voice
{
    public class MorePageViewModel : BaseMorePageViewModel
    {
        public MorePageViewModel(Device device)
            : base(device)
        {
        }
    }
}
