/*
 * Scout mode page view model that hands the device to its framework base and adds nothing.
 */
using ZalnoBex.UI.Framework.CMDViewModels.ScoutMode;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.AE9.ViewModels.ScoutMode
{
    public class ScoutModePageViewModel : BaseScoutModePageViewModel
    {
        public ScoutModePageViewModel(Device device)
            : base(device)
        {
        }
    }
}
