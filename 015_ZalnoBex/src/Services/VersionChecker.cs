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
            string[] currentStr = currentVersion.Split('.');
            string[] expectedStr = expectedVersion.Split('.');
            int minLength = Math.Min(currentStr.Length, expectedStr.Length);
            for (int i = 0; i < minLength; i++)
            {
                int current = Int32.Parse(currentStr[i]);
                int expected = Int32.Parse(expectedStr[i]);
                if (current != expected)
                {
                    return current > expected ? VersionCheckResult.CurrentHigher : VersionCheckResult.ExpectedHigher;
                }
            }
            if (currentStr.Length == expectedStr.Length)
            {
                return VersionCheckResult.CurrentMatchExpected;
            }
            else
            {
                return currentStr.Length > expectedStr.Length ? VersionCheckResult.CurrentHigher : VersionCheckResult.ExpectedHigher;
            }
        }
    }
}
