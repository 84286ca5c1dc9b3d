using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

/// <summary>
/// Debug trace used by the device wrappers.
/// </summary>
public static class Util
{
    static bool showDebugText = true;

    public static void PrintDebug(string message)
    {
        if (showDebugText)
            Debug.WriteLine(message);
    }

    /// <summary>Turns the PrintDebug trace on or off.</summary>
    public static void SetShowDebugText(bool show)
    {
        showDebugText = show;
    }

    /// <summary>A file name in folder that does not exist yet: prefix, a new GUID, then extension.</summary>
    public static string GetSaveGuidFullName(string folder, string extension, string prefix = "")
    {
        string fullName;
        do
            fullName = Path.Combine(folder, prefix + Guid.NewGuid().ToString() + extension);
        while (File.Exists(fullName));
        return fullName;
    }

    /// <summary>Widens the combo box to its widest item plus padding.</summary>
    public static void FitComboBoxToContents(ref System.Windows.Controls.ComboBox comboBox, int padding)
    {
        double width = 0;
        foreach (object item in comboBox.Items)
        {
            var element = item as System.Windows.FrameworkElement;
            if (element == null)
                continue;
            element.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            width = Math.Max(width, element.DesiredSize.Width);
        }
        if (width > 0)
            comboBox.Width = width + padding + System.Windows.SystemParameters.VerticalScrollBarWidth;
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

    /// <summary>Writes key=value into [section] as WritePrivateProfileString does (UTF-16 file).</summary>
    public static void WriteIniFileString(string path, string section, string key, string value)
    {
        var lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
        int at = -1;
        bool inSection = false;
        for (int i = 0; i < lines.Count; i++)
        {
            string line = lines[i].Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                if (inSection) break;
                inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                if (inSection) at = i + 1;
            }
            else if (inSection && line.Contains("=") && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
            {
                lines.RemoveAt(i);
                at = i;
                break;
            }
            else if (inSection && line.Length > 0)
                at = i + 1;
        }
        if (at < 0) { lines.Add("[" + section + "]"); at = lines.Count; }
        lines.Insert(at, key + "=" + value);
        File.WriteAllLines(path, lines, Encoding.Unicode);
    }

    /// <summary>Reads key from [section] of the program's own "&lt;exe name&gt;.ini"; false when absent.</summary>
    public static bool GetProjectIniFlag(string section, string key, string defaultValue, ref string value)
    {
        string found = GetIniFileString(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetAppExeNameWithoutExt() + ".ini"), section, key, null);
        value = found ?? defaultValue;
        return found != null;
    }

    public static string GetAppExeNameWithoutExt()
    {
        return Path.GetFileNameWithoutExtension((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
    }

    /// <summary>Shell folder ids; the values are those of Environment.SpecialFolder.</summary>
    public enum SpecialFolderCSIDL
    {
        CSIDL_LOCAL_APPDATA = 0x1c
    }

    public static string GetSpecialFolder(SpecialFolderCSIDL folder)
    {
        return Environment.GetFolderPath((Environment.SpecialFolder)folder);
    }

    public static void LaunchProcess(string fileName, string arguments)
    {
        Process.Start(fileName, arguments);
    }

    /// <summary>Text of a fixed-size ANSI buffer from the driver, up to the first zero.</summary>
    public static string ConvertToString(sbyte[] buffer)
    {
        if (buffer == null) return string.Empty;
        int zeroAt = Array.IndexOf(buffer, (sbyte)0);
        return Encoding.Default.GetString((byte[])(Array)buffer, 0, zeroAt < 0 ? buffer.Length : zeroAt);
    }

    public static string ConvertToString(ushort[] buffer)
    {
        return Talrerio.Platform.Devices.Utils.StringUtils.ConvertToString(buffer);
    }

    /// <summary>Text of a fixed-size UTF-16 byte buffer, up to the first zero character.</summary>
    public static string ConvertToUnicodeString(byte[] buffer)
    {
        string decoded = buffer == null ? string.Empty : Encoding.Unicode.GetString(buffer);
        int zeroAt = decoded.IndexOf('\0');
        return zeroAt < 0 ? decoded : decoded.Substring(0, zeroAt);
    }

    /// <summary>Bytes as hex text, e.g. 0A1B.</summary>
    public static string ConvertToStringX(byte[] buffer)
    {
        return buffer == null ? string.Empty : BitConverter.ToString(buffer).Replace("-", "");
    }
}
