/*
 * Microphone page view model that returns true for IsRecordMuxProduct and ties IsMicPageAvailable
 * to the base IsPageAvailable; all else comes from the base.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Voice;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.AE9.ViewModels.Voice
{
    public class MicrophonePageViewModel : BaseMicrophonePageViewModel
    {
        public override bool IsRecordMuxProduct => true;

        public override bool IsMicPageAvailable => base.IsPageAvailable;

        public MicrophonePageViewModel(Device device)
            : base(device)
        {
        }
    }
}
