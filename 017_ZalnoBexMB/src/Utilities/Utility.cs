/*
 * Static helpers for the desktop app: WPF resource lookup and a custom message box, per-user
 * autorun registry handling, process launching, path and file helpers, parsing of null-separated
 * character buffers, a device check, timestamped text logging and a speech recognition probe. The
 * two autorun methods share one registry value under the current user, named by
 * Constants.ProductName. CheckAutoRunState reports true when that value contains both the running
 * executable's path and the background argument, which is what RunAtSystemStartUp writes.
 */
using Talrerio.Platform.Communication;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.MB.Views.AppUpdate;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;

namespace ZalnoBex.MB.Utilities
{
    using log4net;

    public static class Utility
    {
        public const string AppName = "Sound Blaster Connect";
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetResourceString(string resourceKey, string defaultIfNotFound = "")
        {
            // Without a running WPF application there are no resources to search, so the caller's
            // default is returned.
            if (Application.Current == null)
            {
                return defaultIfNotFound;
            }

            var res = Application.Current.TryFindResource(resourceKey);
            // Any resource that is found is turned into text with ToString; a missing resource or
            // empty text falls back to defaultIfNotFound.
            var strRes = res == null ? null : res.ToString();
            return !string.IsNullOrEmpty(strRes) ? strRes : defaultIfNotFound;
        }

        public static bool CheckAutoRunState()
        {
            ModifyRegistry oregistry = new ModifyRegistry();
            oregistry.BaseRegistryKey = Registry.CurrentUser;
            oregistry.SubKey = Constants.AutoRunKeyPath;
            string value = oregistry.Read(Constants.ProductName);
            // A missing value, or one that points at another executable or lacks the background
            // argument, counts as autorun being off.
            if (value != null
                && value.Contains(Constants.RunBackgroundArg)
                && value.Contains(Process.GetCurrentProcess().MainModule.FileName))
            {
                return true;
            }

            return false;
        }

        public static void RunAtSystemStartUp(bool isRunAtStartUpEnabled)
        {
            ModifyRegistry oregistry = new ModifyRegistry();
            oregistry.BaseRegistryKey = Registry.CurrentUser;
            oregistry.SubKey = Constants.AutoRunKeyPath;
            // The value is read here only so that the disable branch can skip the delete when
            // there is no entry.
            string value = oregistry.Read(Constants.ProductName);

            if (isRunAtStartUpEnabled)
            {
                string pathSBConnectBTEx = Process.GetCurrentProcess().MainModule.FileName;
                Logger.Debug("add exe path to startup: " + pathSBConnectBTEx);
                // The path is quoted so that spaces in it do not split the command, giving "<exe
                // path>" followed by the background argument.
                string autoRunCommand = "\"" + pathSBConnectBTEx + "\" " + Constants.RunBackgroundArg;
                oregistry.Write(Constants.ProductName, autoRunCommand);
            }
            else
            {
                if (value != null)
                {
                    oregistry.DeleteKey(Constants.ProductName);
                }
            }
        }

        public static void ProcessStart(string AURL)
        {
            // Null or empty input returns at once instead of reaching Process.Start.
            if (string.IsNullOrEmpty(AURL))
            {
                return;
            }
            // Any exception from Process.Start is discarded, so the call returns normally whether
            // or not anything was opened.
            try
            {
                Process.Start(AURL);
            }
            catch
            {
            }
        }

        public static MessageBoxResult ShowMessageBox(string AMessageBoxText, string ACaption = Utility.AppName, MessageBoxButton AButton = MessageBoxButton.OK)
        {
            // None is returned when showing the dialog throws, for example when there is no
            // current application; the exception is only logged at debug level.
            MessageBoxResult messageBoxResult = MessageBoxResult.None;
            CustomMessageBox customMessageBox = new CustomMessageBox();
            try
            {
                customMessageBox.Owner = Application.Current.MainWindow;
                messageBoxResult = customMessageBox.ShowDialogWith(AMessageBoxText, ACaption, AButton);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.ToString());
            }

            return messageBoxResult;
        }

        public static List<string> GetSpeakerEqConfigFiles(string folderRelativePath)
        {
            // Only files directly in the folder whose names end in ".cfg" (case-sensitive) are
            // kept. A relative folder resolves against the current directory, and each result is
            // made absolute.
            var files = Directory.GetFiles(folderRelativePath)
                .Where(path => path.EndsWith(".cfg"))
                .Select(path => Path.GetFullPath(path));
            return files.ToList();
        }

        public static string GetAppDomainPath(string relativePath)
        {
            // No separator is inserted: relativePath is appended to BaseDirectory exactly as
            // given.
            return AppDomain.CurrentDomain.BaseDirectory + relativePath;
        }

        /// <summary>
        /// Splits a buffer of null-terminated strings. For example, "ab\0c\0\0" gives "ab" at i=0
        /// (j stops at 3, length 3-0-1=2), then "c" at i=3, and the null at i=5 ends the parse. An
        /// empty array gives an empty list.
        /// </summary>
        public static List<string> MultiStringToList(char[] multistring)
        {
            List<string> strlist = new List<string>();
            for (int i = 0; i < multistring.Length; )
            {
                int j = i;
                // A null at the start of an entry is an empty string, which ends the list, so the
                // closing double null stops parsing.
                if (multistring[j++] == '\0')
                {
                    break;
                }
                // A last entry with no closing null is dropped, because the scan reaches the end
                // without adding it.
                while (j < multistring.Length)
                {
                    if (multistring[j++] == '\0')
                    {
                        strlist.Add(new string(multistring, i, j - i - 1));
                        break;
                    }
                }
                i = j;
            }
            return strlist;
        }

        /// <summary>
        /// A device counts as valid only if it has a non-empty endpoint list.
        /// </summary>
        public static bool IsDeviceValid(Device device)
        {
            return device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0;
        }

        public static void Log(string logMessage, TextWriter w)
        {
            // Each entry begins on a new line with the local time and long date, followed by the
            // message on its own indented line.
            w.Write("\r\nLog Entry : ");
            w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString());
            w.WriteLine("  :{0}", logMessage);
        }

        public static bool IsWinRTSpeechRecognizeSupported(string language)
        {
            // Support is tested by creating a recogniser and initialising dictation for the
            // language; an exception from either step means it is unsupported.
            try
            {
                var speechRecognizer = new Talrerio.Platform.Input.SpeechRecognition.WinRTSpeechRecognizer();
                speechRecognizer.InitializeDictationRecognizer(language);
                speechRecognizer.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
