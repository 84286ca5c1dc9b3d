using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Cloud.Services;
using Talrerio.UI.Framework.Resources;
using System.Windows;
using Talrerio.Platform.EventLogger;
using Talrerio.Platform.EventLogger.MessageBase;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Utils.Lighting;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Lighting;

namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// Compares the current version with the expected version. For example, current 2.1 against
    /// expected 2.0 gives CurrentHigher.
    /// </summary>
    public enum VersionCheckResult
    {
        CurrentMatchExpected,
        CurrentHigher,
        ExpectedHigher
    }
}
