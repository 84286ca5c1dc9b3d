/*
 * Checks the preset services against a FakeFeature that holds effect parameter values by effect id
 * and band index. Factory presets are written to disk through TestEnv, and user choices are kept
 * in UserManager's settings. EqPresetService and MicEqPresetService load a factory file of
 * ten-band presets and apply the chosen one to the feature. They also store custom, overwritten
 * and reverted presets, which a new instance reads back once the settings are reloaded.
 * EqPresetService2 keeps each preset as its own JSON file in factory and user folders.
 * Eax3PresetService is checked for keeping unmatched live values and for refusing duplicate names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Storage.Preset.Eax;
using Talrerio.Platform.Storage.Preset.Eq;
using Xunit;

namespace Talrerio.Platform.Storage.Tests
{
    public class PresetServiceTests
    {
        /// <summary>
        /// These are the effect ids under which the feature stores speaker and mic EQ bands, and an
        /// index from 0 to 9 picks the band.
        /// </summary>
        const string EqEffect = "GraphicEqBandLevelEffectParameterId";
        const string MicEqEffect = "MicEqBandLevelEffectParameterId";
        /// <summary>
        /// These are ten band frequencies. FactoryEq pairs frequency i with values[i], so every
        /// value array must hold ten entries.
        /// </summary>
        static readonly int[] Freqs = { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };
        static readonly float[] Flat = new float[10];
        static readonly float[] Rock = { 4, 3, 2, 1, 0, -1, 0, 1, 2, 3 };

        readonly string root = TestEnv.Root;

        /// <summary>
        /// Builds a factory preset whose settings hold one "Common" entry of ten bands in dB.
        /// </summary>
        static PresetConfig<EqSettings> FactoryEq(string id, float[] values) => new PresetConfig<EqSettings>
        {
            Id = id, Name = id, Type = PresetType.Factory,
            Settings = new Dictionary<string, EqSettings>
            {
                { "Common", new EqSettings { Unit = "dB", Bands = Freqs.Select((f, i) => new EqBandConfig(f, values[i])).ToList() } }
            }
        };

        /// <summary>
        /// Writes Flat and Rock, in that order, as the factory file for the section and returns the
        /// file's path.
        /// </summary>
        static string WriteEqFactory(string sectionId) => TestEnv.WriteFactoryFile(sectionId,
            new PresetsConfig<EqSettings> { Presets = new List<PresetConfig<EqSettings>> { FactoryEq("Flat", Flat), FactoryEq("Rock", Rock) } });

        /// <summary>
        /// Reads bands 0 to 9 back from the feature, so they can be compared with a preset's
        /// values.
        /// </summary>
        static float[] Bands(FakeFeature feature, string effectId) => Enumerable.Range(0, 10).Select(i => feature.GetValue<float>(effectId, i)).ToArray();

        static EqPresetService LoadEq(Devices.Models.Device device, FakeFeature feature, string path)
        {
            // The section is always SpeakerEq, whatever section the factory file was written for.
            var service = new EqPresetService(device, SectionIds.SpeakerEq, feature);
            service.LoadPresets(path);
            return service;
        }

        [Fact]
        public void EqPresetServiceKeepsCustomAndOverwrittenPresetsAcrossInstances()
        {
            var device = TestEnv.NewDevice();
            var feature = new FakeFeature();
            string path = WriteEqFactory(SectionIds.SpeakerEq);
            var service = LoadEq(device, feature, path);
            Assert.Equal(new[] { "Flat", "Rock" }, service.GetPresets(PresetType.Factory).Select(p => p.Id));

            // Applying Rock writes its ten values to the speaker effect and records "Rock" as the
            // device's selected EQ.
            service.SetPreset("Rock");
            Assert.Equal(Rock, Bands(feature, EqEffect));
            Assert.Equal("Rock", UserManager.Instance.UserSettingsIO.GetSelectedEQPreset(device.DeviceName));

            // Setting band 0 to 9 makes the live bands differ from Rock. "Mine" and the
            // overwritten Rock are then both saved with that value.
            feature.SetValue(9f, EqEffect, 0);
            service.AddCustomPreset("Mine");
            service.OverwritePreset("Rock");

            // A fresh service, reading the settings back from disk, sees both edits.
            UserSettings.UserSettings.Default.Reload();
            var reloaded = LoadEq(device, feature, path);
            var all = reloaded.GetAllPresets();
            var mine = all.Single(p => p.Name == "Mine");
            Assert.Equal(PresetType.Custom, mine.Type);
            Assert.Equal(PresetType.CustomOverwriteFactory, all.Single(p => p.Id == "Rock").Type);

            feature.SetValue(0f, EqEffect, 0);
            // Band 0 was set to 0 just before, so a reverted Rock that has been re-applied must
            // bring band 0 back to Rock's 4.
            reloaded.RevertFactoryPreset("Rock");
            Assert.Equal(PresetType.Factory, reloaded.GetAllPresets().Single(p => p.Id == "Rock").Type);
            Assert.Equal(Rock, Bands(feature, EqEffect));

            reloaded.RemoveCustomPreset(mine.Id);
            // The fresh load shows only factory types, which confirms that both the revert and the
            // removal were saved.
            Assert.All(LoadEq(device, feature, path).GetAllPresets(), p => Assert.Equal(PresetType.Factory, p.Type));
        }

        [Fact]
        public void EqPresetServiceFollowsBandsChangedOnTheDevice()
        {
            var feature = new FakeFeature();
            var service = LoadEq(TestEnv.NewDevice(), feature, WriteEqFactory(SectionIds.SpeakerEq));
            service.SetPreset("Rock");

            for (int i = 0; i < Flat.Length; i++)
                feature.SetValue(Flat[i], EqEffect, i);
            // The bands now equal Flat, and raising ValueChanged makes the service match them to
            // Flat and switch its current preset.
            feature.RaiseValueChanged();
            Assert.Equal("Flat", service.CurrentPresetId);
        }

        [Fact]
        public void MicEqPresetServiceUsesTheMicEffectAndItsOwnSelection()
        {
            var device = TestEnv.NewDevice();
            var feature = new FakeFeature();
            var service = new MicEqPresetService(device, SectionIds.VoiceEq, feature);
            service.LoadPresets(WriteEqFactory(SectionIds.VoiceEq));

            var settings = UserManager.Instance.UserSettingsIO;
            // The speaker selection is set to Flat so the test can check below that the mic
            // service never changes it.
            settings.SetSelectedEQPreset(device.DeviceName, "Flat");
            service.SetPreset("Rock");
            // The mic service records its choice as the mic EQ selection, not the speaker one.
            Assert.Equal("Rock", settings.GetSelectedMicEq(device.DeviceName));

            // Adding a mic preset selects it as the mic EQ and leaves the speaker selection alone.
            service.AddCustomPreset("Mine");
            Assert.Equal(Rock, Bands(feature, MicEqEffect));
            // The speaker effect still reads all zeros, which are the Flat values.
            Assert.Equal(Flat, Bands(feature, EqEffect));
            var mine = settings.GetCustomPresets<EqSettings>(device.DeviceName, SectionIds.VoiceEq).Presets.Single();
            Assert.Equal("Mine", mine.Name);
            Assert.Equal(mine.Id, settings.GetSelectedMicEq(device.DeviceName));
            Assert.Equal("Flat", settings.GetSelectedEQPreset(device.DeviceName));
            // The custom mic preset is stored only under VoiceEq, so nothing exists under
            // SpeakerEq.
            Assert.Null(settings.GetCustomPresets<EqSettings>(device.DeviceName, SectionIds.SpeakerEq));

            // A new mic service starts from the mic selection.
            var reloaded = new MicEqPresetService(device, SectionIds.VoiceEq, feature);
            reloaded.LoadPresets(WriteEqFactory(SectionIds.VoiceEq));
            Assert.Equal(mine.Id, reloaded.CurrentPresetId);
        }

        [Fact]
        public void EqPresetService2KeepsCustomPresetFilesBesideTheFactoryCopies()
        {
            var device = TestEnv.NewDevice();
            var locator = new TempFolderLocator();
            // EqPresetService2 looks for factory preset files in Presets\EQ below the product's
            // app folder.
            string factoryFolder = Path.Combine(locator.GetProductFolder(device.DeviceName), @"Presets\EQ");
            Directory.CreateDirectory(factoryFolder);
            var flat = new Preset.Eq.EqPreset { Version = Preset.Eq.EqPreset.VERSION, Id = StorageConstants.FlatPresetId, Name = "Flat", Type = PresetType.Factory, Settings = new List<EqSettings>() };
            File.WriteAllText(Path.Combine(factoryFolder, "Flat.json"), JsonConvert.SerializeObject(flat));

            var service = new EqPresetService2(device, locator);
            // Flat is chosen first because its id is StorageConstants.FlatPresetId.
            Assert.Equal("Flat", service.CurrentPresetId);
            service.AddCustomPreset("Mine");
            // The user folder holds two files here: the new custom preset and, as the test name
            // says, a copy of the factory preset.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(locator.GetUserProductFolder(device.DeviceName), @"Presets\EQ")).Length);

            var reloaded = new EqPresetService2(device, locator);
            var mine = reloaded.GetPresets(PresetType.Custom).Single();
            Assert.Equal("Mine", mine.Name);
            Assert.Equal(mine.Id, reloaded.CurrentPresetId);
            // Flat is a factory preset, so removing it as a custom one throws.
            Assert.Throws<System.InvalidOperationException>(() => reloaded.RemoveCustomPreset("Flat"));

            reloaded.RemoveCustomPreset(mine.Id);
            // A fresh service finds no custom presets, so the deletion reached the user folder.
            Assert.Empty(new EqPresetService2(device, locator).GetPresets(PresetType.Custom));
        }

        /// <summary>An EqPresetService2 over a factory folder holding the given files.</summary>
        static EqPresetService2 NewEq2(params string[] nameAndContent)
        {
            var device = TestEnv.NewDevice();
            var locator = new TempFolderLocator();
            string factoryFolder = Path.Combine(locator.GetProductFolder(device.DeviceName), @"Presets\EQ");
            Directory.CreateDirectory(factoryFolder);
            for (int i = 0; i < nameAndContent.Length; i += 2)
                File.WriteAllText(Path.Combine(factoryFolder, nameAndContent[i]), nameAndContent[i + 1]);
            return new EqPresetService2(device, locator);
        }

        static string Eq2Preset(string id) => JsonConvert.SerializeObject(new Preset.Eq.EqPreset
        {
            Version = Preset.Eq.EqPreset.VERSION, Id = id, Name = id, Type = PresetType.Factory, Settings = new List<EqSettings>()
        });

        [Fact]
        public void EqPresetService2SkipsAnEmptyPresetFile()
        {
            // The empty file is skipped rather than failing the load, and Flat is still chosen.
            Assert.Equal("Flat", NewEq2("Flat.json", Eq2Preset(StorageConstants.FlatPresetId), "Empty.json", "").CurrentPresetId);
        }

        [Fact]
        public void EqPresetService2WithoutFlatOrSelectionStartsFromTheFirstPreset()
        {
            // Without a Flat preset or a saved selection, the first loaded preset, "Rock", becomes
            // current.
            Assert.Equal("Rock", NewEq2("Rock.json", Eq2Preset("Rock")).CurrentPresetId);
        }

        [Fact]
        public void Eax3PresetServiceStoresUnmatchedValuesAndRefusesDuplicateNames()
        {
            var device = TestEnv.NewDevice();
            var feature = new FakeFeature();
            var hall = new PresetConfig<Eax3Settings>
            {
                Id = "Hall", Name = "Hall", Type = PresetType.Factory,
                Settings = new Dictionary<string, Eax3Settings> { { "Speaker", new Eax3Settings { Environment = 2, Size = 7.5f, ReflectionsPan = new EaxVector(), ReverbPan = new EaxVector() } } }
            };
            string path = TestEnv.WriteFactoryFile(SectionIds.Eax3, new PresetsConfig<Eax3Settings> { Presets = new List<PresetConfig<Eax3Settings>> { hall } });
            // ConfigType "Speaker" selects the matching entry in each preset's settings
            // dictionary.
            var service = new Eax3PresetService(device, SectionIds.Eax3, feature) { ConfigType = "Speaker" };
            service.LoadPresets(path);

            // The live values match no preset, so they are kept as the default custom preset.
            Assert.Equal(StorageConstants.DefaultCustomId, service.CurrentPresetId);
            service.SetPreset("Hall");
            // Size reaches the environment-size parameter as a float, and Environment reaches its
            // parameter as an unsigned long.
            Assert.Equal(7.5f, feature.GetValue<float>("Eax3EnvironmentSizeEffectParameterId"));
            Assert.Equal(2UL, feature.GetValue<ulong>("Eax3EnvironmentEffectParameterId"));

            service.AddCustomPreset("Mine");
            // A second custom preset with an existing name is refused.
            Assert.Throws<PresetExistsException>(() => service.AddCustomPreset("Mine"));

            UserSettings.UserSettings.Default.Reload();
            var reloaded = new Eax3PresetService(device, SectionIds.Eax3, feature) { ConfigType = "Speaker" };
            reloaded.LoadPresets(path);
            var mine = reloaded.GetPresets(PresetType.Custom).Single(p => p.Name == "Mine");
            reloaded.RemoveCustomPreset(mine.Id);
            // After "Mine" is removed, only the default custom preset saved at load remains stored
            // for the section.
            Assert.Equal(new[] { StorageConstants.DefaultCustomId }, UserManager.Instance.UserSettingsIO
                .GetCustomPresets<Eax3Settings>(device.DeviceName, SectionIds.Eax3).Presets.Select(p => p.Id));
        }
    }
}
