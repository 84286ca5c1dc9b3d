using System.Diagnostics;
using System.Windows;

namespace Talrerio.App.UI.Framework.Utils
{
    public static class Utility
    {
        /// <summary>
        /// The application resource under key (the localized strings are merged there), or
        /// default(T) when there is none.
        /// </summary>
        public static T GetLocalizedValue<T>(string key)
        {
            return Application.Current?.TryFindResource(key) is T value ? value : default(T);
        }

        public static void ProcessStart(string fileName, string arguments)
        {
            Process.Start(fileName, arguments);
        }
    }
}
