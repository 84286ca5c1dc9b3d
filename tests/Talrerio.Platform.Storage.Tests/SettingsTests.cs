/*
 * Round-trips per-product, per-user and per-device settings through their storage. It also checks
 * the folders each product folder locator returns, and writes, reads and deletes registry values
 * under the current user's software key. Most tests take keys from TestEnv.NewId so stored entries
 * from different runs do not collide. UserSettings.Default.Reload forces a re-read before values
 * are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Talrerio.Platform.Storage.UserSettings;
using Talrerio.Platform.Storage.Utils;
using Xunit;

namespace Talrerio.Platform.Storage.Tests
{
    public class SettingsTests
    {
        readonly string root = TestEnv.Root;

        [Fact]
        public void ProductSettingsAreSavedAndReloaded()
        {
            string key = TestEnv.NewId("Dev");
            var settings = new ProductSettings(key);
            settings.SetSelectedProfile("p1");
            settings.SetLastAEEnabled("Crystalizer", true);

            // A second ProductSettings built with the same key sees the values, so they are saved
            // when set.
            var reloaded = new ProductSettings(key);
            Assert.Equal("p1", reloaded.GetSelectedProfile());
            // IsLastAEStateExist separates a stored state from one that was never written.
            Assert.True(reloaded.IsLastAEStateExist("Crystalizer"));
            Assert.True(reloaded.GetLastAEEnabled("Crystalizer"));
        }

        [Fact]
        public void UserRegistrationInfoIsSavedAndReloaded()
        {
            var info = new UserRegistrationInfo();
            var changed = new List<string>();
            info.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            info.UpdateFirstName("Ann");
            info.UpdateSignedInState(true);
            // Events fire in call order with these property names.
            Assert.Equal(new[] { "FirstName", "UserState" }, changed);

            UserSettings.UserSettings.Default.Reload();
            Assert.Equal("Ann", new UserRegistrationInfo().GetFirstName());
            Assert.True(info.GetSignedInState());
        }

        [Fact]
        public void PerDeviceSettingsReachPluginsAndEachEqSlot()
        {
            var io = UserManager.Instance.UserSettingsIO;
            string device = TestEnv.NewId("Dev");
            var changed = new List<string>();
            System.ComponentModel.PropertyChangedEventHandler handler = (s, e) => changed.Add(e.PropertyName);
            // UserSettingsIO is a shared instance, so the handler is removed in finally; otherwise
            // it would keep recording changes from later tests.
            io.PropertyChanged += handler;
            try
            {
                // The flag starts true for a new device, and SetFirstPopNoiseCleanin takes no
                // value and clears it, as the check after reload shows.
                Assert.True(io.GetFirstPopNoiseCleanin(device));
                io.SetFirstPopNoiseCleanin(device);
                io.SetLastCommsKitEnabled(device, true);
                io.SetEQSlot1SelectedPresetId(device, "Speaker", "p1");
                io.SetEQSlot3SelectedPresetId(device, "Speaker", "p3");
                Assert.Contains("LastCommsKitEnabled", changed);

                UserSettings.UserSettings.Default.Reload();
                Assert.False(io.GetFirstPopNoiseCleanin(device));
                Assert.True(io.GetLastCommsKitEnabled(device));
                // A device id that has never been set reads the default, false.
                Assert.False(io.GetLastCommsKitEnabled(TestEnv.NewId("Dev")));
                // An unset slot yields an empty dictionary rather than null.
                Assert.Empty(io.GetEQSlot0SelectedPresetIds(device));
                Assert.Equal("p1", io.GetEQSlot1SelectedPresetIds(device)["Speaker"]);
                Assert.Equal("p3", io.GetEQSlot3SelectedPresetIds(device)["Speaker"]);
            }
            finally
            {
                io.PropertyChanged -= handler;
            }
        }

        [Theory]
        [InlineData(typeof(DefaultProductFolderLocator), "SBConnect2", "D9921CB5-947B-4AEC-AF9D-3106859261FA")]
        [InlineData(typeof(SBCommandProductFolderLocator), "SBCommand", "4683F7F1-3B97-429E-8547-1FF906D95AA5")]
        [InlineData(typeof(SXFiProductFolderLocator), "SXFiConnect", "647C0F7B-0862-4217-A74C-797BEDC14569")]
        [InlineData(typeof(SBAE9PEProductFolderLocator), "SBAE9PE", "865117E2-734E-46E3-BC83-77AFBA2446E3")]
        public void FolderLocatorPicksTheProductsFolders(Type locatorType, string appFolder, string saveFolder)
        {
            var locator = (IProductFolderLocator)Activator.CreateInstance(locatorType);
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // App folders sit under CommonApplicationData and user folders under
            // LocalApplicationData. Each locator uses a different folder name for each of the two.
            Assert.Equal(Path.Combine(common, "Talrerio", appFolder, "Product", "X"), locator.GetProductFolder("X"));
            Assert.Equal(Path.Combine(local, "Talrerio", saveFolder, "Product"), locator.GetUserProductsFolder());
            Assert.Equal(Path.Combine(local, "Talrerio", saveFolder, "Product", "X"), locator.GetUserProductFolder("X"));
        }

        [Fact]
        public void RegistryValuesRoundTripUnderTheAppKey()
        {
            string app = TestEnv.NewId("StorageTests");
            try
            {
                RegistryKeyUtility.SetCurrentUserRegistryKey("Sub", "Count", app, 42L);
                RegistryKeyUtility.SetCurrentUserRegistryKey("Sub", "Name", app, "abc");

                Assert.Equal(42L, RegistryKeyUtility.GetCurrentUserRegistryKey("Sub", "Count", app, -1L));
                // Name holds a string, so asking for a long falls back to the default of -1.
                Assert.Equal(-1L, RegistryKeyUtility.GetCurrentUserRegistryKey("Sub", "Name", app, -1L));
                Assert.Equal("abc", RegistryKeyUtility.GetCurrentUserRegistryKey("Sub", "Name", app, "none"));

                RegistryKeyUtility.DeleteCurrentUserRegistryKey("Sub", "Name", app);
                // Once the value is deleted, the default is returned.
                Assert.Equal("none", RegistryKeyUtility.GetCurrentUserRegistryKey("Sub", "Name", app, "none"));
            }
            finally
            {
                string company = RegistryKeyUtility.RegistryKeyCurrentUserSoftwareTalrerioTech;
                // The constant ends with a backslash, so it is joined with the app id directly.
                // The false argument avoids an exception if the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(company + app, false);
                bool empty;
                // OpenSubKey returns null when the key is missing, and in that case nothing more
                // is deleted.
                using (var key = Registry.CurrentUser.OpenSubKey(company.TrimEnd('\\')))
                    empty = key != null && key.SubKeyCount + key.ValueCount == 0;
                // The company key is removed only when it has no subkeys or values left, so
                // entries that other apps keep there remain.
                if (empty)
                    Registry.CurrentUser.DeleteSubKey(company.TrimEnd('\\'), false);
            }
        }
    }
}
