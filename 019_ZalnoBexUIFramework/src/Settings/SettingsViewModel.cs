using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Cloud.Services;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Settings;
using Talrerio.Platform.Storage;
using Talrerio.UI.Framework.AppDetect;
using ZalnoBex.UI.Framework.Base;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Properties;
using ZalnoBex.UI.Framework.Resources;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;
using Newtonsoft.Json;
using System.ServiceProcess;
using System.Windows;
using Ext = ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Devices.Extensions;
using System.Net.Http;
using Talrerio.Platform.Settings.Shortcuts;
using Talrerio.Platform.Settings.Launching;
using Localization = ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Localization;
using Talrerio.Platform.EventLogger;
using Talrerio.Platform.EventLogger.MessageBase;
using Windows.System;
using Microsoft.Win32;

namespace ZalnoBex.UI.Framework.Settings
{
    /// <summary>
    /// Receives true when an update is available.
    /// </summary>
    public delegate void UpdateAvailableDelegate(bool updateAvailable);
}
