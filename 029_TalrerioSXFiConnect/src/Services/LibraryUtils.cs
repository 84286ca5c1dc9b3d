/*
 * Loads the assembly files found at the top level of a folder into the running process, and stops
 * with an exception at the first file that fails the signature check.
 */
using Talrerio.Platform.Storage.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Talrerio.SXFiConnect.Services
{
    public static class LibraryUtils
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Load dlls from a given folder
        /// </summary>
        /// <param name="folder">The folder we should load our dlls from.</param>
        public static void LoadDlls(String folder)
        {
            // Only names ending in lowercase ".dll" match, and subfolders are not searched.
            List<string> files = Directory.GetFiles(folder).Where(f => f.EndsWith(".dll")).Select(f => Path.GetFullPath(f)).ToList();
            if (files.Count == 0)
            {
                Logger.Debug(string.Format("Nothing to load from common folder."));
                return;
            }
            files.ForEach(p =>
            {
                // The check runs on each file just before it is loaded, so a failing file stops
                // the loop after the earlier files are already loaded.
                if (!FileUtils.CheckSignatureFromFile(p))
                {
                    throw new InvalidOperationException("Invalid assembly signature.");
                }
                Logger.Debug(string.Format("Loading dll {0}", p));
                var assembly = Assembly.LoadFrom(p);
            });
        }
    }
}
