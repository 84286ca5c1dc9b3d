/*
 * Builds product folder paths under two roots: a machine-wide one in
 * CommonApplicationData\Talrerio\<app folder> and a per-user one in
 * LocalApplicationData\Talrerio\<save folder>. Under each root the path adds "Product" and, where
 * a name is given, the product name. Subclasses pass their own folder pair to the two-argument
 * constructor. The methods only build paths and do not create folders.
 */
using System;
using System.IO;

namespace Talrerio.Platform.Storage
{
    public class DefaultProductFolderLocator : IProductFolderLocator
    {
        protected const string TALRERIO_FOLDER = "Talrerio";
        public const string ProductFolder = "Product";
        public const string PackageFolder = "Package";
        /// <summary>
        /// These are readonly fields rather than constants, so the two-argument constructor can
        /// replace them; the default constructor keeps the values written here.
        /// </summary>
        protected readonly string APP_FOLDER = "SBConnect2";
        protected readonly string SAVE_FOLDER = "D9921CB5-947B-4AEC-AF9D-3106859261FA";

        public DefaultProductFolderLocator()
        {
        }

        public DefaultProductFolderLocator(string appFolder, string saveFolder)
        {
            APP_FOLDER = appFolder;
            SAVE_FOLDER = saveFolder;
        }

        /// <summary>
        /// With the defaults, product "X" gives CommonApplicationData\Talrerio\SBConnect2\Product\X.
        /// A rooted productName replaces the whole base path.
        /// </summary>
        public string GetProductFolder(string productName)
        {
            var appFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TALRERIO_FOLDER, APP_FOLDER);
            return Path.Combine(appFolder, ProductFolder, productName);
        }

        public string GetProductsFolder()
        {
            var appFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TALRERIO_FOLDER, APP_FOLDER);
            return Path.Combine(appFolder, ProductFolder);
        }

        public string GetUserProductFolder(string productName)
        {
            // With the defaults, product "X" gives
            // LocalApplicationData\Talrerio\<SAVE_FOLDER>\Product\X.
            var saveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TALRERIO_FOLDER, SAVE_FOLDER);
            return Path.Combine(saveFolder, ProductFolder, productName);
        }

        public string GetUserProductsFolder()
        {
            var saveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TALRERIO_FOLDER, SAVE_FOLDER);
            return Path.Combine(saveFolder, ProductFolder);
        }
    }
}
