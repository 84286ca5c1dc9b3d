/*
 * A digital decoder page for this device that adds nothing to its base class beyond the device
 * constructor.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Decoder;

namespace Talrerio.SBConnect2.G6.ViewModels.Decoder
{
    public class FentetiaDigitalPageViewModel : BaseFentetiaDigitalPageViewModel
    {
        public FentetiaDigitalPageViewModel(Device device) : base(device)
        {
        }
    }
}
