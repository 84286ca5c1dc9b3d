/*
 * Page view model for a disconnected device that exposes one localized message. On every UI
 * language change it rebuilds the message by filling a localized format string with a fixed
 * literal.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;

namespace Talrerio.SBConnect2.X3.ViewModels
{
    public class DisconnectedPageViewModel : ProductPageViewModel
    {
        private string disconnectedMessage;

        public DisconnectedPageViewModel(Device device) : base(device)
        {

        }

        public string DisconnectedMessage
        {
            get
            {
                return disconnectedMessage;
            }
            set
            {
                disconnectedMessage = value;
                RaisePropertyChanged(() => DisconnectedMessage);
            }
        }

        protected override void OnUILanguageChanged()
        {
            // This writes the backing field and then raises the notification itself, so the change
            // is announced once rather than twice through the setter.
            disconnectedMessage = string.Format(Utility.GetLocalizedValue<string>("resSXFIBlockedByOtherApp"), "Sound Blaster Command");
            RaisePropertyChanged(() => DisconnectedMessage);
        }
    }
}
