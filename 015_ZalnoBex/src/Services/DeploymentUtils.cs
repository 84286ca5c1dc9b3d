/*
 * Builds the product and language folder paths under the application base directory by plain
 * concatenation, with no separator inserted after BaseDirectory. For product "AE5" this gives
 * BaseDirectory + Product\AE5 and BaseDirectory + Product\AE5\Lang.
 */
using System;

namespace ZalnoBex.Services
{
    public static class DeploymentUtils
    {
        public const string LanguageFolder = "Lang";
        public const string ProductFolder = "Product";
        public const string PlatformFolder = "Platform";
        public const string PackageFolder = "Package";

        public static string GetProductFolder(string productName)
        {
            return AppDomain.CurrentDomain.BaseDirectory + String.Format(@"{0}\{1}", ProductFolder, productName);
        }

        public static string GetProductLanguageFolder(string productName)
        {
            return AppDomain.CurrentDomain.BaseDirectory + String.Format(@"{0}\{1}\{2}", ProductFolder, productName, LanguageFolder);
        }

        public static string GetDefaultLanguageFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory + String.Format(@"{0}", LanguageFolder);
        }
    }
}
