using System;
using System.Net;
using System.Threading.Tasks;

namespace Talrerio.Platform.Network
{
    /// <summary>
    /// Fetches the file at uri into fileDest; true once the file is saved.
    /// </summary>
    public interface IFileRetriever
    {
        Task<bool> RetrieveFile(string uri, string fileDest);
    }

    /// <summary>
    /// A file retriever that reports download progress.
    /// </summary>
    public interface IWebFileRetriever : IFileRetriever
    {
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
    }

    /// <summary>
    /// Downloads over http(s) (or copies a file: uri). A failed download throws the WebException.
    /// </summary>
    public class WebFileRetriever : IWebFileRetriever
    {
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public async Task<bool> RetrieveFile(string uri, string fileDest)
        {
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += (sender, e) => DownloadProgressChanged?.Invoke(this, e);
                await client.DownloadFileTaskAsync(new Uri(uri), fileDest);
            }
            return true;
        }
    }
}
