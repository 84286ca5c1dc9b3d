/*
 * Exercises MixerLine over a MalLgcyStandIn, with levels on a 0 to 100 scale. The tests set and
 * read volume, mute and channel levels, check that out-of-range levels are clamped, and check the
 * mic boost and AGC objects the line hands out. They also open monitoring lines from the device's
 * connectors. Each test builds its line through NewLine so that objects pooled per endpoint id are
 * never shared between tests. Counting handler invocations shows which setters raise change
 * events.
 */
using System;
using System.Collections.Generic;
using MalLgcy;
using Talrerio.Platform.Mixer;
using Xunit;

namespace Talrerio.Platform.Mixer.Tests
{
    public class MixerLineTests
    {
        private static MixerLine NewLine(MalLgcyStandIn device)
        {
            // Pooled mic boost / AGC objects are per endpoint id, so every test uses its own.
            return new MixerLine(Guid.NewGuid().ToString()) { MalLgcyLibrary = device };
        }

        [Fact]
        public void MixerLine_ReadsAndSetsVolumeMuteAndChannelsOnTheHundredScale()
        {
            var line = NewLine(new MalLgcyStandIn());
            var events = new List<float>();
            // Handlers receive volume, mute, channel count and levels, but only the volume is
            // recorded here.
            line.MixerChangedHandler += (volume, mute, channels, levels) => events.Add(volume);

            line.SetLevel(80);
            line.SetMute(true);
            line.SetChannelLevel(1, 25);

            Assert.Equal(80f, line.GetLevel(), 3);
            Assert.True(line.GetMute());
            // The default device reports two channels, so index 1 used above is the second
            // channel.
            Assert.Equal(2u, line.GetChannelCount());
            Assert.Equal(25f, line.GetChannelLevel(1), 3);
            // Channel 0 was never set directly, and it still reads 100 after the master level was
            // set to 80.
            Assert.Equal(100f, line.GetChannelLevel(0), 3);
            // Each of the three setters raises exactly one event, and the first one carries the
            // new master level, 80.
            Assert.Equal(3, events.Count);
            Assert.Equal(80f, events[0], 3);
        }

        [Fact]
        public void MixerLine_ClampsLevelsToZeroToHundred()
        {
            var line = NewLine(new MalLgcyStandIn());
            // 150 is above the top of the scale, so it is stored as 100.
            line.SetLevel(150);
            Assert.Equal(100f, line.GetLevel(), 3);
            // A negative channel level is raised to the floor of 0.
            line.SetChannelLevel(0, -5);
            Assert.Equal(0f, line.GetChannelLevel(0), 3);
        }

        [Fact]
        public void MixerLine_RejectsEmptyEndpointId()
        {
            Assert.Throws<ArgumentException>(() => new MixerLine(""));
        }

        [Fact]
        public void MicBoost_UsesDeviceRangeAndClampsToIt()
        {
            // The device boost range runs from 0 to 30 in steps of 10, so GetRange should report
            // those values.
            var line = NewLine(new MalLgcyStandIn { BoostMinimum = 0, BoostMaximum = 30, BoostStep = 10 });
            MicBoost boost = line.GetMicBoost();

            MixerLineRange range = boost.GetRange();
            Assert.Equal(30f, range.Maximum);
            Assert.Equal(10f, range.Step);
            // 45 exceeds the device maximum of 30, so the stored level is 30.
            boost.SetLevel(45);
            Assert.Equal(30f, boost.GetLevel());
            // The same object comes back on a second request, because boost objects are pooled per
            // endpoint id.
            Assert.Same(boost, line.GetMicBoost());
        }

        [Fact]
        public void MicBoost_RaisesChangedOnlyWhenLevelChanges()
        {
            MicBoost boost = NewLine(new MalLgcyStandIn()).GetMicBoost();
            var levels = new List<float>();
            boost.MixerChangedHandler += (volume, mute, channels, values) => levels.Add(volume);

            boost.SetLevel(20);
            // Repeating the same value of 20 must not raise a second event.
            boost.SetLevel(20);

            Assert.Equal(new[] { 20f }, levels);
        }

        [Fact]
        public void MicAGC_RaisesChangedOnlyWhenStateChanges()
        {
            MicAGC agc = NewLine(new MalLgcyStandIn()).GetMicAGC();
            var states = new List<bool>();
            agc.AGCChangedHandler += on => states.Add(on);

            agc.SetState(true);
            agc.SetState(true);
            // The calls set true, then true again (no event), then false, which gives exactly two
            // events.
            agc.SetState(false);

            Assert.Equal(new[] { true, false }, states);
            Assert.False(agc.GetState());
        }

        [Fact]
        public void MonitoringLines_ReadAndSetThroughTheirHandles()
        {
            var device = new MalLgcyStandIn();
            // One connector yields exactly one monitoring line.
            device.MonitoringConnectors.Add("Line In");
            var line = NewLine(device);

            List<MonitorLine> lines = line.GetMonitoringLines();
            Assert.Single(lines);
            var events = new List<bool>();
            lines[0].MixerChangedHandler += (volume, mute, channels, values) => events.Add(mute);
            lines[0].SetLevel(40);
            // The level change reports mute false, and the mute change reports true, which gives
            // the sequence false, true.
            lines[0].SetMute(true);

            Assert.Equal("Line In", lines[0].GetConnectorName());
            Assert.Equal(40f, lines[0].GetLevel(), 3);
            Assert.Equal(new[] { false, true }, events);
            line.ReleaseMonitoringLines();

            // Asked for again after the release, the lines are opened afresh.
            Assert.Equal("Line In", line.GetMonitoringLines()[0].GetConnectorName());
            // The second set of lines is released as well, so no monitoring handles stay open
            // after the test.
            line.ReleaseMonitoringLines();
        }
    }
}
