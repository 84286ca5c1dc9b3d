/*
 * Checks that, with speaker and headphone EQ presets unsynced, switching mode makes that mode's
 * stored preset active and keeps the previously selected one for the other mode. The static
 * constructor runs once per class, redirecting the user settings location and installing a
 * constructor-less endpoint selection singleton before any test reads it. Each theory case then
 * builds its own device name, temp preset folder and settings, so the two cases share no state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Storage;
using Xunit;
using ZalnoBex.UI.Framework.CMDViewModels;

namespace ZalnoBex.UI.Framework.Tests
{
    public class UnSyncSPHPPresetTests
    {
        /// <summary>
        /// Roots both the app and user product folders under one unique temp directory, so preset
        /// files never come from a real install or another run.
        /// </summary>
        class TempFolderLocator : IProductFolderLocator
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "UIFwTests-" + Guid.NewGuid().ToString("N"));
            public string GetProductsFolder() => Path.Combine(Root, "app");
            public string GetProductFolder(string productName) => Path.Combine(GetProductsFolder(), productName);
            public string GetUserProductsFolder() => Path.Combine(Root, "user");
            public string GetUserProductFolder(string productName) => Path.Combine(GetUserProductsFolder(), productName);
        }

        static UnSyncSPHPPresetTests()
        {
            // Under Mono the user settings file lives below XDG_DATA_HOME; keep it in a temp folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "UIFwTests-" + Guid.NewGuid().ToString("N")));
            // The real service starts the Core Audio device manager, which needs Windows.
            typeof(DeviceEndpointSelectionService).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, FormatterServices.GetUninitializedObject(typeof(DeviceEndpointSelectionService)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SwitchRestoresTheModesPresetAndSavesTheOneBeforeForTheOtherMode(bool isSpeakerMode)
        {
            // A fresh name per case keeps UserManager settings and the preset folder separate
            // between the true and false cases.
            var device = new Device(null, null) { DeviceName = "Dev" + Guid.NewGuid().ToString("N") };
            var locator = new TempFolderLocator();
            string folder = Path.Combine(locator.GetProductFolder(device.DeviceName), "Presets\\EQ");
            Directory.CreateDirectory(folder);
            // Two factory presets, flat and rock, each written as "<id>.json".
            foreach (var id in new[] { StorageConstants.FlatPresetId, "rock" })
                File.WriteAllText(Path.Combine(folder, id + ".json"), JsonConvert.SerializeObject(new { Id = id, Name = id, Type = ProfileType.Factory, Settings = new object[0] }));
            var settings = UserManager.Instance.GetProductSettings(device.DeviceName);
            settings.SetIsUnSynSPHPEQPreset(true);
            // Flat is active before the switch, and rock is stored for the mode being switched to.
            settings.SetSelectedEQPreset(StorageConstants.FlatPresetId);
            if (isSpeakerMode) settings.SetSPSelectedPresetId("rock"); else settings.SetHPSelectedPresetId("rock");
            var manager = new EqProfileManager(device, locator, new FileIO());

            new UnSyncSPHPSelectedProfilePresetHelper(device, null, manager).SetSelectedEQPreset(isSpeakerMode, false);

            Assert.Equal("rock", manager.GetActiveProfileId());
            Assert.Equal(StorageConstants.FlatPresetId, isSpeakerMode ? settings.GetHPSelectedPresetId() : settings.GetSPSelectedPresetId());
            // Exactly the two written presets must remain, sorted so file enumeration order does
            // not matter.
            Assert.Equal(new[] { StorageConstants.FlatPresetId, "rock" }, manager.GetAllProfiles().Select(p => p.Id).OrderBy(i => i));
        }
    }
}
