/*
 * Two small types. One holds the name, file name and URLs of a release-notes file. The other is an
 * IOException subtype that carries a message and, optionally, an inner exception.
 */
using System;
using log4net;
using Newtonsoft.Json.Linq;
using ZalnoBex.UI.Framework.Utils;
using System.IO;
using System.Reflection;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class ReleaseNotes
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string SoftwareName { get; }
        public string FileName { get; set; }
        public string FileUrl { get; set; }
        /// <summary>
        /// The constructor does not set this property, so it stays null until it is assigned.
        /// </summary>
        public string LocalizedFielUrl { get; set; }

        public ReleaseNotes(string softwareName, string fileName, string fileUrl)
        {
            this.SoftwareName = softwareName;
            this.FileName = fileName;
            this.FileUrl = fileUrl;
        }
    }

    /// <summary>
    /// Derives from IOException, so handlers that catch IOException also catch it.
    /// </summary>
    public class UpdateExistingLibraryFailedException : IOException
    {
        public UpdateExistingLibraryFailedException(string message) : base(message)
        {
        }

        public UpdateExistingLibraryFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
