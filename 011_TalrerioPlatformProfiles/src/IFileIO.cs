/*
 * Puts the file-system calls that profile handling uses behind an interface: existence checks,
 * directory creation, delete, copy, file enumeration and file-name extraction.
 */
using System.Collections.Generic;
using System.IO;

namespace Talrerio.Platform.Profiles
{
    public interface IFileIO
    {
        bool FileExists(string path);
        bool DirectoryExists(string path);
        DirectoryInfo DirectoryCreate(string path);
        void FileDelete(string filePath);
        void FileCopy(string filename, string destFile, bool overwrite);
        IEnumerable<string> DirectoryEnumerateFiles(string directoryPath, string pattern, SearchOption searchOption);
        string PathGetFileName(string path);
    }
}
