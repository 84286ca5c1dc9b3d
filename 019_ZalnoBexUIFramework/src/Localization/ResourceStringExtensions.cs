using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Localization
{
    public static class ResourceStringExtensions
    {
        /// <summary>The text of a resource key in the current language; empty when the key has none.</summary>
        public static string GetResourceString(this string resourceKey)
        {
            return Utility.GetResourceString(resourceKey);
        }
    }
}
