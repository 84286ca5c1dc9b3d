/*
 * Adapts the AE9 view model to the Z product by forcing the SBX title visible and naming the
 * product Z.
 */
using System.Windows;
using Talrerio.Platform.Devices.Models;
using Talrerio.SBConnect2.AE9.ViewModels;


namespace Talrerio.SBConnect2.Z.ViewModels
{
    public class ZViewModel : AE9ViewModel
    {
        public override bool IsSBXTitleShow
        {
            get
            {
                return true;
            }
        }

        public ZViewModel(Device device)
            : base(device)
        {
            // Runs after the base constructor, so it replaces any product name the base set.
            ProductName = "Z";
        }
    }
}
