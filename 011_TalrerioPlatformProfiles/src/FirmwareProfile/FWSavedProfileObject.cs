using System;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    /// <summary>
    /// One firmware saved profile slot as FWSavedProfileCtrl reads it from the device.
    /// </summary>
    public class FWSavedProfileObject
    {
        public UInt32 ProfileIndex { get; set; }
        public UInt32 MainIndex { get; set; }
        public UInt32 SubIndex { get; set; }
        public bool IsFactoryDefault { get; set; }
        public bool IsAutoSave { get; set; }
        public bool IsCustomizable { get; set; }
        public bool IsVisible { get; set; }
        public bool HasInitialized { get; set; }
        public string strProfileNameFromFW { get; set; }
    }
}
