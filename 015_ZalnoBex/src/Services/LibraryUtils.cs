/*
 * Loads each file ending in ".dll" in a single folder, not its subfolders, with Assembly.LoadFrom.
 * The service uses it on a product's language folder and product folder before loading the view
 * model assembly.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZalnoBex.Services
{
    public static class LibraryUtils
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void LoadDlls(string folder)
        {
            // EndsWith is case-sensitive here, so files ending ".DLL" are skipped; a missing
            // folder makes Directory.GetFiles throw.
            List<string> dllList = Directory.GetFiles(folder).Where(f => f.EndsWith(".dll")).Select(f => Path.GetFullPath(f)).ToList();
            if (dllList.Count == 0)
            {
                Logger.Debug("Nothing to load from common folder.");
                return;
            }
            dllList.ForEach(p =>
            {
                Logger.Debug($"Loading dll {p}");
                // A load that throws ends the ForEach, so later DLLs in the list are not loaded.
                Assembly.LoadFrom(p);
            });
        }
    }
}
