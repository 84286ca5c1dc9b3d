using log4net;
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Talrerio.Platform.Devices.Models
{
	public class DeviceEndpointHardwareInfoParser : IDeviceEndpointHardwareInfoParser
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Matches USB endpoint strings; the product id is stored as SubsystemId and the text after
		/// the final backslash is the instance id.
		/// </summary>
		public const string USBDeviceRegexPattern = @"^\{1\}.USB\\VID_(?<vendorId>\S{4})&PID_(?<subsystemId>\S{4})&MI_\S{2,}\\(?<instanceId>\S+)";

		/// <summary>
		/// This pattern has no instanceId group, so Groups[3] is the whole-match fallback group and
		/// instanceId comes out empty.
		/// </summary>
		public const string USBDeviceRegexPattern2 = @"^USB_BUS\\FUNC_\S{2}&VEN_(?<vendorId>\S{4})&DEV_\S{4}&SUBSYS_(?<subsystemId>\S{4})";

		/// <summary>
		/// FUNC_01          – Audio device driver (may be listed as HDAUDIO_FUNC_01_DEV_*
		///                                        in case of HD-Audio multifunction devices)
		/// FUNC_05          – Audio modem device driver
		/// FUNC_06          – Verb processing driver 1
		/// FUNC_07          – Verb processing driver 2
		/// </summary>
		public const string HDAudioDeviceRegexPattern = @"^\{1\}.HDAUDIO\\FUNC_(?<functionId>\S{2})&VEN_(?<vendorId>\S{4})&DEV_(?<deviceId>\S{4})&SUBSYS_(?<subsystemId>\S{8})&REV_\S{4,}\\(?<instanceId>\S+)";

		public const int HexadecimalBase = 16;

		/// <summary>
		/// The 100 ms timeout bounds matching time; a timeout throws and is caught below, so Parse
		/// returns null.
		/// </summary>
		private Regex USBDeviceRegex = new Regex(USBDeviceRegexPattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(100));
		private Regex USBDeviceRegex2 = new Regex(USBDeviceRegexPattern2, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(100));
		private Regex HDAudioDeviceRegex = new Regex(HDAudioDeviceRegexPattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(100));

		/// <summary>
		/// Tries the USB patterns first, then HD-Audio; returns null for no match or any failure,
		/// including a null input or non-hex digits.
		/// </summary>
		public DeviceEndpointHardwareInfo Parse(string hardwareInfo)
		{
			// Fields never set keep -1 only in these locals; returned objects leave unused fields
			// at zero.
			int functionId = -1;
			int vendorId = -1;
			int deviceId = -1;
			int subsystemId = -1;
			string instanceId = "";

			try
			{
				Match match = USBDeviceRegex.Match(hardwareInfo);

				if (match.Success)
				{
					// Match.Groups[0] is the original matched string.
					int i = 1;
					// Groups are read by position, so the named groups must keep their order in
					// the pattern.
					vendorId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					subsystemId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					instanceId = match.Groups[i++].Value;
					return new DeviceEndpointHardwareInfo()
					{
						BusType = BusType.USB_BUS,
						VendorId = vendorId,
						//3: DeviceId is not applicable to USB devices.
						SubsystemId = subsystemId,
						//4: FunctionId is not applicable to USB devices.
						InstanceId = instanceId
					};
				}

				match = USBDeviceRegex2.Match(hardwareInfo);
				if (match.Success)
				{
					// Match.Groups[0] is the original matched string.
					int i = 1;
					vendorId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					subsystemId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					instanceId = match.Groups[i++].Value;
					return new DeviceEndpointHardwareInfo()
					{
						BusType = BusType.USB_BUS,
						VendorId = vendorId,
						//3: DeviceId is not applicable to USB devices.
						SubsystemId = subsystemId,
						//4: FunctionId is not applicable to USB devices.
						InstanceId = instanceId
					};
				}

				match = HDAudioDeviceRegex.Match(hardwareInfo);
				if (match.Success)
				{
					// Match.Groups[0] is the original matched string.
					int i = 1;
					functionId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					vendorId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					deviceId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					subsystemId = Convert.ToInt32(match.Groups[i++].Value, HexadecimalBase);
					instanceId = match.Groups[i++].Value;
					// PCI_BUS is never produced here; HD-Audio strings are always tagged HDA_BUS.
					return new DeviceEndpointHardwareInfo()
					{
						BusType = BusType.HDA_BUS,
						FunctionId = functionId,
						VendorId = vendorId,
						DeviceId = deviceId,
						SubsystemId = subsystemId,
						InstanceId = instanceId
					};
				}
			}
			catch (Exception e)
			{
				Logger.Error("Exception occurred when parsing the hardware information, returning null, {0}", e);
			}

			return null;
		}
	}
}
