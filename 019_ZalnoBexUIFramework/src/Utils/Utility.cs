/*
 * Gathers static helpers for the WPF pages: typed lookups in the application's resources, owned
 * message boxes and a rename dialog, date and country lists, and auto-run registry settings.
 * Resource lookups return a fallback instead of failing when no Application is running. The
 * auto-run helpers share one value name and one command format, so what RunAtSystemStartUp writes
 * is what CheckAutoRunState recognises.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using log4net;
using Microsoft.Win32;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Storage.Utils;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils.Lighting;
using ZalnoBex.UI.Framework.Views;
using LightingProfile = Talrerio.Platform.Profiles.Lighting.Profile;

namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// Resource lookups, message boxes and small application helpers shared by the pages.
    /// </summary>
    public static class Utility
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This is the single name length limit: it is passed to the save dialog and exposed as
        /// MaxGeneralProfileChars.
        /// </summary>
        private const int MaxNameLength = 256;
        public const int MaxGeneralProfileChars = MaxNameLength;
        /// <summary>
        /// These are the same invalid file-name characters that CreateRenameProfilePreset hands to
        /// the save dialog.
        /// </summary>
        public static readonly char[] InvalidProfileNameChars = System.IO.Path.GetInvalidFileNameChars();

        public static T GetLocalizedValue<T>(string key)
        {
            return GetResource<T>(key);
        }

        public static string GetLocalizedValue(string key)
        {
            return GetLocalizedValue<string>(key);
        }

        public static T GetLocalizedValue<T>(string key, T defaultValue)
        {
            return GetResource(key, defaultValue);
        }

        public static T GetResource<T>(string key)
        {
            return GetResource(key, default(T));
        }

        public static T GetResource<T>(string key, T defaultValue)
        {
            // A missing resource, a resource of another type, or no running Application all give
            // defaultValue. With the one-argument overloads that is default(T), so null for
            // strings and images.
            return Application.Current?.TryFindResource(key) is T value ? value : defaultValue;
        }

        public static string GetAppExecutionPath()
        {
            // BaseDirectory usually ends with a separator; trimming removes it, so C:\App\ becomes
            // C:\App.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        public static string GetResourceString(string resourceKey, string defaultIfNotFound = "")
        {
            var strRes = Application.Current?.TryFindResource(resourceKey)?.ToString();
            // Unlike GetResource, this turns any resource into text with ToString, and an empty
            // result counts as not found.
            return !string.IsNullOrEmpty(strRes) ? strRes : defaultIfNotFound;
        }

        public static ImageSource GetResourceImageBrush(string resName)
        {
            return GetResource<ImageSource>(resName);
        }

        /// <summary>
        /// The en-US text of a resource whatever language is active (used for analytics).
        /// </summary>
        public static string GetEnglishString(string key, string defaultValue = null)
        {
            var resources = LanguageSwitcher.Instance.enResources;
            // If the English table is not loaded or lacks the key, this falls back to
            // defaultValue, or to the key itself when no default is given. A non-string entry
            // gives null.
            return resources != null && resources.Contains(key) ? resources[key] as string : (defaultValue ?? key);
        }

        public static string CustomMessage(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static MessageBoxResult ShowMessageBox(string text, string caption = null, MessageBoxButton button = MessageBoxButton.OK)
        {
            try
            {
                // The dialog is owned by the main window when there is one. Any exception while
                // showing it is logged and reported as MessageBoxResult.None.
                return new CustomMessageBox { Owner = Application.Current?.MainWindow }.ShowDialogWith(text, caption, button);
            }
            catch (Exception ex)
            {
                Logger.Error("ShowMessageBox failed", ex);
                return MessageBoxResult.None;
            }
        }

        public static MessageBoxResult ShowMessageBoxWithSpecificBtn(string text, string approveButtonText, string caption,
            MessageBoxButton button = MessageBoxButton.OKCancel, string denyButtonText = null, bool forceShowClose = false)
        {
            return new CustomMessageBox { Owner = Application.Current?.MainWindow }
                .ShowMessageBoxWithSpecificBtn(text, approveButtonText, caption, button, denyButtonText, forceShowClose);
        }

        public static MessageBoxResult ShowSpecialMessageBox(string text1, string text2, string caption, MessageBoxButton button)
        {
            return new CustomMessageBox { Owner = Application.Current?.MainWindow }.ShowSpecialDialogWith(text1, text2, caption, button);
        }

        /// <summary>
        /// Month names in the UI language, January first.
        /// </summary>
        public static List<string> GetMonths()
        {
            // The year 2000 only supplies a valid date. The "MMMM" format in CurrentUICulture then
            // gives each full month name.
            return Enumerable.Range(1, 12).Select(m => new DateTime(2000, m, 1).ToString("MMMM", System.Threading.Thread.CurrentThread.CurrentUICulture)).ToList();
        }

        /// <summary>
        /// Birth years from this year back over a hundred years, newest first.
        /// </summary>
        public static List<string> InitYears()
        {
            // Gives 100 entries, from the current year down to 99 years before it.
            return Enumerable.Range(0, 100).Select(i => (DateTime.Now.Year - i).ToString()).ToList();
        }

        /// <summary>
        /// English country names, sorted; CountryNameConverter turns a name back into its region.
        /// </summary>
        public static List<string> GetCountryList()
        {
            // Re-sorted by English name with repeated names dropped, whereas GetRegionList orders
            // by display name.
            return GetRegionList().Select(r => r.EnglishName).Distinct().OrderBy(n => n).ToList();
        }

        /// <summary>
        /// Asks for a new or changed profile/preset name; a name already used by another entry of the
        /// given lists is refused with a message and asked again. Returns false when cancelled.
        /// </summary>
        public static bool CreateRenameProfilePreset(bool isProfile, string titleKey, string messageKey, ref string name,
            List<AudioProfile> audioProfiles, List<IdNamePair> presets, List<LEDPresetInfo> ledProfiles, List<LightingProfile> profiles = null)
        {
            // Every existing name is collected once from all four lists, and a null list adds
            // nothing.
            var names = (audioProfiles?.Select(p => p.Name) ?? Enumerable.Empty<string>())
                .Concat(presets?.Select(p => p.Name) ?? Enumerable.Empty<string>())
                .Concat(ledProfiles?.Select(p => p.DisplayName) ?? Enumerable.Empty<string>())
                .Concat(profiles?.Select(p => p.Name) ?? Enumerable.Empty<string>()).ToList();
            // The starting name is always accepted again, so keeping an entry's own name is not
            // refused as a duplicate.
            string original = name;
            while (true)
            {
                var dialog = new SavePresetDialog { Owner = Application.Current?.MainWindow };
                dialog.lblTitle.Text = GetLocalizedValue<string>(titleKey);
                dialog.lblMessage.Text = GetLocalizedValue<string>(messageKey);
                dialog.tboxSaveName.Text = name;
                string newName = name;
                // Cancelling ends the loop with false, and name keeps the last value set in the
                // loop.
                if (!dialog.ShowAsSaveDialog(MaxNameLength, System.IO.Path.GetInvalidFileNameChars(), ref newName))
                {
                    return false;
                }
                // The duplicate test ignores case, e.g. "Gaming" collides with an existing
                // "gaming".
                if (newName != original && names.Any(n => string.Equals(n, newName, StringComparison.OrdinalIgnoreCase)))
                {
                    ShowMessageBox(GetLocalizedValue<string>(isProfile ? "resProfileNameExists" : "resPresetNameExists"), null, MessageBoxButton.OK);
                    // The refused text fills the dialog on the next round, so the user can edit it
                    // instead of retyping it.
                    name = newName;
                    continue;
                }
                name = newName;
                return true;
            }
        }

        public static void CloseUpgradeFirmwareDialog()
        {
            // The open dialogs are copied to a list first, because closing a window removes it
            // from Application.Windows. With no Application, nothing is closed.
            foreach (var dialog in Application.Current?.Windows.OfType<CMDDialogs.FindNewFirmwareDialog>().ToList() ?? new List<CMDDialogs.FindNewFirmwareDialog>())
            {
                dialog.Close();
            }
        }

        public static string ConvertVersionToString(Version version)
        {
            return version?.ToString();
        }

        /// <summary>
        /// "yyyy-MM-01" from a year and a month name out of months.
        /// </summary>
        public static string FormatDateofBirth(string month, string year, List<string> months)
        {
            // The month's index in months gives its number: "March" at index 2 with year "1990"
            // gives 1990-03-01. A month not in the list gives 00.
            return string.Format("{0}-{1:00}-01", year, months.IndexOf(month) + 1);
        }

        public static List<RegionInfo> GetRegionList()
        {
            // Several specific cultures map to the same region, e.g. en-US and es-US both give US.
            // So one region is kept per Name, then sorted by localized display name.
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(c => new RegionInfo(c.Name))
                .GroupBy(r => r.Name).Select(g => g.First())
                .OrderBy(r => r.DisplayName).ToList();
        }

        public static string GetAppId(string defaultAppId)
        {
            return (Application.Current as IApplication)?.AppId ?? defaultAppId;
        }

        /// <summary>
        /// 1 when the AE series sound card is set to direct mode (stored by the app under DirectModeType).
        /// </summary>
        public static long GetAEDirectModeType()
        {
            // Returns 0 when nothing is stored; the lookup uses the app id, or an empty string
            // when none is set.
            return RegistryKeyUtility.GetCurrentUserRegistryKey(string.Empty, "DirectModeType", GetAppId(""), 0L);
        }

        public static string GetAudioFormatName(AudioFormat format)
        {
            // E.g. a ValidBitRate of 24 and a SamplingRate of 48000 give "24 bit, 48000 Hz".
            return string.Format("{0} bit, {1} Hz", format.ValidBitRate, format.SamplingRate);
        }

        public static bool IsFeatureSupported(RestrictedFeature feature)
        {
            // Only checks that the value is a declared member of RestrictedFeature, so any named
            // member counts as supported.
            return Enum.IsDefined(typeof(RestrictedFeature), feature);
        }

        public static bool IsRunInBackground()
        {
            // True when any command-line argument equals the background argument exactly, the
            // executable path included.
            return Environment.GetCommandLineArgs().Contains(Constants.RunBackgroundArg);
        }

        public static bool IsWindows10()
        {
            var version = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null);
            // CurrentMajorVersionNumber is absent before Windows 10, so GetValue returns null and
            // the result is false.
            return version is int major && major >= 10;
        }

        public static void ProcessStart(string url)
        {
            // Null or empty targets are ignored, and start failures are logged rather than thrown.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot start " + url, ex);
            }
        }

        /// <summary>
        /// The auto-run value name is the app id, or the process name when no app id is set.
        /// </summary>
        private static string AutoRunName => GetAppId(Process.GetCurrentProcess().ProcessName);

        public static bool CheckAutoRunState()
        {
            var registry = new ModifyRegistry { BaseRegistryKey = Registry.CurrentUser, SubKey = Constants.AutoRunKeyPath };
            string value = registry.Read(AutoRunName);
            // Counts as enabled only when the stored command holds both the background argument
            // and this executable's path. An entry written for another install location therefore
            // reads as off.
            return value != null && value.Contains(Constants.RunBackgroundArg)
                && value.Contains(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// Returns whether the auto-run entry was written or removed.
        /// </summary>
        public static bool RunAtSystemStartUp(bool isRunAtStartUpEnabled)
        {
            var registry = new ModifyRegistry { BaseRegistryKey = Registry.CurrentUser, SubKey = Constants.AutoRunKeyPath };
            if (isRunAtStartUpEnabled)
            {
                // Writes the quoted executable path followed by the background argument, which is
                // the form CheckAutoRunState looks for.
                return registry.Write(AutoRunName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" " + Constants.RunBackgroundArg);
            }
            // When disabling, an absent entry returns false without attempting a delete.
            return registry.Read(AutoRunName) != null && registry.DeleteKey(AutoRunName);
        }
    }
}
