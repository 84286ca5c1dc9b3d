/*
 * Data types for product configuration. Each product entry holds its view-model loading fields,
 * minimum app, firmware and driver versions, an update URL with hash, and the firmware and driver
 * components with their version requirements. A collection type groups these entries with a
 * last-updated time. Values are only stored and normalized here.
 */
using System;
using System.Collections.Generic;
using ZalnoBex.UI.Framework.Services.Products;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// Read-only after construction, except for the two requirement properties, which have setters.
    /// </summary>
    public class ProductViewModelConfig
    {
        public string DeviceName { get; }
        /// <summary>
        /// These three properties are marked obsolete, so any use of them raises a compiler
        /// warning.
        /// </summary>
        [Obsolete("Use DeviceViewModelSetting instead")]
        public string DeviceAssemblyName { get; } //The Device ViewModel Assembly and Type to load once device with Device Name is connected.
        [Obsolete("Use DeviceViewModelSetting instead")]
        public string DeviceViewModelClassPath { get; }
        [Obsolete("Use DeviceViewModelSetting instead")]
        public string DeviceAssemblyVersion { get; }
        /// <summary>
        /// Minimum versions are kept as plain strings, and null means none was given.
        /// </summary>
        public string MinAppVersion { get; }
        public string MinFirmwareVersion { get; }

        public string MinDriverVersion { get; }
        public string UpdateURL { get; }
        public string Hash { get; }
        public Component Firmware { get; }
        /// <summary>
        /// Settable, so the requirement can be replaced after construction.
        /// </summary>
        public ComponentVersionRequirement FirmwareVersionRequirement { get; set; }
        public Component Driver { get; }

        public ComponentVersionRequirement DriverVersionRequirement { get; set; }
        public bool AllowBeta { get; }

        public ProductViewModelConfig(string deviceName, 
            string deviceAssemblyName, 
            string deviceAssemblyVersion, 
            string deviceViewModelClassPath, 
            string updateUrl, 
            string hash,
            string minAppVersion = null,
            Component firmware = null,
            string minFirmwareVersion = null,
            ComponentVersionRequirement requiredByFirmwareVersion = null,
            Component driver = null,
            string minDriverVersion = null,
            ComponentVersionRequirement requiredByDriverVersion = null,
            bool allowBeta = false)
        {
            this.DeviceName = deviceName;
            this.DeviceAssemblyName = deviceAssemblyName;
            this.DeviceViewModelClassPath = deviceViewModelClassPath;
            this.UpdateURL = updateUrl;
            this.DeviceAssemblyVersion = deviceAssemblyVersion;
            // The hash is normalized by removing spaces and uppercasing it, so "ab 12 cd" becomes
            // "AB12CD". A null hash stays null.
            this.Hash = hash?.Replace(" ", string.Empty).ToUpper();

            this.MinFirmwareVersion = minFirmwareVersion;
            this.MinAppVersion = minAppVersion;
            
            /* Legacy support */
            this.FirmwareVersionRequirement = requiredByFirmwareVersion;
            this.Firmware = firmware;
            /* Legacy support */
            this.MinDriverVersion = minDriverVersion;
            this.DriverVersionRequirement = requiredByDriverVersion;
            this.Driver = driver;
            // Defaults to false when not passed to the constructor.
            this.AllowBeta = allowBeta;
        }
    }

    /// <summary>
    /// Holds the configuration entries together with the time they were last updated.
    /// </summary>
    public class ProductConfigCollection
    {
        public DateTime LastUpdated { get; set; }
        public List<ProductViewModelConfig> Configs { get; set; }
    }

    /// <summary>
    /// Pairs a component version with a minimum product version, both as strings.
    /// </summary>
    public class ComponentVersionRequirement
    {
        public string ComponentVersion { get; set; }
        public string MinProductVersion { get; set; }
    }

    /// <summary>
    /// A downloadable component, described by its update URL, version string and hash.
    /// </summary>
    public class Component
    {
        public string UpdateURL { get; set; }
        public string Version { get; set; }
        public string Hash { get; set; }
    }
}
