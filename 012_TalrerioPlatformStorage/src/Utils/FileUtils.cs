/*
 * Static file helpers: guessing whether a path names a directory, combining the two
 * SignatureCheckUtil checks, and computing an MD5 hex digest of a file.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;

namespace Talrerio.Platform.Storage.Utils
{
    public class FileUtils
    {
        public static bool IsPathDirectory(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            path = path.Trim();

            if (Directory.Exists(path))
                return true;

            // When nothing exists at the path, the code guesses. A trailing separator, or an empty
            // extension as in "C:\out\archive.", means directory; "C:\out\report.txt" means file.
            if (File.Exists(path))
                return false;

            // neither of the file exists
            // let's assume based on last character
            // if ends with '\' or '/'
            if (new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }.Any(x => path.EndsWith(x.ToString())))
                return true;

            // if doesn't have extension
            // treat as directory
            return string.IsNullOrWhiteSpace(Path.GetExtension(path));
        }

        /// <summary>
        /// &amp;= on bool does not short-circuit, so both checks always run, and the result is true
        /// only if both pass.
        /// </summary>
        public static bool CheckSignatureFromFile(string filePath)
        {
            bool trusted = SignatureCheckUtil.CheckSignature(filePath);
            trusted &= SignatureCheckUtil.IsTrusted(filePath);
            return trusted;
        }

        public static string HashFromFile(string filepath)
        {
            if (!File.Exists(filepath))
                throw new FileNotFoundException("Could not find the specified file.", filepath);

            byte[] hashBytes;
            MD5 check = new MD5CryptoServiceProvider();

            // FileShare.ReadWrite lets the hash be taken while another process holds the file open
            // for writing.
            using (Stream file = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                hashBytes = check.ComputeHash(file);
            }
            // BitConverter yields uppercase pairs such as "9E-10-7D"; removing the dashes leaves
            // 32 hex characters for the 16-byte digest.
            string hashStr = BitConverter.ToString(hashBytes);
            return hashStr.Replace("-", String.Empty);
        }
    }
}
