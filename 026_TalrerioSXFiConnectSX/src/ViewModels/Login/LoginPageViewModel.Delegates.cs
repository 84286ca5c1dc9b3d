using Talrerio.Platform.Cloud;
using Talrerio.Platform.Profiles;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight.Command;
using System;

namespace Talrerio.SXFiConnect.SX.ViewModels.Login
{
    /// <summary>
    /// Page navigating delegate
    /// </summary>
    /// <param name="pageName">Target page name</param>
    public delegate void ProductPageNavigatingDelegate(string pageName);

    /// <summary>
    /// Update user name delegate
    /// </summary>
    /// <param name="strUserName">user name</param>
    /// <param name="photoPath">user photo path</param>
    public delegate void UpdateUserNameEventHandler(string strUserName, string photoPath);

    /// <summary>
    /// refresh User Name EventHandler
    /// </summary>
    public delegate void RefreshUserNameEventHandler();
}
