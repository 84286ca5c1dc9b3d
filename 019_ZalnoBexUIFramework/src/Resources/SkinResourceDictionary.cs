using System.Windows;

namespace ZalnoBex.UI.Framework.Resources
{
    /// <summary>
    /// The skin's resource dictionary; Skin is the skin the app has active (the app sets it at
    /// start and when it changes skin).
    /// </summary>
    public class SkinResourceDictionary : ResourceDictionary
    {
        public static Skin Skin { get; set; }
    }
}
