using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.CoreAudio.Externals;

namespace Talrerio.Platform.Devices.Models
{
    public static class MMDeviceUtils
    {
        // Constants
        //
        public const int Success = 0; // S_OK
        public const int Failure = -1; // E_FAIL

        // Methods
        //

        // Returns true if the status code is equal to or greater than 0; otherwise, false.
        public static bool IsSuccess(int hresult)
        {
            // Follows the HRESULT rule: any non-negative code, including success codes above 0,
            // counts as success.
            return hresult >= 0;
        }

        /// <summary>
        /// Null and non-COM objects are ignored, so this can be called unconditionally in cleanup
        /// paths.
        /// </summary>
        public static void ReleaseComObject(object propertyStore)
        {
            if (propertyStore != null && Marshal.IsComObject(propertyStore))
            {
                // Releases one runtime-callable-wrapper reference; the object must not be used
                // afterwards by this caller.
                Marshal.ReleaseComObject(propertyStore);
            }
        }
    }
}
