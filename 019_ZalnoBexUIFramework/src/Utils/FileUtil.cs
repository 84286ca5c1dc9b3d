/*
 * Implements IFileUtil as thin wrappers over System.IO, FileVersionInfo and the FileUtils helpers.
 * It adds an async text read and a HEAD request that gives a remote file's size without
 * downloading it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Talrerio.Platform.Storage.Utils;

namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// The file system as the package manager sees it; signature and hash checks are those of FileUtils.
    /// </summary>
    public class FileUtil : IFileUtil
    {
        public async Task<string> FileReadText(string path)
        {
            // File.OpenText reads as UTF-8 and honours a byte order mark. The reader is disposed
            // once the whole text has been read.
            using (var reader = File.OpenText(path))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public bool FileExists(string path) => File.Exists(path);
        public void FileMove(string filePath, string destPath) => File.Move(filePath, destPath);
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public DirectoryInfo DirectoryCreate(string path) => Directory.CreateDirectory(path);
        /// <summary>
        /// FileVersion is null when the file has no version resource.
        /// </summary>
        public string GetFileVersionInfo(string path) => FileVersionInfo.GetVersionInfo(path).FileVersion;
        public bool CheckSignatureFromFile(string filePath) => FileUtils.CheckSignatureFromFile(filePath);
        public string HashFromFile(string filepath) => FileUtils.HashFromFile(filepath);
        public bool IsPathDirectory(string path) => FileUtils.IsPathDirectory(path);
        public void FileDelete(string filePath) => File.Delete(filePath);
        /// <summary>
        /// The true argument overwrites an existing destination file.
        /// </summary>
        public void FileCopy(string filename, string destFile) => File.Copy(filename, destFile, true);
        /// <summary>
        /// Lists only the top directory, and does so lazily as the caller iterates.
        /// </summary>
        public IEnumerable<string> DirectoryEnumerateFiles(string directoryPath, string pattern) => Directory.EnumerateFiles(directoryPath, pattern);

        /// <summary>
        /// The size the server reports for updateURL (-1 when it reports none).
        /// </summary>
        public async Task<long> GetWebFileSizeAsync(string updateURL)
        {
            var request = WebRequest.Create(updateURL);
            // HEAD asks for the headers only, so no file body is transferred.
            request.Method = "HEAD";
            using (var response = await request.GetResponseAsync())
            {
                return response.ContentLength;
            }
        }
    }
}
