using System;

namespace Talrerio.Platform.Mixer.Library
{
    /// <summary>
    /// Carries a failed native result code into the log.
    /// </summary>
    public class MalLgcyLibraryErrorException : Exception
    {
        public CTMalLgcyLibrary.CTAUDENDPOINTRESULT Result { get; private set; }

        public MalLgcyLibraryErrorException(CTMalLgcyLibrary.CTAUDENDPOINTRESULT result)
            : base("Legacy mixer library returned " + result)
        {
            Result = result;
        }
    }
}
