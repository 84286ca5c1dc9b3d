/*
 * Declares one method that takes a product name plus lists of languages and language tags.
 */
using System.Collections.Generic;

namespace Talrerio.SXFiConnect.SX.ViewModels.Settings
{
    public interface ILanguageService
    {
        void EnrichSupportedLanguages(string productName, List<string> languages, List<string> languageTags);
    }
}
