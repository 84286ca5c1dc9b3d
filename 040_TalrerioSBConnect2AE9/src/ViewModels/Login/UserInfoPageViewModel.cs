/*
 * A device-specific user-info page that changes only the base page's default photo, setting it to
 * the ImageSBCLogin resource.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.ViewModels.Login;
using Talrerio.Platform.Devices.Models;
using System.Linq.Expressions;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    public class UserInfoPageViewModel : BaseUserInfoPageViewModel
    {
        public UserInfoPageViewModel(Device device) : base(device)
        {
            defaultPhotoPath = @"ImageSBCLogin";
        }
    }
}
