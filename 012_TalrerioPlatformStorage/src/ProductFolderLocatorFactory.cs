/*
 * Picks a folder locator from the second dot- or space-separated token of the entry assembly's
 * product name, falling back to the default locator when there is no name, only one token or no
 * match.
 */
using System;
using System.Reflection;

namespace Talrerio.Platform.Storage
{
    public static class ProductFolderLocatorFactory
    {
        public static IProductFolderLocator GetFolderLocator()
        {
            string product = null;
            // The null-conditional yields null attributes when there is no entry assembly.
            object[] attributes = Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                var attr = attributes[0] as AssemblyProductAttribute;
                product = attr?.Product;
            }

            string[] parts = product?.Split(new[] { '.', ' ' });
            // For example, "Talrerio.Foo Bar" splits into Talrerio, Foo and Bar and gives "Foo",
            // while "A..B" gives an empty token, which matches no case.
            product = parts != null && parts.Length > 1 ? parts[1] : null;

            switch (product)
            {
                // This case returns the same locator type as the default branch.
                case "SBConnect":
                    return new DefaultProductFolderLocator();
                case "SBCommand":
                    return new SBCommandProductFolderLocator();
                case "SXFiConnect":
                    return new SXFiProductFolderLocator();
                case "SBAE9PE":
                    return new SBAE9PEProductFolderLocator();
                default:
                    return new DefaultProductFolderLocator();
            }
        }
    }
}
