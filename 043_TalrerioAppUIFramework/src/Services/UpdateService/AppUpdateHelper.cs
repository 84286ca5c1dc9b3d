using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Talrerio.App.UI.Framework.Services.UpdateService
{
    /// <summary>
    /// Downloads installers and runs them.
    /// </summary>
    public class AppUpdateHelper
    {
        /// <summary>
        /// Downloads url to filePath, reporting progress in percent. True when the file arrived and
        /// its SHA-256 matches hash (hex, any case); a file that does not match is deleted.
        /// </summary>
        public virtual async Task<bool> DownloadAsync(Uri url, string filePath, string hash, Action<double> progress)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (s, e) => progress?.Invoke(e.ProgressPercentage);
                    await client.DownloadFileTaskAsync(url, filePath);
                }
                if (string.Equals(ComputeHash(filePath), hash, StringComparison.OrdinalIgnoreCase))
                    return true;
                File.Delete(filePath);
            }
            catch (WebException)
            {
            }
            return false;
        }

        /// <summary>
        /// Runs the installer and waits for it to exit; true when it exits with 0.
        /// </summary>
        public virtual Task<bool> RunAsync(string filePath)
        {
            return Task.Run(() =>
            {
                using (var process = Process.Start(filePath))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            });
        }

        private static string ComputeHash(string filePath)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(filePath))
                return string.Concat(sha.ComputeHash(stream).Select(b => b.ToString("x2")));
        }
    }
}
