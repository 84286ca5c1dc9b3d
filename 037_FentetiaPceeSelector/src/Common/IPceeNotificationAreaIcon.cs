using System;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// The icon in the notification area; disposing it removes it.
    /// </summary>
    public interface IPceeNotificationAreaIcon : IDisposable
    {
    }
}
