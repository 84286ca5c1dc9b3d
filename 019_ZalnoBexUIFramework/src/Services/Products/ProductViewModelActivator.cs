using System;
using System.Reflection;

using Talrerio.Platform.Devices.Models;

using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Activator for ProductViewModel of the model's type.
    /// Note that any assembly exporting an ProductViewModel must be referenced to ensure the compiler loads that assembly into our AppDomain.
    /// </summary>
    public class ProductViewModelActivator : IProductViewModelActivator
    {
        /// <summary>
        /// Creates the view model through a constructor that takes the Device. The type must derive
        /// from ProductViewModel, otherwise ArgumentException is thrown.
        /// </summary>
        public ProductViewModel ProductForType(Type type, Device device)
        {
            if (typeof(ProductViewModel).IsAssignableFrom(type))
            {
                var result = Activator.CreateInstance(type, device);

                if (result is ProductViewModel)
                {
                    return (ProductViewModel)result;
                }
            }

            throw new ArgumentException("The type being loaded is not of the Type ProductViewModel");
        }
    }
}
