/*
 * Loads each file ending in .dll from the top level of a folder into the process with
 * Assembly.LoadFrom, after checking its signature through FileUtils.
 */
using Talrerio.Platform.Storage.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using log4net;

namespace ZalnoBex.UI.Framework.Utils
{
    public static class LibraryUtils
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void LoadDlls(string folder)
        {
            List<string> libs = Directory.GetFiles(folder)
                                            .Where(f => f.EndsWith(".dll"))
                                            .Select(f => Path.GetFullPath(f)).ToList();

            if (libs.Count == 0)
            {
                Logger.Debug("Nothing to load from common folder.");
                return;
            }

            // Files are checked and loaded one at a time, so a failed check throws after earlier
            // files are already loaded and leaves the rest unloaded.
            libs.ForEach(p =>
            {
                if (!FileUtils.CheckSignatureFromFile(p))
                {
                    throw new InvalidOperationException("Invalid assembly signature.");
                }

                Logger.Debug("Loading dll " + p);
                Assembly.LoadFrom(p);
            });
        }
    }
}
