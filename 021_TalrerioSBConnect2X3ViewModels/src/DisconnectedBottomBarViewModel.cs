/*
 * Bottom-bar view model for a disconnected device. It holds one localized message and replaces it,
 * with a change notification, each time the UI language changes. Init does nothing.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;

namespace Talrerio.SBConnect2.X3.ViewModels
{
    public class DisconnectedBottomBarViewModel : BottomBarViewModel
    {
        public DisconnectedBottomBarViewModel(Device device) : base(device)
        {
        }

        public string Message { get; set; }

        protected override void Init()
        {
        }

        protected override void OnUILanguageChanged()
        {
            Message = Utility.GetLocalizedValue<string>("resNoSXFIDevice");
            RaisePropertyChanged(() => Message);
        }
    }
}
