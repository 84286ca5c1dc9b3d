/*
 * Resolves the application's product, user-product and language folders. A static constructor
 * fetches one folder locator from a factory, and every folder method except
 * GetDefaultLanguageFolder goes through that shared locator.
 */
using Talrerio.Platform.Storage;
using System.IO;

namespace ZalnoBex.UI.Framework.Utils
{
    public static class DeploymentUtils
    {
        /// <summary>
        /// Runs once, before the first use of any static member. If the factory throws, that use
        /// and every later use of the class fail with TypeInitializationException, including calls
        /// to GetDefaultLanguageFolder.
        /// </summary>
        static DeploymentUtils()
        {
            productFolderLocator = ProductFolderLocatorFactory.GetFolderLocator();
        }

        public static string GetProductsFolder()
        {            
            return productFolderLocator.GetProductsFolder();
        }

        public static string GetProductFolder(string productName)
        {
            return productFolderLocator.GetProductFolder(productName);
        }

        public const string LanguageFolder = "Lang";
        public const string LegalFolder = "Legal";

        public static string GetProductLanguageFolder(string productName)
        {
            return Path.Combine(productFolderLocator.GetProductFolder(productName), LanguageFolder);
        }

        public static string GetDefaultLanguageFolder()
        {
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, LanguageFolder);
        }
        
        public static string GetUserProductsFolder()
        {
            return productFolderLocator.GetUserProductsFolder();
        }

        public static string GetUserProductFolder(string productName)
        {
            return productFolderLocator.GetUserProductFolder(productName);
        }
        
        private static IProductFolderLocator productFolderLocator;
    }
}
