/*
 * Checks three device-side pieces with no hardware attached. The first is an EQ profile built into
 * a set command and read back from two reply blocks. The second is a feature mask's bit position
 * carried into a set command. The third is a HID monitor that finds an attached keyboard and
 * reports its changes to a callback until it is uninitialized.
 */
using System;
using System.Linq;
using System.Text;
using CTHIDRpALibrary;
using HIDModules;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using Xunit;

namespace Talrerio.Platform.Devices.Tests
{
    public class DeviceLibraryTests
    {
        [Fact]
        public void EqProfileSentInOneCommandComesBackFromSplitReplies()
        {
            // Eleven EQ parameters with ids 10 to 20 and values -5.5 to 4.5, in steps of 1.
            var parameters = Enumerable.Range(0, 11)
                .Select(i => new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, (ushort)(10 + i), i - 5.5f)).ToArray();
            var sent = (RawCmdMalcolmProfileSet)new RawCmdMalcolmProfileSet(0, MalcolmProfileType.Device, 0, 0)
                .GetInstance(new DeviceProfileDataFormat(parameters, 11));

            // Only the first Size bytes are payload. Splitting at 40 gives a first block with
            // index 0, incomplete on its own, and a last block with index 0xFF.
            var bytes = sent.DataBytes.Take(sent.Size).ToArray();
            var first = new RawResMalcolmProfileGet { Size = sent.Size, BlockIndex = 0, DataBytes = bytes.Take(40).ToArray() };
            var last = new RawResMalcolmProfileGet { Size = sent.Size, BlockIndex = 0xFF, DataBytes = bytes.Skip(40).ToArray() };
            Assert.False(first.IsCompleted());
            var merged = RawResMalcolmProfileGet.Merge(first, last);
            // The marshal round trip checks that the merged response survives the native layout
            // before it is decoded.
            var copy = (RawResMalcolmProfileGet)RawResMalcolmProfileGet.MarshalFromPtr(
                RawResMalcolmProfileGet.MarshalToPtr(merged), RawResMalcolmProfileGet.MarshalSize(merged));

            var received = ((IResponse<DeviceProfileDataFormat>)copy).GetValue();
            Assert.True(copy.IsCompleted());
            Assert.Equal(11, received.Number);
            // Arrays compare element by element, so every id and value must come back unchanged.
            Assert.Equal(parameters, received.Parameters);
        }

        [Fact]
        public void FeatureMaskBitPositionsAddressTheSetCommand()
        {
            // HpGain's mask sits at bit position 3, which the command must carry as BitPos.
            var cmd = (RawCmdFeatureControlSet)new RawCmdFeatureControlSet(0, (byte)CDCRawCtrlMask.HpGain.GetBitPos(), 0).GetInstance(7u);

            Assert.Equal(3, cmd.BitPos);
            Assert.Equal(1, cmd.Value);
        }

        [Fact]
        public void MonitorFindsAttachedKeyboardAndReportsItsChanges()
        {
            var device = new CTHIDRpA { VendorID = 0x041E, ProductID = 0x3126, ProductString = "Vanguard" };
            var monitor = new HIDMonitorControl(false, true);
            var changes = new StringBuilder();
            // Records each change as state then product id in hex, so a detach followed by an
            // attach reads "0:3126;1:3126;".
            monitor.SetCBFnDeviceChange((state, info) => changes.Append($"{state}:{info.usProductID:X4};"));
            Assert.True(monitor.Initialize(device));

            string name = "";
            bool needUpdate = true;
            // On a match, the name comes from the device's product string and needUpdate is
            // cleared.
            Assert.True(monitor.IsDeviceAvailable((uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO,
                (uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardHIDDevId, "", ref name, ref needUpdate));
            Assert.Equal("Vanguard", name);
            Assert.False(needUpdate);
            Assert.False(monitor.IsDeviceAvailable((uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO,
                (uint)HIDMonitorControl.ct_HID_eProductId_Remote.SiegeHIDDevId, "", ref name, ref needUpdate));

            device.RaiseDeviceChange(false);
            device.RaiseDeviceChange(true);
            Assert.Equal("0:3126;1:3126;", changes.ToString());

            // After Uninitialize the callback must no longer fire, so the string stays as it was.
            monitor.Uninitialize();
            device.RaiseDeviceChange(true);
            Assert.Equal("0:3126;1:3126;", changes.ToString());
        }
    }
}
