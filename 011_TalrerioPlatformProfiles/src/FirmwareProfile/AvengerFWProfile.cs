/*
 * Holds a firmware slot index and an LED profile ID on top of the shared Profile base type.
 */
using System;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;
using log4net;
namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    public class AvengerFWProfile : Profile
    {
       
        
       public AvengerFWProfile() { }

        public UInt32 nFWSlotProfileIndex { get; set; }
        public etLEDProfileIDs LEDProfileIndex { get; set; }

    }
}
