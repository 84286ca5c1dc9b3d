/*
 * Declares loading and saving of configuration objects, either whole or by named section. The
 * generic loads require a class with a parameterless constructor.
 */
using System;

namespace Talrerio.Platform.Storage
{
    public interface IConfigIO
    {

        T Load<T>() where T : class, new();

        T LoadSection<T>(string sectionName) where T : class, new();

        Object Load(Type type);

        Object LoadSection(Type type, string sectionName);

        void Save(object content, bool createFile = false);

        void SaveSection(Object content, string sectionName);
    }
}
