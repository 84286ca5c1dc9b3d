using System;
using System.Reflection;

namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// Loads product libraries (LibraryUtils keeps the signature check) and reads assembly versions.
    /// </summary>
    public class LibraryUtil : ILibraryUtil
    {
        public void LoadDlls(string folder)
        {
            LibraryUtils.LoadDlls(folder);
        }

        public Type GetTypeFromAssembly(string assemblyPath, string deviceViewModelClassPath)
        {
            return Assembly.LoadFrom(assemblyPath).GetType(deviceViewModelClassPath);
        }

        /// <summary>
        /// The version of the running application.
        /// </summary>
        public Version GetExecutingAssemblyVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
        }

        /// <summary>
        /// The version of this framework library.
        /// </summary>
        public Version GetCurrentAssemblyVersion()
        {
            return typeof(LibraryUtil).Assembly.GetName().Version;
        }
    }
}
