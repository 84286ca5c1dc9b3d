using System.Text;

namespace Talrerio.Platform.Devices.Models
{
	/// <summary>
	/// These information are extracted from Windows APIs, thus may be different from the official description from chip vendors.
	/// 
	/// USB devices, e.g. CXXXXX:
	///     BusType:        USB_BUS
	///     FunctionId:     N/A
	///     VendorId:       1102
	///     DeviceId:       N/A
	///     SubsystemId:    0012 = CXXXXX
	/// 
	/// PCIe devices with HDA function, e.g. CXXXXXX:
	///     BusType:        HDA_BUS
	///     FunctionId:     01 = HD-Audio Digital Function Group
	///     VendorId:       1102
	///     DeviceId:       0010 = CXXXXXX
	///     SubsystemId:    104390DB
	/// 
	/// PCIe devices with audio device driver, e.g. C2XXX:
	///     BusType:        PCI_BUS
	///     FunctionId:     01 = HD-Audio Digital Function Group
	///     VendorId:       1102
	///     DeviceId:       0011 = C2XXX
	///     SubsystemId:    10438241
	/// </summary>
	public class DeviceEndpointHardwareInfo
	{
		public BusType BusType { get; set; }
		public int VendorId { get; set; }
		public int DeviceId { get; set; }
		public int SubsystemId { get; set; }
		public int FunctionId { get; set; }

		public string InstanceId { get; set; }

		/// <summary>
		/// Rebuilds a hardware string for model table lookups, e.g. HDA_BUS, function 1, vendor
		/// 0x1102, device 0x10, subsystem 0x104390DB gives
		/// HDA_BUS\FUNC_01&amp;VEN_1102&amp;DEV_0010&amp;SUBSYS_104390DB.
		/// </summary>
		public string Info
		{
			get
			{
				// X4 is a minimum width, so an eight digit HD-Audio subsystem prints in full; USB
				// info prints FUNC_00 and DEV_0000 because those fields stay zero.
				return string.Format("{0}" + @"\FUNC_{1:X2}&VEN_{2:X4}&DEV_{3:X4}&SUBSYS_{4:X4}", BusType, FunctionId, VendorId, DeviceId, SubsystemId);
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Subsystem is padded to eight hex digits here, unlike the four used in Info.
			sb.Append(string.Format("BusType is {0}, VendorId is {1}, DeviceId is {2}, SubsystemId is {3}, ", BusType, string.Format("{0:X4}", VendorId), string.Format("{0:X4}", DeviceId), string.Format("{0:X8}", SubsystemId)));
			sb.Append(string.Format("FunctionId is {0}, InstanceId is {1}", FunctionId, InstanceId));
			return sb.ToString();
		}
	}
}
