/*
 * File, directory and web helpers behind one interface: async text read, move, copy, delete, file
 * enumeration, version info, signature and hash checks, and the size of a file at a URL.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ZalnoBex.UI.Framework.Utils
{
    public interface IFileUtil
    {
        Task<string> FileReadText(string path);

        bool FileExists(string path);
        void FileMove(string filePath, string destPath);

        bool DirectoryExists(string path);
        DirectoryInfo DirectoryCreate(string path);

        string GetFileVersionInfo(string path);
        bool CheckSignatureFromFile(string filePath);
        string HashFromFile(string filepath);
        bool IsPathDirectory(string path);

        void FileDelete(string filePath);
        void FileCopy(string filename, string destFile);
        IEnumerable<string> DirectoryEnumerateFiles(string directoryPath, string pattern);

        Task<long> GetWebFileSizeAsync(string updateURL);
    }
}
