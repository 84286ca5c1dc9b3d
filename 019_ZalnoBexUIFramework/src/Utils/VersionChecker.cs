/*
 * Compares dotted numeric version strings field by field and pulls a version number out of free
 * text such as a firmware string. When no version can be built from the text, it logs and returns
 * null.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZalnoBex.UI.Framework.Utils
{
    public class VersionChecker
    {
        private readonly static log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Compares the Version.ToString forms, so the field count depends on which components each
        /// Version has; 1.2 against 1.2.0 gives ExpectedHigher.
        /// </summary>
        public VersionCheckResult CheckVersion(Version currentVersion, Version expectedVersion)
        {
            return CheckVersion(currentVersion.ToString(), expectedVersion.ToString());
        }

        public VersionCheckResult CheckVersion(string currentVersion, string expectedVersion)
        {
            var current = currentVersion.Split('.');
            var expected = expectedVersion.Split('.');

            // Only the shared leading fields are compared as numbers; int.Parse throws for any
            // non-numeric field.
            var minFieldCount = Math.Min(current.Length, expected.Length);

            for (var i = 0; i < minFieldCount; i++)
            {
                var cmp1 = int.Parse(current[i]);
                var cmp2 = int.Parse(expected[i]);
                if (cmp1 != cmp2)
                {
                    return cmp1 > cmp2 ? VersionCheckResult.CurrentHigher : VersionCheckResult.ExpectedHigher;
                }
            }

            if (current.Length == expected.Length)
            {
                return VersionCheckResult.CurrentMatchExpected;
            }

            // When all shared fields match, the string with more fields counts as higher even if
            // its extra fields are zero, so "1.2.0" against "1.2" gives CurrentHigher.
            return current.Length > expected.Length
                ? VersionCheckResult.CurrentHigher
                : VersionCheckResult.ExpectedHigher;
        }

        public static Version ParseVersionString(string firmwareVersionString)
        {
            try
            {
                // Finds every run of at least two dot-separated numbers in the text.
                MatchCollection matches = Regex.Matches(firmwareVersionString, @"\d+\.\d+(\.\d+)*(\.\d+)*");
                if (matches.Count > 0)
                {
                    // Picks the match with the most dots, keeping the earliest one on ties; for
                    // "v1.2.3 build 4.5" this is "1.2.3".
                    string first = matches.Cast<Match>().Select(m => m.Value).OrderByDescending(s => s.Count(c => c == '.')).First();
                    return new Version(first);
                }
            }
            catch (FormatException e)
            {
                // Only FormatException is caught here; any other exception reaches the caller.
                Logger.Info("Unknown version string format in " + firmwareVersionString, e);
            }
            // Reached when no dotted number is found or when parsing it failed.
            return null;
        }
    }
}
