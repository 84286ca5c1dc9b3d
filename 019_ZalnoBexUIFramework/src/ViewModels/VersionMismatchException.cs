/*
 * Carries the minimum app and firmware versions needed; each is null when that side is already new
 * enough.
 */
using System;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class VersionMismatchException : InvalidOperationException
    {
        public Version RequiredVersion { get; set; }
        public Version RequiredFirmwareVersion { get; set; }

        public VersionMismatchException(string message) : base(message) { }
    }
}
