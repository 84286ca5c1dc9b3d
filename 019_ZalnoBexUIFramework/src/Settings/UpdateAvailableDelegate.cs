/*
 * Callback carrying whether an update is available. It has the same shape as
 * UpdateManagerUpdateAvailableDelegate, but the two are distinct delegate types, so one cannot be
 * assigned to the other without wrapping.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Storage;
using Talrerio.UI.Framework.AppDetect;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Resources;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;
using Newtonsoft.Json;
using System.ServiceProcess;
using System.Windows;
using Ext = ZalnoBex.UI.Framework.Utils;
using System.Net.Http;
using Localization = ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Localization;
using Microsoft.Win32;

namespace ZalnoBex.UI.Framework.Settings
{
    public delegate void UpdateAvailableDelegate(bool updateAvailable);
}
