using System.Resources;

namespace Fentetia.Pcee.Common.Properties
{
    /// <summary>
    /// The program's texts, from Resources.resx in the current UI culture.
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceManager Manager =
            new ResourceManager("Fentetia.Pcee.Common.Properties.Resources", typeof(Resources).Assembly);

        public static string IDS_ERROR_02 { get { return Manager.GetString(nameof(IDS_ERROR_02)); } }
        public static string IDS_ERROR_04 { get { return Manager.GetString(nameof(IDS_ERROR_04)); } }
        public static string IDS_DHT_TRADEMARK { get { return Manager.GetString(nameof(IDS_DHT_TRADEMARK)); } }
        public static string IDS_CUSTOM_1 { get { return Manager.GetString(nameof(IDS_CUSTOM_1)); } }
        public static string IDS_CUSTOM_2 { get { return Manager.GetString(nameof(IDS_CUSTOM_2)); } }
        public static string IDS_MENU_OPEN { get { return Manager.GetString(nameof(IDS_MENU_OPEN)); } }
        public static string IDS_MENU_EDITOR { get { return Manager.GetString(nameof(IDS_MENU_EDITOR)); } }
        public static string IDS_MENU_DEMO { get { return Manager.GetString(nameof(IDS_MENU_DEMO)); } }
        public static string IDS_MENU_EXIT { get { return Manager.GetString(nameof(IDS_MENU_EXIT)); } }
    }
}
