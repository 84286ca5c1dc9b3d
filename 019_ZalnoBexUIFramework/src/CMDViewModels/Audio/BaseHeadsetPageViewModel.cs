/*
 * Reuses the digital page's setup but binds the first headset render endpoint and hides the
 * DigitalEx text.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;
using System.Linq;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    public class BaseHeadsetPageViewModel : BaseDigitalPageViewModel
    {
        public override bool IsDigitalExVisible => false;

        public BaseHeadsetPageViewModel(Device device) : base(device)
        {
        }

        /// <summary>
        /// Called from the base constructor through Init, so it can rely only on base-class state
        /// such as mixerDeviceEndpoints.
        /// </summary>
        protected override DeviceEndpoint GetDeviceEndpoint()
        {
            return mixerDeviceEndpoints.FirstOrDefault(p => p.EndpointFormFactor == EndpointFormFactor.Headset && p.DataFlow == EDataFlow.Render);
        }
    }
}
