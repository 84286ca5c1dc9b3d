/*
 * The two SXFI members belong to different enums with different values, 0 and 2, and neither
 * converts to the other.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Services;
using log4net;
using Newtonsoft.Json;
using System.ServiceProcess;
using System.Windows;
using Talrerio.Platform.Lighting;

namespace ZalnoBex.UI.Framework.Utils
{
    public enum RestrictedFeature
    {
        SXFI,
    }

    public enum SocialAccount
    {
        Facebook,
        Google,
        SXFI
    }
}
