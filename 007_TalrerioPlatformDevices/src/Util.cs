using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Debug trace used by the device wrappers.
/// </summary>
public static class Util
{
    public static void PrintDebug(string message)
    {
        Debug.WriteLine(message);
    }

    /// <summary>USB-style device id text, e.g. VID_041E&amp;PID_3126.</summary>
    public static string GetDeviceID(uint vendorId, uint productId)
    {
        return string.Format("VID_{0:X4}&PID_{1:X4}", vendorId, productId);
    }

    /// <summary>
    /// Reads key from [section] of an INI file, as GetPrivateProfileString does: names match
    /// without case, the value is trimmed and loses surrounding quotes, and defaultValue is
    /// returned when the file, section or key is missing.
    /// </summary>
    public static string GetIniFileString(string path, string section, string key, string defaultValue)
    {
        if (!File.Exists(path))
            return defaultValue;
        bool inSection = false;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
                inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
            else if (inSection && !line.StartsWith(";") && line.Contains("="))
            {
                int eq = line.IndexOf('=');
                if (string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(eq + 1).Trim();
                    return value.Length > 1 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0]
                        ? value.Substring(1, value.Length - 2) : value;
                }
            }
        }
        return defaultValue;
    }
}
