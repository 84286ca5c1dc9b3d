/*
 * Loads DLLs from a folder, resolves a type from an assembly file, and reports assembly versions.
 */
using Talrerio.Platform.Devices.Models;
using System;

namespace ZalnoBex.UI.Framework.Utils
{
    public interface ILibraryUtil
    {
        void LoadDlls(string folder);
        Type GetTypeFromAssembly(string assemblyPath, string deviceViewModelClassPath);
        System.Version GetExecutingAssemblyVersion();
        System.Version GetCurrentAssemblyVersion();
    }
}
