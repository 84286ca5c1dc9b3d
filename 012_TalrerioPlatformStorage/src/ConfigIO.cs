/*
 * Loads and saves objects as JSON in one file whose path is given at construction, either as the
 * whole file or as one named top-level section. Both kinds of load return a new instance of the
 * requested type when the file is missing. Section methods parse the file into a dynamic object
 * and pass the section through JSON text again to reach the target type. Reads use a resolver that
 * also covers non-public members, while both save methods serialize with Json.NET defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Talrerio.Platform.Storage
{
    public class ConfigIO : IConfigIO
    {
        /// <summary>
        /// Every instance property and field, public or not, is made readable and writable, so
        /// private state can be filled in on load.
        /// </summary>
        private class SettingsReaderContractResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = type
                    .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .Select(p => CreateProperty(p, memberSerialization))
                    .Union(type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                                .Select(f => CreateProperty(f, memberSerialization))).ToList();
                properties.ForEach(p =>
                                {
                                    p.Writable = true;
                                    p.Readable = true;
                                });
                return properties;
            }
        }
        /// <summary>
        /// Reference loops are skipped rather than throwing while serializing.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new SettingsReaderContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        private readonly string configurationFilePath;

        public ConfigIO(string configurationFilePath)
        {
            this.configurationFilePath = configurationFilePath;
        }

        public T Load<T>() where T : class, new()
        {
            return Load(typeof(T)) as T;
        }

        public T LoadSection<T>(string sectionName) where T : class, new()
        {
            return LoadSection(typeof(T), sectionName) as T;
        }

        public object LoadSection(Type type, string sectionName)
        {
            if (!File.Exists(configurationFilePath))
            {
                // Activator needs a parameterless constructor; Load<T> and LoadSection<T>
                // guarantee one through their new() constraint, but the Type overloads do not.
                return Activator.CreateInstance(type);
            }

            var fileContents = File.ReadAllText(configurationFilePath);
            var existing = JsonConvert.DeserializeObject<dynamic>(fileContents, JsonSerializerSettings);

            // A top-level key that is not in the file gives null here, so the caller gets a fresh
            // instance.
            var section = existing[sectionName];

            if (section != null)
            {
                // The section is written back to JSON text and read again with the custom
                // settings, so the resolver applies to it.
                return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(section), type, JsonSerializerSettings);
            }
            return Activator.CreateInstance(type);
        }

        public object Load(Type type)
        {
            if (!File.Exists(configurationFilePath))
            {
                return Activator.CreateInstance(type);
            }

            var fileContents = File.ReadAllText(configurationFilePath);
            return JsonConvert.DeserializeObject(fileContents, type, JsonSerializerSettings);
        }

        public void Save(object content, bool createFile = false)
        {
            // When the file is missing and createFile is false, nothing is written and no error is
            // raised.
            if (!File.Exists(configurationFilePath) && !createFile)
            {
                return;
            }
            File.WriteAllText(configurationFilePath, JsonConvert.SerializeObject(content));
        }

        public void SaveSection(object content, string sectionName)
        {
            if (!File.Exists(configurationFilePath))
            {
                return;
            }
            var fileContents = File.ReadAllText(configurationFilePath);
            var existing = JsonConvert.DeserializeObject<dynamic>(fileContents, JsonSerializerSettings);

            var section = existing[sectionName];

            // Only an existing section is replaced; a new section name is ignored and the file
            // stays as it was.
            if (section != null)
            {
                existing[sectionName] = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(content));
                // The whole file is rewritten from the parsed object, so the other sections are
                // kept.
                File.WriteAllText(configurationFilePath, JsonConvert.SerializeObject(existing));
            }
        }
    }
}
