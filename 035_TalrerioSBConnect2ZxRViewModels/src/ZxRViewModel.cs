/*
 * Reuses the AE9 view model, naming the device "ZxR" and always showing the SBX title.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.SBConnect2.AE9.ViewModels;

namespace Talrerio.SBConnect2.ZxR.ViewModels
{
    public class ZxRViewModel : AE9ViewModel
    {
        public override bool IsSBXTitleShow => true;

        public ZxRViewModel(Device device) : base(device)
        {
            // Runs after the base constructor, so it replaces any product name set there.
            ProductName = "ZxR";
        }
    }
}
