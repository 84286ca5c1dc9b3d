using System;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.CoreAudio.Externals
{
    /// <summary>
    /// propkeydef.h PROPERTYKEY: a format GUID and a property id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROPERTYKEY
    {
        public Guid fmtid;
        public int pid;

        public PROPERTYKEY(Guid fmtid, int pid)
        {
            this.fmtid = fmtid;
            this.pid = pid;
        }

        public override string ToString()
        {
            return fmtid + " " + pid;
        }
    }
}
