/*
 * Defines how the library update service fetches a package file. The default treats the uri as a
 * local file path and copies it synchronously, logging failures and reporting them as false
 * instead of throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using System.IO;
using System.Reflection;

namespace ZalnoBex.Services
{
    public interface IFileRetriever
    {
        Task<bool> RetrieveFile(string uri, string fileDest);
    }

    public class DefaultFileRetriever : IFileRetriever
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Task<bool> RetrieveFile(string uri, string fileDest)
        {
            try
            {
                // File.Copy without overwrite throws when fileDest already exists, so that case
                // also returns false.
                File.Copy(uri, fileDest);
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                Logger.Debug($"Exception occurred when trying to copy file from {uri} to {fileDest}, exception is {e}");
                return Task.FromResult(false);
            }
            
        }
    }

    
}
