/*
 * Compares dotted numeric version strings part by part, and the first differing part decides. When
 * all shared parts match, the string with more parts counts as higher. For example, 1.2.10 against
 * 1.2.9 gives CurrentHigher because 10 > 9.
 */
using System;
using System.Linq;

namespace ZalnoBex.Services
{
    public enum VersionCheckResult
    {
        CurrentMatchExpected,
        CurrentHigher,
        ExpectedHigher
    }

    public class VersionChecker
    {
        public VersionCheckResult CheckVersion(string currentVersion, string expectedVersion)
        {
            // 3.2.15.12000, 1.0.0.0, exactly formatted like this
            string[] currentParts = currentVersion.Split('.');
            string[] expectedParts = expectedVersion.Split('.');
            int minLength = Math.Min(currentParts.Length, expectedParts.Length);
            for (int i = 0; i < minLength; i++)
            {
                // Int32.Parse throws on an empty or non-numeric part such as "1..0", and a null
                // version string throws before this point.
                int current = Int32.Parse(currentParts[i]);
                int expected = Int32.Parse(expectedParts[i]);
                if (current != expected)
                {
                    return current > expected ? VersionCheckResult.CurrentHigher : VersionCheckResult.ExpectedHigher;
                }
            }
            if (currentParts.Length == expectedParts.Length)
            {
                return VersionCheckResult.CurrentMatchExpected;
            }
            else
            {
                // For example, 1.0 against 1.0.0 gives ExpectedHigher, even though the extra part
                // is zero.
                return currentParts.Length > expectedParts.Length ? VersionCheckResult.CurrentHigher : VersionCheckResult.ExpectedHigher;
            }
        }
    }
}
