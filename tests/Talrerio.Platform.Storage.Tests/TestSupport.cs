/*
 * Helpers for the storage tests: a per-run temp root, unique ids and devices, factory preset
 * files, an in-memory feature and a product folder locator. TestEnv's static constructor points
 * the per-user data and config folders below that root, so it has to run before the settings store
 * is first touched. WriteFactoryFile and TempFolderLocator also put their files below the same
 * root, so no run mixes with another's files. Tests do not run in parallel anywhere in the
 * assembly because the stores are shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Xunit;

// The settings store and UserManager are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrerio.Platform.Storage.Tests
{
    static class TestEnv
    {
        /// <summary>
        /// Under Mono the per-user settings file lives below XDG_DATA_HOME, so pointing it at a
        /// temp folder before the first settings access keeps the tests off the user's files.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "StorageTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once, after Root is set and before any TestEnv member is first used, so a test has
        /// to touch TestEnv before its first settings access for the redirect to apply.
        /// </summary>
        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each call yields a new id, for
        /// example "Dev" followed by 32 digits.
        /// </summary>
        public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N");

        /// <summary>
        /// A unique name keeps devices made by different tests apart in the shared store.
        /// </summary>
        public static Device NewDevice() => new Device(null, null) { DeviceName = NewId("Dev") };

        /// <summary>Writes a factory preset file holding one section, as ConfigIO reads it.</summary>
        public static string WriteFactoryFile(string sectionId, object section)
        {
            string path = Path.Combine(Root, NewId("factory") + ".json");
            // The file holds one JSON object whose only key is the section id;
            // WriteFactoryFile("Eq", section) writes {"Eq": ...} with the section serialized by
            // Json.NET.
            File.WriteAllText(path, JsonConvert.SerializeObject(new Dictionary<string, object> { { sectionId, section } }));
            return path;
        }
    }

    /// <summary>A device feature that keeps the values set on it.</summary>
    class FakeFeature : IAggregatedFeature
    {
        /// <summary>
        /// Plain values are stored under the effect id and indexed values under Key(effectId,
        /// index), so both kinds share this one dictionary.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// For example ("Bass", 2) gives "Bass#2".
        /// </summary>
        static string Key(string effectId, int index) => effectId + "#" + index;

        public string FeatureId => "Fake";
        public bool IsEnabled() => true;
        public bool IsEnabled_FCFE() => true;
        public void SetEnabled(bool enabled) { }
        public void SetEnabled_FCFE(bool enabled) { }
        public void Toggle() { }
        public void Toggle_FCFE() { }
        /// <summary>
        /// An id that was never set gives default(T); a value stored as another type makes the
        /// unboxing cast throw InvalidCastException.
        /// </summary>
        public T GetValue<T>(string effectId) => values.TryGetValue(effectId, out var v) ? (T)v : default(T);
        public T GetValue_FCFE<T>(string effectId) => GetValue<T>(effectId);
        public T GetValue<T>(string effectId, int index) => GetValue<T>(Key(effectId, index));
        public T GetValue_FCFE<T>(string effectId, int index) => GetValue<T>(effectId, index);
        public void SetValue<T>(T newValue, string effectId) => values[effectId] = newValue;
        public void SetValue_FCFE<T>(T newValue, string effectId) => SetValue(newValue, effectId);
        public void SetValue<T>(T newValue, string effectId, int index) => values[Key(effectId, index)] = newValue;
        public void SetValue_FCFE<T>(T newValue, string effectId, int index) => SetValue(newValue, effectId, index);
        /// <summary>
        /// Reports ten indices whatever has been set.
        /// </summary>
        public int GetNumOfIndices(string effectId) => 10;
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId) => default(EffectParameterRangeConfig<T>);
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index) => default(EffectParameterRangeConfig<T>);
#pragma warning disable 67
        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder;
        public event FeatureToggledDelegate FeatureToggledHandler;
#pragma warning restore 67
        /// <summary>Tells the listeners that a value changed on the device.</summary>
        public void RaiseValueChanged() => EffectParameterValueChangedHanlder?.Invoke(null);
    }

    /// <summary>Product folders below the test's temp folder.</summary>
    class TempFolderLocator : IProductFolderLocator
    {
        /// <summary>
        /// App product folders go under "app" and user ones under "user", both below the per-run
        /// root, with each product in a subfolder named after it.
        /// </summary>
        public string GetProductsFolder() => Path.Combine(TestEnv.Root, "app");
        public string GetProductFolder(string productName) => Path.Combine(GetProductsFolder(), productName);
        public string GetUserProductsFolder() => Path.Combine(TestEnv.Root, "user");
        public string GetUserProductFolder(string productName) => Path.Combine(GetUserProductsFolder(), productName);
    }
}
