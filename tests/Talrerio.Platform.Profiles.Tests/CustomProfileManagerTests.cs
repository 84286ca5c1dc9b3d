/*
 * Runs CustomProfileManager over folders under a unique temp root. A factory profile JSON is
 * written beneath the product's Profiles folder for LevelSettings, and the manager then seeds,
 * selects, applies, saves and deletes profiles. LevelSettings keeps its device value in a static
 * field: Commit writes Level to it and Retrieve reads it back, so each test sets that field before
 * asserting. TempFolderLocator places the app and user folders under its root. A second test
 * checks that ProfileManagerPool returns one manager per device and null for a null device.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using Xunit;

namespace Talrerio.Platform.Profiles.Tests
{
    /// <summary>Product folders below a fresh temp folder.</summary>
    class TempFolderLocator : IProductFolderLocator
    {
        /// <summary>
        /// The GUID in "N" form has no hyphens, and each locator instance gets its own root, so
        /// tests do not share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ProfilesTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Factory files live under "app" and user files under "user", both below the same root.
        /// </summary>
        public string GetProductsFolder() => Path.Combine(Root, "app");
        public string GetProductFolder(string productName) => Path.Combine(GetProductsFolder(), productName);
        public string GetUserProductsFolder() => Path.Combine(Root, "user");
        public string GetUserProductFolder(string productName) => Path.Combine(GetUserProductsFolder(), productName);
    }

    /// <summary>Settings of one value, written to and read from a fake device value.</summary>
    public class LevelSettings : BaseProfileSettings
    {
        /// <summary>
        /// This field is static, so all LevelSettings instances and tests share it, and tests reset
        /// it before relying on it.
        /// </summary>
        public static int DeviceLevel;
        public int Level { get; set; }
        public override void Commit() => DeviceLevel = Level;
        public override void Retrieve() => Level = DeviceLevel;
    }

    public class CustomProfileManagerTests
    {
        /// <summary>
        /// This id is written into the factory profile file and is used to recognise that profile
        /// in the assertions.
        /// </summary>
        const string FactoryId = "00000000-0000-0000-0000-000000000000";

        static CustomProfileManager<LevelSettings> NewManager(Device device)
        {
            var locator = new TempFolderLocator();
            // The factory file goes under Profiles and then the settings type name, inside the
            // product's app folder, where the manager is expected to look.
            string appFolder = Path.Combine(locator.GetProductFolder(device.DeviceName), "Profiles", nameof(LevelSettings));
            Directory.CreateDirectory(appFolder);
            // The shipped Level of 3 shows up on the device after construction, which proves the
            // factory profile was applied.
            File.WriteAllText(Path.Combine(appFolder, "Basic.json"), JsonConvert.SerializeObject(new
            {
                Id = FactoryId, Name = "Basic", Type = ProfileType.Factory, Order = 1, Settings = new { Level = 3 }
            }));
            // The reversed sorting algorithm decides the order that GetProfileList returns.
            return new CustomProfileManager<LevelSettings>(device, locator, new FileIO(), SortingAlgorithms.ReversedSortingAlgo);
        }

        [Fact]
        public async Task SavesSelectsAndDeletesProfilesOfItsSettings()
        {
            // The static device value is reset so that a leftover value cannot pass the check for
            // 3 below.
            LevelSettings.DeviceLevel = 0;
            var manager = NewManager(new Device(null, null) { DeviceName = "Headset" });
            // The shipped factory profile is seeded, made current and applied.
            Assert.Equal(FactoryId, manager.GetSelectedProfileId());
            Assert.Equal(3, LevelSettings.DeviceLevel);

            string changedTo = null;
            manager.ActiveProfileChangedHandler += id => changedTo = id;
            LevelSettings.DeviceLevel = 7;
            // The new profile is expected to capture the device value 7, become the selected
            // profile and report its id through ActiveProfileChangedHandler.
            await manager.SaveAsNewProfileAsync("Advanced");
            var advanced = manager.GetProfileList().Single(p => p.Name == "Advanced");
            Assert.Equal(ProfileType.Custom, advanced.Type);
            Assert.Equal(advanced.Id, manager.GetSelectedProfileId());
            Assert.Equal(advanced.Id, changedTo);
            // Reversed order puts the factory profile ahead of the custom ones.
            Assert.Equal(FactoryId, manager.GetProfileList()[0].Id);

            // Selecting without apply leaves the device as it is.
            await manager.SelectProfileAsync(FactoryId, false);
            Assert.Equal(7, LevelSettings.DeviceLevel);
            await manager.SelectProfileAsync(advanced.Id);
            Assert.Equal(7, LevelSettings.DeviceLevel);
            // The working (factory) profile chosen after another takes over what is in force.
            LevelSettings.DeviceLevel = 4;
            await manager.SelectProfileAsync(FactoryId);
            Assert.Equal(4, LevelSettings.DeviceLevel);
            // The factory profile's stored Level becomes 4 as well. It is read through the first
            // list entry, where the reversed order puts the factory profile.
            Assert.Equal(4, ((CustomProfile<LevelSettings>)manager.GetProfileList()[0]).Settings.Level);

            await manager.SelectProfileAsync(advanced.Id);
            // Deleting the selected custom profile removes its file and moves the selection back
            // to the factory profile.
            await manager.DeleteProfileAsync(advanced.Id);
            Assert.False(File.Exists(advanced.FilePath));
            Assert.Equal(FactoryId, manager.GetSelectedProfileId());
            // Factory profiles cannot be deleted, and the manager throws InvalidOperationException
            // for them.
            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.DeleteProfileAsync(FactoryId));
        }

        [Fact]
        public async Task PoolKeepsOneManagerPerDevice()
        {
            var device = new Device(null, null) { DeviceName = "Pooled" + Guid.NewGuid().ToString("N") };
            var locator = new TempFolderLocator();
            // The first request supplies the locator and file IO, while the later one passes only
            // the device and still gets the same instance.
            var first = await ProfileManagerPool<LevelSettings>.Instance.GetProfileManager(device, null, locator, new FileIO());
            Assert.Same(first, await ProfileManagerPool<LevelSettings>.Instance.GetProfileManager(device));
            // A null device yields null rather than an exception.
            Assert.Null(await ProfileManagerPool<LevelSettings>.Instance.GetProfileManager(null));
        }
    }
}
