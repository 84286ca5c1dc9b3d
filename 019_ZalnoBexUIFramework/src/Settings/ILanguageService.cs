/*
 * Fills in supported languages and language tags for the named product.
 */
using ZalnoBex.UI.Framework.Localization;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalnoBex.UI.Framework.Settings
{
    public interface ILanguageService
    {
        void EnrichSupportedLanguages(string productName, List<string> languages, List<string> languageTags);
    }
}
