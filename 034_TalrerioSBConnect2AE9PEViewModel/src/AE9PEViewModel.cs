/*
 * Reuses the AE-9 view model for a device and differs only in its product name.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.SBConnect2.AE9.ViewModels;

namespace Talrerio.SBConnect2.AE9PE.ViewModels
{
    public class AE9PEViewModel : AE9ViewModel
    {
        public AE9PEViewModel(Device device) : base(device)
        {
            // Runs after the base constructor, so this value replaces any product name the base
            // assigned.
            ProductName = "AE-9PE";
        }
    }
}
