using System;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Thrown when a service is used before it has been configured.
    /// </summary>
    public class NotConfiguredException : InvalidOperationException
    {
        public NotConfiguredException(string message) : base(message)
        {
        }
    }
}
