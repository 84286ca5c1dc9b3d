/*
 * Builds the list of languages offered for a product. It reads language codes from a config file
 * and keeps only codes that have a matching subfolder. The public entry point tries the product's
 * own Lang folder under the application base directory first, then the shared Lang folder, and
 * reads only one of them. Each kept code goes into languages and its native display name into
 * languageTags at the same position, so callers can map between the two lists by index. Failures
 * are logged at debug level, and any entries already appended stay in the lists.
 */
using ZalnoBex.UI.Framework.Settings;
using Talrerio.Platform.Storage;
using ZalnoBex.MB.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace ZalnoBex.MB.ViewModels.Settings
{
    public class DefaultLanguageService : ILanguageService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void EnrichSupportedLanguages(string productName, List<string> languages, List<string> languageTags)
        {
            // Either list being null ends the call silently and appends nothing.
            if (languages == null || languageTags == null)
            {
                return;
            }
            // For productName "X" this ends in Product\X\Lang, appended directly to the base
            // directory string.
            string langFolder = AppDomain.CurrentDomain.BaseDirectory + string.Format(@"Product\{0}\Lang", productName);
            string configFilePath = string.Format(@"{0}\{1}", langFolder, Constants.SupportedLanguageFilePath);
            string defaultLangFolder = AppDomain.CurrentDomain.BaseDirectory + "Lang";
            string defaultConfigFilePath = string.Format(@"{0}\{1}", defaultLangFolder, Constants.SupportedLanguageFilePath);
            try
            {
                // The product file wins. The shared file is used only when the product file does
                // not exist.
                if (File.Exists(configFilePath))
                {
                    EnrichSupportedLanguages(langFolder, configFilePath, languages, languageTags);
                }
                else if (File.Exists(defaultConfigFilePath))
                {
                    // If neither file exists, the lists are left unchanged.
                    EnrichSupportedLanguages(defaultLangFolder, defaultConfigFilePath, languages, languageTags);
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("Exception occurred when trying to enrich languages, exception is {0}", ex);
            }
        }

        public void EnrichSupportedLanguages(string foler, string configFile, List<string> languages, List<string> languageTags)
        {
            ConfigIO configIO = new ConfigIO(configFile);
            // If Load returns null, the foreach below throws. When called through the first
            // overload, that catch absorbs it.
            List<string> langCodes = configIO.Load<List<string>>();
            foreach (var langCode in langCodes)
            {
                // A code listed in the config counts only if a folder with that exact name sits
                // beside the config file.
                if (Directory.Exists(string.Format(@"{0}\{1}", foler, langCode)))
                {
                    languages.Add(langCode);
                    // CultureInfo throws for a name it does not recognise. The exception ends the
                    // loop here, so codes after it are not read.
                    CultureInfo cultureInfo = new CultureInfo(langCode);
                    languageTags.Add(cultureInfo.NativeName);
                }
            }
        }
    }
}
