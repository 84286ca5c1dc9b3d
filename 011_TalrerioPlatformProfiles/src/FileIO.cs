/*
 * Forwards each IFileIO call directly to System.IO File, Directory and Path, so the manager's file
 * work can be replaced through the interface in tests. Exceptions from those calls pass through
 * unchanged.
 */
using System.Collections.Generic;
using System.IO;

namespace Talrerio.Platform.Profiles
{
    public class FileIO : IFileIO
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void FileDelete(string filePath)
        {
            File.Delete(filePath);
        }

        public void FileCopy(string filename, string destFile, bool overwrite)
        {
            // With overwrite false, this throws IOException when the destination already exists.
            File.Copy(filename, destFile, overwrite);
        }

        public IEnumerable<string> DirectoryEnumerateFiles(string directoryPath, string pattern, SearchOption searchOption)
        {
            // Lazy: files are read as the caller iterates, and each new enumeration reads the
            // directory again.
            return Directory.EnumerateFiles(directoryPath, pattern, searchOption);
        }

        public DirectoryInfo DirectoryCreate(string path)
        {
            // Succeeds without error when the directory already exists.
            return Directory.CreateDirectory(path);
        }

        public string PathGetFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
