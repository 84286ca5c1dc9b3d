/*
 * Declares a callback signature that takes a group name and a page name and returns nothing.
 */
using Talrerio.Platform.Devices.Features;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Talrerio.SXFiConnect.SX.ViewModels.Dashboard
{
    public delegate void ProductPageNavigatingDelegate(string groupName, string pageName);
}
