/*
 * Digital-filter page for this device; it passes the device to BaseDigitalPageViewModel and adds
 * no behavior of its own.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;

namespace Talrerio.SBConnect2.AE9.ViewModels.Audio
{
    public class DigitalPageViewModel : BaseDigitalPageViewModel
    {
        #region Constructors
        public DigitalPageViewModel(Device device)
            : base(device)
        {

        }
        #endregion
    }
}
