using System;
using System.IO;

namespace Talrerio.Platform.Storage.Utils
{
    /// <summary>
    /// A native library is loaded only from the application folder, and only when it passes the
    /// trust and signature checks.
    /// </summary>
    public static class ExternalLibraryValidator
    {
        public static bool IsLibraryValid(string libraryName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, libraryName);
            return File.Exists(path) && SignatureCheckUtil.CheckSignature(path, true);
        }
    }
}
