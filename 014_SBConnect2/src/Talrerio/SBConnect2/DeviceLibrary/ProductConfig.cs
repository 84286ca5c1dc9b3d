/*
 * Holds the product-configuration data: a single shared ApplicationUpdater that records the local
 * time of its last Update call, one immutable ProductViewModelConfig per device (assembly name,
 * version, view-model class path, update URL, hash), and a ProductConfigCollection that pairs a
 * list of these with a LastUpdated time.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Talrerio.SBConnect2.DeviceLibrary
{
	/// <summary>
	/// Singleton class - keeps track of last update time, and updates it when Update() is called
	/// </summary>
	public class ApplicationUpdater
	{
		public static readonly ApplicationUpdater Instance = new ApplicationUpdater();
		/// <summary>
		/// Stays DateTime.MinValue until Update is first called.
		/// </summary>
		public DateTime LastUpdatedTime { get; private set; }

		private ApplicationUpdater()
		{
		}

		public void Update()
		{
			LastUpdatedTime = DateTime.Now;
		}
	}

	public class ProductViewModelConfig
	{
		public string DeviceName { get; }
		public string DeviceAssemblyName { get; }
		public string DeviceAssemblyVersion { get; }
		public string DeviceViewModelClassPath { get; }
		public string UpdateURL { get; }
		public string Hash { get; }

		public ProductViewModelConfig(string deviceName, string deviceAssemblyName, string deviceAssemblyVersion, string deviceViewModelClassPath, string updateUrl, string hash)
		{
			DeviceName = deviceName;
			DeviceAssemblyName = deviceAssemblyName;
			DeviceViewModelClassPath = deviceViewModelClassPath;
			UpdateURL = updateUrl;
			DeviceAssemblyVersion = deviceAssemblyVersion;
			// Strips spaces and upper-cases the hash, so "ab cd 12" becomes "ABCD12"; a null hash
			// stays null.
			Hash = hash?.Replace(" ", String.Empty).ToUpper();
		}
	}

	public class ProductConfigCollection
	{
		public DateTime LastUpdated { get; set; }
		public List<ProductViewModelConfig> Configs { get; set; }
	}
}
