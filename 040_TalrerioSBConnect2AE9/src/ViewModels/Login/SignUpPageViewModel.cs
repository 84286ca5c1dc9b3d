/*
 * Sign-up page view model that replaces two base dialogs and names the sign-in page key. Both
 * dialogs show localized text in an OK/Cancel box and pick their title by whether the device name
 * appears in Constants.SBCommandProductsName.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Login;
using GalaSoft.MvvmLight.Threading;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using System;
using System.Windows;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    public class SignUpPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.SignUpPageViewModel
    {
        public SignUpPageViewModel(Device device)
            : base(device)
        {
        }

        protected override void  OpenEUGDPR()
        {
            // A device name found in that list gets the first title; any other device gets the
            // second.
            string title = Constants.SBCommandProductsName.Contains(device.DeviceName) ? "Sound Blaster Command" : "Sound Blaster AE-9PE Control";
            Utility.ShowSpecialMessageBox(Utility.GetLocalizedValue<string>("resEUGDPRMsg1"), Utility.GetLocalizedValue<string>("resEUGDPRMsg2"),
                title, MessageBoxButton.OKCancel);
        }

        protected override void LearnMore()
        {
            string title = Constants.SBCommandProductsName.Contains(device.DeviceName) ? "Sound Blaster Command" : "Sound Blaster AE-9PE Control";
            // The second message is empty here; only one localized text is shown.
            Utility.ShowSpecialMessageBox(Utility.GetLocalizedValue<string>("resLearnMoreMsg1"), "", title, MessageBoxButton.OKCancel);
        }

        /// <summary>
        /// Same key that LoginPageViewModel uses for its sign-in tab and mapper entry.
        /// </summary>
        public override string SignInPageName => "resLoginTitle";
    }
}
