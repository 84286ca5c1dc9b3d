/*
 * Sign-in page view model whose behaviour all comes from the framework base; the constructor only
 * assigns the FacebookAppID property after the base constructor has run.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Login;
using GalaSoft.MvvmLight.Threading;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    public class SignInPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.SignInPageViewModel
    {
        public SignInPageViewModel(Device device)
            : base(device)
        {
            FacebookAppID = "YOUR_FACEBOOK_APP_ID";
        }
    }
}
