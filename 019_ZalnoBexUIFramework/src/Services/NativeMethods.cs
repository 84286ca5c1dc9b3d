/*
 * Declares one native call that reads a master volume level into a float; Acquire makes that call
 * once and discards both the returned code and the level.
 */
using System.Runtime.InteropServices;

namespace ZalnoBex.UI.Framework.Services
{
    public static class NativeMethods
    {
        [DllImport("MalLgcy.dll", EntryPoint = "CSCTGetMasterVolume", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CSCTGetMasterVolume([MarshalAs(UnmanagedType.LPWStr)]string lpwszAudEndpointID, bool fScalar, ref float pfLevel);
        
        public static void Acquire()
        {
            float value = 0.0F;
            CSCTGetMasterVolume("", true, ref value);
        }
    }
}
