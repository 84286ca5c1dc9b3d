// Stand-in for the maker's software update engine (CTSwUpd, class CCTSoftwareUpdate): no update
// server is reached. It offers only the packages published to it in this process (none at start),
// so Check answers "no update" (0 and an empty version) unless a newer one was published, and
// Download copies the published package file into the target folder, reporting progress.
using System;
using System.Collections.Generic;
using System.IO;

namespace CTSwUpd
{
    public class CCTSoftwareUpdate
    {
        // The three caller spellings name the same four states.
        public enum DownloadStatus
        {
            STS_DownloadUpdatePayload = 1, STS_DownloadSuccess = 2, STS_UserCancel = 3, STS_ErrorExit = 4,
            Progress = STS_DownloadUpdatePayload, Completed = STS_DownloadSuccess, DownloadCanceled = STS_UserCancel, DownloadFailed = STS_ErrorExit,
            DOWNLOADING = STS_DownloadUpdatePayload, DOWNLOADED = STS_DownloadSuccess, FAILED_TO_DOWNLOAD = STS_ErrorExit,
        }

        public delegate void DownloadProgressCallback(DownloadStatus status, int progressPercent);

        public const int S_OK = 0, E_FAIL = 2, E_CANCELLED = 3;

        private class Package { public string Version, VersionEx, File; }
        private static readonly Dictionary<string, Package> offers = new Dictionary<string, Package>();

        private string checkedSwId;
        private volatile bool cancel;

        /// <summary>What the stand-in's update server offers for a software id from now on.</summary>
        public static void Publish(string swId, string version, string versionEx, string packageFile)
        {
            lock (offers) { offers[swId] = new Package { Version = version, VersionEx = versionEx, File = packageFile }; }
        }

        private static Package Find(string swId)
        {
            lock (offers) { return swId != null && offers.TryGetValue(swId, out var p) ? p : null; }
        }

        /// <summary>0 with an empty version when nothing newer is offered; 0 with the offered versions and size otherwise.</summary>
        public int Check(string swId, string swVerInstalled, int flags, out string newSwVer, out string newSwVerEx, out long downloadSize)
        {
            newSwVer = ""; newSwVerEx = ""; downloadSize = 0;
            if (string.IsNullOrEmpty(swId)) return E_FAIL;
            checkedSwId = swId;
            var p = Find(swId);
            if (p == null || !IsNewer(p.Version, swVerInstalled)) return S_OK;
            if (!File.Exists(p.File)) return E_FAIL;
            newSwVer = p.Version; newSwVerEx = p.VersionEx; downloadSize = new FileInfo(p.File).Length;
            return S_OK;
        }

        private static bool IsNewer(string offered, string installed)
        {
            if (string.IsNullOrEmpty(installed)) return true;
            if (Version.TryParse(offered, out var o) && Version.TryParse(installed, out var i)) return o > i;
            return !string.Equals(offered, installed, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Downloads the package of swId (or of the last checked id) into targetPath; blocks until done.</summary>
        public int Download(string swId, string targetPath, string proxy, DownloadProgressCallback callback, out string targetFilename)
        {
            targetFilename = null;
            cancel = false;
            var p = Find(swId ?? checkedSwId);
            if (p == null || !File.Exists(p.File))
            {
                callback?.Invoke(DownloadStatus.STS_ErrorExit, 0);
                return E_FAIL;
            }
            string name = Path.GetFileName(p.File), target = Path.Combine(targetPath, name);
            int percent = 0;
            try
            {
                using (var src = File.OpenRead(p.File))
                using (var dst = File.Create(target))
                {
                    var buffer = new byte[64 * 1024];
                    long done = 0, total = src.Length;
                    int n;
                    while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (cancel) break;
                        dst.Write(buffer, 0, n);
                        done += n;
                        percent = (int)(done * 100 / total);
                        callback?.Invoke(DownloadStatus.STS_DownloadUpdatePayload, percent);
                    }
                }
            }
            catch (IOException)
            {
                callback?.Invoke(DownloadStatus.STS_ErrorExit, percent);
                return E_FAIL;
            }
            if (cancel)
            {
                File.Delete(target);
                callback?.Invoke(DownloadStatus.STS_UserCancel, percent);
                return E_CANCELLED;
            }
            targetFilename = name;
            callback?.Invoke(DownloadStatus.STS_DownloadSuccess, 100);
            return S_OK;
        }

        /// <summary>Stops a running download; 0 on success.</summary>
        public int Cancel()
        {
            cancel = true;
            return S_OK;
        }
    }
}
