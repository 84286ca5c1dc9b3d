using System.Windows;
using Application = System.Windows.Application;

namespace ZalnoBex.UI.Framework.Localization
{
    /// <summary>
    /// Represents an object that requires notification
    /// when Language culture changed;
    /// </summary>
    internal interface ILocalizable
    {
        /// <summary>
        /// Called so the implementer can refresh its text for the new culture.
        /// </summary>
        void Localize();
    }

    public delegate void LanguageChangedEventHandler();


}
