/*
 * Holds immutable per-device configuration records and a mutable collection that groups them with
 * a timestamp. Neither class fills in its data itself.
 */
using System;
using System.Collections.Generic;

namespace Talrerio.SXFiConnect.DeviceLibrary
{
    public class ProductViewModelConfig
    {
        public string DeviceName { get; }
        public string DeviceAssemblyName { get; }
        public string DeviceAssemblyVersion { get; }
        public string DeviceViewModelClassPath { get; }
        public string UpdateURL { get; }
        public string Hash { get; }

        public ProductViewModelConfig(
            string deviceName,
            string deviceAssemblyName,
            string deviceAssemblyVersion,
            string deviceViewModelClassPath,
            string updateUrl,
            string hash)
        {
            DeviceName = deviceName;
            DeviceAssemblyName = deviceAssemblyName;
            DeviceViewModelClassPath = deviceViewModelClassPath;
            UpdateURL = updateUrl;
            DeviceAssemblyVersion = deviceAssemblyVersion;
            // Strips spaces and upper-cases the hash, so "ab 12 cd" becomes "AB12CD"; a null hash
            // stays null instead of throwing.
            Hash = hash?.Replace(" ", String.Empty).ToUpper();
        }
    }

    public class ProductConfigCollection
    {
        /// <summary>
        /// Both properties keep their defaults, DateTime.MinValue and null, until a caller sets
        /// them.
        /// </summary>
        public DateTime LastUpdated { get; set; }
        public List<ProductViewModelConfig> Configs { get; set; }
    }
}
