/*
 * Wraps a device in the MB view model and overrides its product name at construction.
 */
using ZalnoBex.MB.ViewModels;
using Talrerio.Platform.Devices.Models;

namespace ZalnoBex.SBXOffline.ViewModels
{
    public class SBXOfflineViewModel : MBViewModel
    {
        public SBXOfflineViewModel(Device device)
            : base(device)
        {
            // This runs after the base constructor, so it replaces any product name the base set.
            this.ProductName = "";
        }
    }
}
