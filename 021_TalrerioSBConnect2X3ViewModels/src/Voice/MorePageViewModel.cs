/*
 * Voice page view model that, for devices named G3 or G4, gives the What U Hear input its
 * localized name. The name is applied both through RenameWUH and again on each UI language change.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Voice;
using ZalnoBex.UI.Framework.Utils;
using System.Linq;

namespace Talrerio.SBConnect2.X3.ViewModels.Voice
{
    public class MorePageViewModel : BaseMorePageViewModel
    {
        public MorePageViewModel(Device device)
            : base(device)
        {

        }

        protected override string RenameWUH()
        {
            if (device.DeviceName == "G3" || device.DeviceName == "G4")
            {
                return Utility.GetLocalizedValue<string>("resWhatUHear");
            }

            // Devices with any other name get an empty string.
            return string.Empty;
        }

        protected override void OnUILanguageChanged()
        {
            // The base handler runs first, so the name set below is the last one written for that
            // endpoint.
            base.OnUILanguageChanged();

            if (device.DeviceName == "G3" || device.DeviceName == "G4")
            {
                if (MixerEndpointViewModels != null)
                {
                    // On G3/G4 the "What U Hear" entry is the endpoint whose form factor is
                    // Headset (the headset microphone form factor).
                    var whatUHearMixerEndpointVM = MixerEndpointViewModels.FirstOrDefault(e => e.DeviceEndpoint.EndpointFormFactor == EndpointFormFactor.Headset);

                    if (whatUHearMixerEndpointVM != null)
                    {
                        whatUHearMixerEndpointVM.EndpointName = Utility.GetLocalizedValue<string>("resWhatUHear");
                        // The notification is raised for the whole collection because only a
                        // property of one of its items changed.
                        RaisePropertyChanged(() => MixerEndpointViewModels);
                    }
                }
            }
        }
    }
}
