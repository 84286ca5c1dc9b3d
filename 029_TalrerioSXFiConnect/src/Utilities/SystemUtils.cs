/*
 * Two small static helpers: one passes a string to the shell to open, the other reads the Windows
 * product name from the local machine registry.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace Talrerio.SXFiConnect.Utilities
{
    public class SystemUtils
    {
        public static void ProcessStart(string AURL)
        {
            if (string.IsNullOrEmpty(AURL))
            {
                // Null or empty input returns before any process is started.
                return;
            }

            try
            {
                // Launch failures are swallowed, so the caller gets no signal when nothing opens.
                Process.Start(AURL);
            }
            catch
            {
            }
        }

        public static bool IsWindows10()
        {
            RegistryKey regkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            string ProductName = (string)regkey.GetValue("ProductName");
            return ProductName.StartsWith("Windows 10");
        }
    }
}
