/*
 * Gives the X3 product its own digital page type, adding nothing to the shared base.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;

namespace Talrerio.SBConnect2.X3.ViewModels.Audio
{
    public class DigitalPageViewModel : BaseDigitalPageViewModel
    {
        public DigitalPageViewModel(Device device) : base(device) { }
    }
}
