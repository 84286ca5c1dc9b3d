/*
 * Tests LightingDevice against a CCTLEDMgr built for one vendor, product and path, reached through
 * StandInLEDManager. It also covers LightingCommand.Builder, Direction's mapping and the FNV-1a
 * hash. OpenUnit opens a unit and records every DeviceUnitState change. A profile or command then
 * lands in the CCTLEDMgr's recorded settings, groupings and colours; Restore clears the settings
 * and Close releases the device. WpfFact skips the colour test where PresentationCore cannot be
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CTLEDMgr;
using Talrerio.Platform.Devices.Units;
using Xunit;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;

namespace Talrerio.Platform.Lighting.Tests
{
    /// <summary>Hands the stand-in LED manager to LEDManager.Open, as a caller-supplied ICTLEDMgr.</summary>
    class StandInLEDManager : LEDManager
    {
        readonly Library.CTLEDMgr.ICTLEDMgr mgr;
        public StandInLEDManager(Library.CTLEDMgr.ICTLEDMgr mgr) { this.mgr = mgr; }
        /// <summary>
        /// Ignores the ICTLEDMgr argument and always passes the constructor's manager to the base
        /// Open.
        /// </summary>
        public override bool Open(ushort vendorId, ushort productId, CTLED_HardwareType hwType, CTLED_ConnectionType connType,
            ushort ledCount, uint maxGroupCount, uint maxLayerCount, Library.CTLEDMgr.ICTLEDMgr ICTLEDMgr = null)
            => base.Open(vendorId, productId, hwType, connType, ledCount, maxGroupCount, maxLayerCount, mgr);
    }

    /// <summary>A fact that needs WPF's PresentationCore (System.Windows.Media.Color); skipped where it is absent (Mono).</summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            // Any load failure sets Skip, so xUnit reports the test as skipped rather than failed.
            try { Assembly.Load("PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"); }
            catch (Exception) { Skip = "PresentationCore (WPF) is not available here"; }
        }
    }

    public class LightingTests
    {
        const ushort Vid = 0x1102, Pid = 0x0051;
        const string Path = @"HID\VID_1102&PID_0051\1";

        /// <summary>
        /// A new device for each test, since xUnit creates a fresh class instance per test. Opening
        /// with another vendor id fails, as UnknownDeviceDoesNotOpen shows.
        /// </summary>
        readonly CCTLEDMgr device = new CCTLEDMgr((Vid, Pid, Path));
        readonly List<DeviceUnitState> states = new List<DeviceUnitState>();

        /// <summary>
        /// Subscribes states.Add before Open so the Added event raised by Open is recorded.
        /// </summary>
        LightingDevice OpenUnit(ushort vid, ushort ledCount, uint groups, out bool opened)
        {
            var unit = new LightingDevice("AE5", vid, Pid, CTLED_ConnectionType.CTLED_ConnectionType_External) { LEDManager = new StandInLEDManager(device) };
            unit.DeviceUnitStateChangedHandler += states.Add;
            opened = unit.Open(CTLED_HardwareType.CTLED_HardwareType_ClockEncodedWithData, ledCount, groups, 1);
            return unit;
        }

        [Fact]
        public void ProfileReachesDeviceAndRestoreAndCloseReleaseIt()
        {
            var unit = OpenUnit(Vid, 5, 5, out bool opened);
            Assert.True(opened);
            Assert.Equal(Path, unit.DevicePath);
            Assert.Equal((ushort)0x0101, device.LedInfoFlag); // hardware type << 8 | connection type
            Assert.Equal((ushort)5, device.TotalNumLeds);

            // Profile ids arrive as strings and become 126 and 63. LeftToRightBounce splits into
            // the LeftToRight direction plus the bouncing flag, and 90 is stored as cycles per
            // minute for the Wave pattern.
            Assert.True(unit.SetProfile("126", "63", Pattern.Type.Wave, Direction.Type.LeftToRightBounce, 90, null));
            var s = device.LedSettings.Value;
            Assert.False(s.fIgnorePattern);
            Assert.Equal(CTLED_Pattern.CTLED_Pattern_Wave, s.patternLed);
            Assert.False(s.fIgnorePatternDirection);
            Assert.Equal(CTLED_PatternDirection.CTLED_PatternDirection_LeftToRight, s.directionLedPattern);
            Assert.Equal(CTLED_PatternDirectionFlag.CTLED_PatternDirectionFlag_Bouncing, s.flagLedPatternDirection);
            Assert.Equal(90u, s.dwPeriodicTimeInCyclesPerMinute);
            Assert.Equal(CTLED_Pattern.CTLED_Pattern_Wave, s.patternLedThePeriodicTimeIsFor);
            Assert.Equal((126u, 63u), (s.dwProfileIDMain, s.dwProfileIDSub));
            // A null colour argument leaves colour ignored.
            Assert.True(s.fIgnoreColour);

            Assert.True(unit.Restore());
            Assert.Null(device.LedSettings);

            // Close releases the device, shuts the manager down and raises Removed after the Added
            // from Open.
            unit.Close();
            Assert.Null(device.OpenedDevice);
            Assert.True(device.IsShutdown);
            Assert.Equal(new[] { DeviceUnitState.DeviceUnitAdded, DeviceUnitState.DeviceUnitRemoved }, states.ToArray());
        }

        [WpfFact]
        public void ColourGroupsReachDeviceSplitOverTheLeds()
        {
            var unit = OpenUnit(Vid, 10, 3, out bool opened);
            Assert.True(opened);
            // Tuples are red, green, blue, alpha, and FromArgb takes alpha first, so Item4 goes in
            // front.
            var colours = new[] { (1, 2, 3, 4), (5, 6, 7, 8), (9, 10, 11, 255) };
            var groups = colours.Select(c => new ColorGroup { ColorLayers = new List<ColorLayer> {
                new ColorLayer { Color = System.Windows.Media.Color.FromArgb((byte)c.Item4, (byte)c.Item1, (byte)c.Item2, (byte)c.Item3) } } }).ToList();

            // Solo with three groups sends a static pattern for each group.
            Assert.True(unit.Set(new LightingCommand.Builder().Pattern(Pattern.Type.Solo).Color(groups).Build()));

            Assert.False(device.LedSettings.Value.fIgnoreColour);
            Assert.Equal(colours, device.LedSettingsColours.Select(c => ((int)c.bRed, (int)c.bGreen, (int)c.bBlue, (int)c.bAlpha)));
            Assert.All(device.GroupPatterns, p => Assert.Equal(CTLED_Pattern.CTLED_Pattern_Static, p));
            // Column 0 is each group's LED count; the last group takes the leftover LED.
            Assert.Equal(new uint[,] { { 3, 0, 1, 2, 0 }, { 3, 3, 4, 5, 0 }, { 4, 6, 7, 8, 9 } }, device.LedGrouping);
        }

        [Fact]
        public void UnknownDeviceDoesNotOpen()
        {
            // Open fails for a vendor id the device does not answer for: no state change is raised
            // and the manager is still shut down.
            var unit = OpenUnit(0x041E, 5, 5, out bool opened);
            Assert.False(opened);
            Assert.Null(unit.DevicePath);
            Assert.Empty(states);
            Assert.True(device.IsShutdown);
        }

        [Fact]
        public void BadCommandsFail()
        {
            // Speed with no pattern set throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new LightingCommand.Builder().Speed(60));
            var unit = OpenUnit(Vid, 5, 5, out _);
            // "custom" is not a number, so SetProfile fails; neither failure reaches the device.
            Assert.False(unit.SetProfile("custom", "1", Pattern.Type.Wave, Direction.Type.LeftToRight, 60, null));
            Assert.False(unit.Set(null));
            Assert.Null(device.LedSettings);
        }

        [Fact]
        public void PatternKeepsOnlyTheSettingsItTakes()
        {
            // Aurora keeps the speed but drops the colour list and the direction, so Color is null
            // and the direction is flagged ignored.
            var cmd = new LightingCommand.Builder().Pattern(Pattern.Type.Aurora)
                .Direction(new Direction(Direction.Type.LeftToRight)).Color(new List<ColorGroup>()).Speed(60).Build();
            Assert.Null(cmd.Color);
            Assert.True(cmd.LEDSettings.fIgnorePatternDirection);
            Assert.False(cmd.LEDSettings.fIgnorePeriodicTime);

            // Pattern None marks the pattern ignored and stores Unknown.
            var none = new LightingCommand.Builder().Pattern(Pattern.Type.None).Build().LEDSettings;
            Assert.True(none.fIgnorePattern);
            Assert.Equal(CTLED_Pattern.CTLED_Pattern_Unknown, none.patternLed);
        }

        [Fact]
        public void DirectionMapsBackToItsType()
        {
            // Each Direction.Type must map to a distinct direction and flag pair, or the round
            // trip returns a different type.
            foreach (Direction.Type t in Enum.GetValues(typeof(Direction.Type)))
            {
                var d = new Direction(t);
                Assert.Equal(t, Direction.GetType(d.PatternDirection, d.PatternDirectionFlag));
            }
        }

        [Fact]
        public void Fnv1aHashesKnownStrings()
        {
            // Null hashes to 0, while the empty string returns the 32-bit FNV offset basis
            // unchanged. "a" and "foobar" give the standard 32-bit FNV-1a values.
            Assert.Equal(0u, Fnv1aHasher.ComputeStringHash(null));
            Assert.Equal(2166136261u, Fnv1aHasher.ComputeStringHash(""));
            Assert.Equal(0xE40C292Cu, Fnv1aHasher.ComputeStringHash("a"));
            Assert.Equal(0xBF9CF968u, Fnv1aHasher.ComputeStringHash("foobar"));
        }
    }
}
