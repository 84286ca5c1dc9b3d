/*
 * Holds the hash, download URL and version of a package entry read from package configuration.
 */
using System;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class AIPackageInfo
    {
        public string PackageHash { get; set; }
        public string PackageUrl { get; set; }
        public string Version { get; set; }
    }
}
