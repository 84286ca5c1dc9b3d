/*
 * Bus kinds with fixed values; NO_BUS is 2, and HDA_BUS comes last at 3.
 */
namespace Talrerio.Platform.Devices.Models
{
    public enum BusType
    {
        USB_BUS = 0,
        PCI_BUS = 1,
        NO_BUS  = 2,
        HDA_BUS = 3
    }
}
