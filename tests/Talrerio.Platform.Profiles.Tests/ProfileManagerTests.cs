/*
 * Tests the profile managers end to end against profile files in temporary folders. Each test
 * builds a Device, a TempFolderLocator and, where needed, hand-written JSON in the product folder.
 * It then drives a manager and checks the files and the list that a fresh manager reads back from
 * the same folders. The static constructor runs before the first test: it points the XDG folders
 * at a per-run temp root and plants an uninitialized DeviceEndpointSelectionService as the
 * singleton. The firmware slot test hands its HIDControl to HIDDeviceManager through that
 * manager's private list and removes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using CTHIDRpALibrary;
using Newtonsoft.Json;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features.Enrichers;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Storage;
using Xunit;
using LightingProfile = Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile;
using LightingSettings = Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings;

// UserManager and the profile managers' static state are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrerio.Platform.Profiles.Tests
{
    public class ProfileManagerTests
    {
        /// <summary>
        /// Runs once, before the first test of this class, so every test here shares the redirected
        /// folders and the planted service instance.
        /// </summary>
        static ProfileManagerTests()
        {
            // Under Mono the user settings file lives below XDG_DATA_HOME; keep it in a temp folder.
            string root = Path.Combine(Path.GetTempPath(), "ProfilesTests-" + Guid.NewGuid().ToString("N"));
            // A GUID-named root per run keeps settings from earlier runs out. The folders are only
            // named here, not created.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            // The real service starts the Core Audio device manager, which needs Windows.
            typeof(DeviceEndpointSelectionService).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, FormatterServices.GetUninitializedObject(typeof(DeviceEndpointSelectionService)));
        }

        /// <summary>
        /// Drives one manager through a User profile's whole life beside one Factory profile.
        /// Several checks use a second manager over the same folders, which shows the changes
        /// reached disk.
        /// </summary>
        [Fact]
        public void SavesListsActivatesUpdatesRevertsAndDeletesProfiles()
        {
            // The GUID in the device name gives the test its own product folder, so profiles
            // written by other tests are not found under this name.
            var device = new Device(null, null) { DeviceName = "Dev" + Guid.NewGuid().ToString("N") };
            var locator = new TempFolderLocator();
            // Files written to the Profiles folder under the product folder are the shipped
            // Factory profiles the manager loads.
            string appFolder = Path.Combine(locator.GetProductFolder(device.DeviceName), "Profiles");
            Directory.CreateDirectory(appFolder);
            File.WriteAllText(Path.Combine(appFolder, "Music.json"), JsonConvert.SerializeObject(new
            {
                Id = "music", Name = "Music", Type = Profile.ProfileType.Factory, Order = 1,
                Settings = new[] { new { Type = 0 }, new { Type = 1 } }
            }));

            var manager = new ProfileManager(device, locator);
            // With one profile and no saved choice, the only profile, music, is active.
            Assert.Equal("music", manager.GetActiveProfileId());

            // The new profile comes back as User, is listed after music (Order 1) and becomes
            // active, as the next three asserts check.
            var mine = manager.SaveNewProfile("Mine", "s.png", "l.png");
            Assert.Equal(Profile.ProfileType.User, mine.Type);
            Assert.Equal(new[] { "music", mine.Id }, manager.GetProfileList().Select(p => p.Id));
            Assert.Equal(mine.Id, manager.GetActiveProfileId());

            manager.UpdateProfileInfo(mine.Id, "s2.png", "l2.png", "Renamed", "short", "long");
            // A second manager sees the new name, so UpdateProfileInfo wrote the file and did not
            // only change memory.
            Assert.Equal("Renamed", new ProfileManager(device, locator).GetProfileList().Single(p => p.Id == mine.Id).Name);
            // Updating the info of a Factory profile throws instead of writing.
            Assert.Throws<InvalidOperationException>(() => manager.UpdateProfileInfo("music", "", "", "x", "", ""));

            // Revert brings the shipped file back over the user copy of a factory profile.
            var music = manager.GetProfileList().Single(p => p.Id == "music");
            // Saving the edited Factory profile keeps a changed copy. Reverting must drop it and
            // read Name from Music.json again.
            music.Name = "Edited";
            manager.SaveProfile(music);
            manager.RevertProfile("music");
            Assert.Equal("Music", manager.GetProfileList().Single(p => p.Id == "music").Name);
            // A User profile has no shipped file to return to, so reverting it throws.
            Assert.Throws<InvalidOperationException>(() => manager.RevertProfile(mine.Id));

            // Deleting the active profile falls back to the first in the list; factory ones stay.
            manager.DeleteProfile(mine.Id);
            // The FilePath recorded on save is removed from disk.
            Assert.False(File.Exists(mine.FilePath));
            Assert.Equal("music", manager.GetActiveProfileId());
            // Factory profiles cannot be deleted.
            Assert.Throws<InvalidOperationException>(() => manager.DeleteProfile("music"));
        }

        [Fact]
        public void FirmwareProfileIsSavedAsOneJsonFile()
        {
            var device = new Device(null, null) { DeviceName = "Dev" + Guid.NewGuid().ToString("N") };
            var locator = new TempFolderLocator();
            // The first argument is the file name, and the next two are Id and Name, as the
            // asserts below show. The last four are left empty.
            var night = new FirmwareProfile.ProfileManager(device, locator).SaveNewProfile("Night.json", "night", "Night", "", "", "", "");

            // The given file name is used exactly, extension included.
            Assert.Equal("Night.json", Path.GetFileName(night.FilePath));
            Assert.Equal("Night", new FirmwareProfile.ProfileManager(device, locator).GetProfileList().Single(p => p.Id == "night").Name);
        }

        /// <summary>A demo render endpoint, as the device layer builds it, with the given features.</summary>
        static Device DemoDevice(params string[] featureIds)
        {
            // The demo endpoint types are not public. They are looked up by name in the assembly
            // that holds DeviceManager, and CreateInstance with true allows a non-public
            // constructor.
            var devices = typeof(DeviceManager).Assembly;
            var factory = (IDeviceEndpointFactory)Activator.CreateInstance(devices.GetType("Talrerio.Platform.Devices.Models.Demo.DemoDeviceEndpointFactory"), true);
            // GetDemoMmDevice is static, hence the null target. eRender asks for a render
            // endpoint.
            var endpoint = factory.CreateDeviceEndPoint((IMMDevice)devices.GetType("Talrerio.Platform.Devices.Models.Demo.DemoMmDevice")
                .GetMethod("GetDemoMmDevice").Invoke(null, new object[] { EDataFlow.eRender }));
            // Each feature id is added to the endpoint by the shared enricher pool before the
            // Device is built around it.
            foreach (var id in featureIds)
                FeatureEnricherPool.Instance.Enrich(factory.CreateFeatureEnrichTarget(endpoint), id);
            return new Device(new List<DeviceEndpoint> { endpoint }, new DefaultDeviceEndpointGrouper()) { DeviceName = "Dev" + Guid.NewGuid().ToString("N") };
        }

        /// <summary>
        /// The demo device carries a graphic EQ feature, so the band level that a preset puts on
        /// the device can be read back.
        /// </summary>
        [Fact]
        public void EqProfileIsSavedReloadedAndAppliedAndDeletingTheActiveOneFallsBackToFlat()
        {
            var device = DemoDevice("GraphicEqFeatureId", "SpeakerConfigFeatureId");
            var locator = new TempFolderLocator();
            string appFolder = Path.Combine(locator.GetProductFolder(device.DeviceName), "Presets\\EQ");
            Directory.CreateDirectory(appFolder);
            // Two bands at 0, shared by the Speaker and Headphone settings, so applying Flat sets
            // every band to zero.
            var bands = new[] { new { Freq = 31, Val = 0f }, new { Freq = 62, Val = 0f } };
            File.WriteAllText(Path.Combine(appFolder, "Flat.json"), JsonConvert.SerializeObject(new
            {
                Id = StorageConstants.FlatPresetId, Name = "Flat", Type = ProfileType.Factory, Order = 1,
                Settings = new[] { new { Type = "Speaker", Bands = bands }, new { Type = "Headphone", Bands = bands } }
            }));
            // The aggregated EQ feature is what the later asserts read to see which preset was
            // applied.
            var eq = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId");

            var manager = new EqProfileManager(device, locator, new FileIO());
            // The new preset is built from the active one, Flat, so it starts with its two zero
            // bands.
            var rock = (EqProfile)manager.SaveNewProfile("Rock", "", "", manager.GetActiveProfile());
            // Band index 1 of the first settings entry, Speaker in Flat's order, goes from 0 to 6
            // before the save.
            rock.Settings[0].Bands[1].Value = 6;
            manager.SaveProfile(rock);

            // A new manager reads the file back and applies the selected preset's speaker bands.
            var reloaded = new EqProfileManager(device, locator, new FileIO());
            // A fresh manager selects Rock again and applies its speaker bands, so the feature
            // reads 6 for band 1.
            Assert.Equal(rock.Id, reloaded.GetActiveProfileId());
            Assert.Equal(6f, eq.GetValue<float>("GraphicEqBandLevelEffectParameterId", 1));

            reloaded.DeleteProfile(rock.Id);
            Assert.False(File.Exists(rock.FilePath));
            // Deleting the active preset makes Flat active, and its band 1 value of 0 reaches the
            // device.
            Assert.Equal(StorageConstants.FlatPresetId, reloaded.GetActiveProfileId());
            Assert.Equal(0f, eq.GetValue<float>("GraphicEqBandLevelEffectParameterId", 1));
            // Flat itself cannot be deleted.
            Assert.Throws<InvalidOperationException>(() => reloaded.DeleteProfile(StorageConstants.FlatPresetId));
        }

        [Fact]
        public void AudioProfileManagerStartsWithoutAFactoryProfile()
        {
            var device = new Device(null, null) { DeviceName = "Dev" + Guid.NewGuid().ToString("N") };
            // No shipped audio profiles exist under this device name, so the list is empty.
            Assert.Empty(new Audio.AudioProfileManager(device, new TempFolderLocator(), new FileIO()).GetProfileList());
        }

        [Fact]
        public void LightingProfileOfAnOlderVersionIsUpgradedInPlaceAndListedOnce()
        {
            var device = new Device(null, null) { DeviceName = "Dev" + Guid.NewGuid().ToString("N") };
            var locator = new TempFolderLocator();
            // User lighting profiles are read from the user product folder, not from the product
            // folder where factory ones live.
            string userFolder = Path.Combine(locator.GetUserProductFolder(device.DeviceName), "Profiles", "Lighting");
            Directory.CreateDirectory(userFolder);
            File.WriteAllText(Path.Combine(userFolder, "Old.json"), JsonConvert.SerializeObject(new
            {
                Type = LightingProfile.ProfileType.User, Version = "1.0", Name = "Old", Id = "126", SubId = "63", Settings = new object[0]
            }));

            // The upgrade keeps the single profile, now at the current version.
            var upgraded = new Lighting.JsonOnly.ProfileManager(device, locator).GetProfileList().Single();
            Assert.Equal(LightingProfile.VERSION, upgraded.Version);
            // The upgraded profile is written back over Old.json, so the folder still holds one
            // file.
            Assert.Single(Directory.GetFiles(userFolder));
        }

        [Fact]
        public void LightingProfileSavedOverAFactoryOneIsReloadedAndDeletingItBringsTheFactoryOneBack()
        {
            // This device saves over factory profiles of the same name.
            var device = new Device(null, null) { DeviceName = "Katana" };
            var locator = new TempFolderLocator();
            string appFolder = Path.Combine(locator.GetProductFolder(device.DeviceName), "Profiles", "Lighting");
            Directory.CreateDirectory(appFolder);
            File.WriteAllText(Path.Combine(appFolder, "Wave.json"), JsonConvert.SerializeObject(new
            {
                Type = LightingProfile.ProfileType.Factory, Version = "1.1", Name = "Wave", Id = "1", SubId = "0", Order = 1
            }));

            // The manager loads the shipped Wave profile first, then the User profile named "wave"
            // is saved over it.
            var manager = new Lighting.JsonOnly.ProfileManager(device, locator);
            var mine = new LightingProfile
            {
                Type = LightingProfile.ProfileType.User, Name = "wave", Id = "126", SubId = "63",
                Settings = new List<LightingSettings> { new LightingSettings { Type = LightingSettings.ProfileSettingsType.External, Pattern = 4, Speed = 9 } }
            };
            manager.SaveNewProfile(mine);
            // The names match despite case, so the saved object replaces Wave and is the only
            // listed profile.
            Assert.Same(mine, manager.GetProfileList().Single());

            // A fresh manager reads the User profile back from disk with its External settings.
            var saved = new Lighting.JsonOnly.ProfileManager(device, locator).GetProfileList().Single(p => p.Type == LightingProfile.ProfileType.User);
            // Speed 9 survived the round trip through the file.
            Assert.Equal(9u, saved.GetProfileSettings(LightingSettings.ProfileSettingsType.External).Speed);

            // The delete looks up the name regardless of case. It removes the user file and the
            // factory Wave returns to the list.
            manager.DeleteProfile("WAVE");
            Assert.False(File.Exists(mine.FilePath));
            Assert.Equal(LightingProfile.ProfileType.Factory, manager.GetProfileList().Single().Type);
            // Deleting the factory profile by name does not throw and leaves it listed.
            manager.DeleteProfile("Wave");
            Assert.Single(manager.GetProfileList());
        }

        /// <summary>The Katana's HID control (1054/12871) over a stand-in device with four profile slots.</summary>
        class KatanaHid : HIDControl
        {
            /// <summary>
            /// The vendor and product ids are set both on the control and on the device under it.
            /// The device is initialized and opened before it becomes HIDCtrl, so calls through the
            /// control reach an open device with four profile slots.
            /// </summary>
            public KatanaHid()
            {
                nVendorID = 0x041E;
                nProductID = 12871;
                var device = new CTHIDRpA { VendorID = 0x041E, ProductID = 12871, NumProfiles = 4 };
                device.Initialize(0, 0);
                device.Open(0x041E, 12871, "", 0, 0, null, out _, 0);
                HIDCtrl = device;
            }
        }

        [Fact]
        public void FirmwareProfileInfoChangeKeepsTheSlotsFirmwareVisibilityAndName()
        {
            // Slot 0 is the default and slot 3 the scratch slot, so slots 1 and 2 are listed.
            var hid = new KatanaHid();
            // Slot 1 gets a name and slot 2 is hidden before any manager lists the slots.
            hid.SetTalrerioAudioSlotProfileName(1, "Night Drive");
            hid.SetFWSlotVisibility(2, false);
            // The SDK loader is not on this machine, so the control is cached as HIDDeviceManager would.
            var cached = (List<HIDControl>)typeof(HIDDeviceManager).GetField("hidControls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HIDDeviceManager.Instance);
            cached.Add(hid);
            try
            {
                var manager = new FirmwareProfile.AvengerFWProfileManager(new Device(null, null) { DeviceName = "Katana" }, new TempFolderLocator());
                // The first listed entry is slot 1, and its Id is the slot name.
                Assert.Equal("Night Drive", manager.GetProfileList()[0].Id);

                // The firmware reports a profile info change for each slot through the HID callback.
                var onProfileInfo = (HIDControl.PFNProfileInfo)typeof(HIDControl).GetField("CBProfileInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hid);
                onProfileInfo(1, 0, 0);
                onProfileInfo(2, 0, 0);
                // The list is built again after the callbacks, so the assert sees their effect.
                manager.EnumProfileList();
                // Slot 1 keeps its name, and hidden slot 2 is listed under the delete marker, so
                // the info change reset neither.
                Assert.Equal(new[] { "Night Drive", "Talrerio_DeleteSlotProfileName" }, manager.GetProfileList().Select(p => p.Id));
            }
            finally
            {
                // Removing the control in finally keeps it out of later tests, even when an assert
                // fails.
                HIDDeviceManager.Instance.RemoveHIDControl(hid);
            }
        }
    }
}
