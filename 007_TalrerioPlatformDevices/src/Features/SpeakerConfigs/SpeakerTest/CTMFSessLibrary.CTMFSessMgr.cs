using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    partial class CTMFSessLibrary
    {
        /// <summary>
        /// Media session component (COM class) that CTMFSessControl creates and uses through
        /// ICTMFSession.
        /// </summary>
        [ComImport, Guid("B8E52095-5F76-402A-BD13-5ED0B8688B74")]
        public class CTMFSessMgr
        {
        }
    }
}
