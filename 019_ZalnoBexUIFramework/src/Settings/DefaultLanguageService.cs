/*
 * Builds two parallel lists of available UI languages: the language codes, and each code's native
 * display name. The public entry point picks the product's language folder, or else the default
 * one, and hands that folder and its supported-language file to the overload. The overload reads
 * the listed codes and keeps only those that have a matching subfolder. Both lists are supplied by
 * the caller and only appended to.
 */
using System;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Utils;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Globalization;
using log4net;

namespace ZalnoBex.UI.Framework.Settings
{
    public class DefaultLanguageService : ILanguageService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null lists leave the call a no-op. The product folder's list wins; the default folder is
        /// read only when no product list exists.
        /// </summary>
        public void EnrichSupportedLanguages(string productName, List<string> languages, List<string> languageTags)
        {
            if (languages == null || languageTags == null)
            {
                return;
            }
            // Both candidate paths are built up front and use the same relative file name under
            // each folder.
            var productLanguageFolder = DeploymentUtils.GetProductLanguageFolder(productName);
            var productConfigPath = Path.Combine(productLanguageFolder, Constants.SupportedLanguageFilePath);

            var defaultLanguageFolder = DeploymentUtils.GetDefaultLanguageFolder();
            var ddefaultConfigPath = Path.Combine(defaultLanguageFolder, Constants.SupportedLanguageFilePath);
            try
            {
                if (File.Exists(productConfigPath))
                {
                    // The folder is passed along so the subfolder checks are made against the same
                    // folder whose list was read.
                    EnrichSupportedLanguages(productLanguageFolder, productConfigPath, languages, languageTags);
                }
                else if (File.Exists(ddefaultConfigPath))
                {
                    EnrichSupportedLanguages(defaultLanguageFolder, ddefaultConfigPath, languages, languageTags);
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in loading the file or in creating a culture, ends the call
                // here; entries added before it stay in the caller's lists.
                Logger.Debug("Exception occurred when trying to enrich languages, exception is {0}", ex);
            }
        }

        /// <summary>
        /// A listed language is added only when its subfolder exists, and each code gives its
        /// culture's native name, keeping both lists index-aligned.
        /// </summary>
        public void EnrichSupportedLanguages(string foler, string configFile, List<string> languages, List<string> languageTags)
        {
            var configIo = new ConfigIO(configFile);
            // The config file is expected to hold a list of culture codes.
            var languageList = configIo.Load<List<string>>();
            foreach (var languageCode in languageList)
            {
                // With folder C:\lang and code de-DE, this checks C:\lang\de-DE.
                if (Directory.Exists(string.Format("{0}\\{1}", foler, languageCode)))
                {
                    languages.Add(languageCode);
                    // An unrecognised code makes this constructor throw, which the public overload
                    // catches.
                    var cultureInfo = new CultureInfo(languageCode);
                    languageTags.Add(cultureInfo.NativeName);
                }

            }
        }
    }
}
