/*
 * Specializes the AE9 device view model so the SBX title is always shown and the product name
 * reads Zx.
 */
using Talrerio.SBConnect2.AE9.ViewModels;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.Zx.ViewModels
{
    public class ZxViewModel : AE9ViewModel
    {
        public override bool IsSBXTitleShow
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The base constructor runs first, so this assignment overrides any product name it sets.
        /// </summary>
        public ZxViewModel(Device device) : base(device)
        {
            ProductName = "Zx";
        }
    }
}
