/*
 * IOException thrown when a product package file on disk cannot be replaced; ProductPackageManager
 * responds by keeping the package for a later install.
 */
using System;

namespace Talrerio.SXFiConnect.Services
{
    public class UpdateExistingLibraryFailedException : System.IO.IOException
    {
        public UpdateExistingLibraryFailedException(string message)
        : base(message)
        {
        }

        public UpdateExistingLibraryFailedException(string message, Exception innerException)
        : base(message, innerException)
        {
        }
    }
}
