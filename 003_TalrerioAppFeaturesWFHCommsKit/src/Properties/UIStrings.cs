using System.Globalization;
using System.Resources;

namespace Talrerio.App.Features.WFHCommsKit.Properties
{
    /// <summary>
    /// The feature's strings, read from UIStrings.resx for the current UI culture.
    /// </summary>
    public static class UIStrings
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("Talrerio.App.Features.WFHCommsKit.Properties.UIStrings", typeof(UIStrings).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string NCIInstallationNeeded => resourceManager.GetString(nameof(NCIInstallationNeeded), Culture);
    }
}
