using System;

using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Turns a product type resolved from a loaded module into a live view model bound to the
    /// device.
    /// </summary>
    public interface IProductViewModelActivator
    {
        /// <summary>
        /// Resolves a product view model instance from the device product type
        /// </summary>
        /// <param name="type">device product type</param>
        /// <param name="device">the active device</param>
        /// <returns></returns>
        ProductViewModel ProductForType(Type type, Device device);
    }
}
