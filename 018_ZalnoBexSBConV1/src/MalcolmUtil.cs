using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Resource, theme and message box helpers of the lighting, macro and settings pages.
    /// </summary>
    public static class MalcolmUtil
    {
        public const string AppName = ZalnoBex.MB.Utilities.Utility.AppName;

        public static readonly char[] InvalidProfileNameChars = Utility.InvalidProfileNameChars;
        public static readonly char[] InvalidNameChars = System.IO.Path.GetInvalidFileNameChars();

        public static string GetResourceString(string resourceKey, string defaultIfNotFound = "")
        {
            return Utility.GetResourceString(resourceKey, defaultIfNotFound);
        }

        /// <summary>A stored profile name shown in the current language: its resource text, else the name itself.</summary>
        public static string GetTranslatedUIString(string name)
        {
            return string.IsNullOrEmpty(name) ? name : Utility.GetResourceString(name, name);
        }

        /// <summary>Profile names match regardless of case.</summary>
        public static bool IsProfileMatched(string name1, string name2)
        {
            return string.Equals(name1, name2, StringComparison.OrdinalIgnoreCase);
        }

        public static MessageBoxResult ShowMessageBox(string text, string caption = AppName, MessageBoxButton button = MessageBoxButton.OK, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return MessageBox.Show(text, caption, button, MessageBoxImage.None, defaultResult);
        }

        public static bool GetPresetSaveName(double left, double top, int maxLength, char[] invalidChars, ref string newName)
        {
            return PresetDialogService.GetPresetSaveName(left, top, maxLength, invalidChars, ref newName);
        }

        public static Brush GetResourceSolidColorBrush(string key)
        {
            return Application.Current?.TryFindResource(key) as Brush;
        }

        public static Brush GetSBConV1ThemeResourceSolidColorBrush(string key)
        {
            return GetResourceSolidColorBrush(key);
        }

        public static Style GetResourceStyle(string key)
        {
            return Application.Current?.TryFindResource(key) as Style;
        }

        public static Style GetSBConV1ThemeResourceStyle(string key)
        {
            return GetResourceStyle(key);
        }

        public static ImageSource GetSBConV1ThemeResourceImageBrush(string key)
        {
            return Utility.GetResourceImageBrush(key);
        }

        /// <summary>Lighting preset ID of a profile the user made on the lighting page.</summary>
        public const string String_UserCreatedProfileID = "127";
        /// <summary>Lighting preset ID of a profile the user made through the dashboard; sorted last.</summary>
        public const string String_UserCreatedProfileIDThruDashboard = "126";

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Tells the host window to show or hide the macro state on the app icon.</summary>
        public static void UpdateAppIcon(bool bMacroOn)
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
                return;
            MacroIconDefinitions.IconType iconType = bMacroOn ? MacroIconDefinitions.IconType.MacroOn : MacroIconDefinitions.IconType.Default;
            PostMessage(new WindowInteropHelper(mainWindow).Handle, (uint)MacroIconDefinitions.CustomizedMsg.nCTWinMsg_UpdateAppIcon, (IntPtr)(int)iconType, IntPtr.Zero);
        }

        /// <summary>The firmware ID of a device is its vendor and product ID, "VID_xxxx&amp;PID_xxxx".</summary>
        public static bool GetFirmwareIDFromProductID(uint nVid, uint nPid, ref string strFirmwareID)
        {
            if (nVid == 0 || nPid == 0)
                return false;
            strFirmwareID = Util.GetDeviceID(nVid, nPid);
            return true;
        }

        /// <summary>Reads version, name and serial number from the device the firmware ID names.</summary>
        public static bool GetFirmwareVersion(Library.MalcolmControl malcolmCtrl, string strFirmwareID, ref string strVersion, ref string strDeviceName, ref string strSerialNo)
        {
            string[] ids = (strFirmwareID ?? "").Split('&');
            uint nVid, nPid;
            if (ids.Length != 2 || !ids[0].StartsWith("VID_") || !ids[1].StartsWith("PID_")
                || !uint.TryParse(ids[0].Substring(4), System.Globalization.NumberStyles.HexNumber, null, out nVid)
                || !uint.TryParse(ids[1].Substring(4), System.Globalization.NumberStyles.HexNumber, null, out nPid))
                return false;
            HIDModules.HIDMonitorControl monitor = new HIDModules.HIDMonitorControl(false, false);
            return monitor.GetFirmwareVersionStringEx(nVid, nPid, ref strVersion, ref strDeviceName, ref strSerialNo);
        }

        /// <summary>Shows the colour picker's title in the current language.</summary>
        public static void TranslateColorPicker(ZalnoBex.UI.Framework.UserControls.ColorPickerDialog dialog)
        {
            dialog.Title = GetResourceString("resStrColor", dialog.Title);
        }

        /// <summary>Forgets the device's last speaker EQ preset, as a profile switch brings its own.</summary>
        public static void ClearLastEQPresetOption(Talrerio.Platform.Devices.Models.Device device)
        {
            (Talrerio.Platform.Storage.Preset.PresetServicePool.Instance.GetPresetService(device, "SpeakerEq") as Talrerio.Platform.Storage.Preset.Eq.EqPresetService)?.ClearLastPresetOption();
        }

        /// <summary>Restores the factory settings of the device's speaker EQ preset of a deleted profile.</summary>
        public static void RevertFactoryEQPreset(Talrerio.Platform.Devices.Models.Device device, string strPresetID)
        {
            Talrerio.Platform.Storage.Preset.PresetServicePool.Instance.GetPresetService(device, "SpeakerEq")?.RevertFactoryPreset(strPresetID);
        }
    }
}
