/*
 * Reuses X3ViewModel for a device, differing only in its product name.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.G3.ViewModels
{
    public class G3ViewModel : X3.ViewModels.X3ViewModel
    {
        public G3ViewModel(Device device) : base(device)
        {
            // Runs after the base constructor, so this value replaces any name set there.
            ProductName = "G3";
        }
    }
}
