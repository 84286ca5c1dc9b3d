/*
 * Checks the selector's single-instance hand-off and its profile list. One test runs two
 * SingleInstance objects under the same fresh name and expects the second one's arguments to
 * arrive in the first one's ReceiveArgumentsCompleted handler. Another drives MainViewModel over a
 * real FentetiaGateway and reads the result back through a second gateway. A third feeds
 * MainViewModel from an in-memory IFentetiaGateway to show when custom profiles follow its
 * CustomProfilesChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fentetia.Interop;
using Fentetia.Pcee.Common;
using Xunit;

namespace Fentetia.Pcee.Selector.Tests
{
    public class SelectorTests
    {
        [Fact]
        public void SecondLaunchForwardsItsArgumentsToTheFirst()
        {
            // The GUID keeps this instance name from meeting one left by another run or test.
            string name = "Test_" + Guid.NewGuid().ToString("N");
            string[] received = null;
            // The test waits on this event, with a five-second limit, so the check does not race a
            // hand-off that completes after the send returns.
            var done = new ManualResetEventSlim();
            using (var first = new SingleInstance(name, true))
            {
                first.ReceiveArgumentsCompleted += (s, e) => { received = e.Arguments; done.Set(); };
                // Listening starts before the second instance exists, so its arguments have a
                // receiver.
                first.ListenForArguments();
                using (var second = new SingleInstance(name, true))
                {
                    Assert.True(first.IsFirstInstance);
                    Assert.False(second.IsFirstInstance);
                    // "a b" holds a space so the assert can show it arrives as one argument rather
                    // than split in two.
                    second.SendArgumentsToFirstInstance(new[] { "-autostart", "a b" });
                }
                Assert.True(done.Wait(5000));
                Assert.Equal(new[] { "-autostart", "a b" }, received);
            }
            // Once both instances are disposed the name is free again, so a new instance under it
            // is first.
            using (var next = new SingleInstance(name, true))
                Assert.True(next.IsFirstInstance);
        }

        [Fact]
        public void ProfileSelectionRoundTripsThroughTheEngine()
        {
            // Two gateways: the profile set through the model on one must be read back through the
            // other, so it has to reach the engine rather than stay in one gateway object.
            using (var gateway = new FentetiaGateway())
            using (var other = new FentetiaGateway())
            {
                var model = new MainViewModel(null, null, gateway);
                model.Profiles.ActiveProfile = (int)Profiles.UDGame;
                Assert.Equal((int)Profiles.UDGame, other.ActiveProfile);
                Assert.Equal("Game", model.Profiles.ActiveProfileName);
                model.Profiles.ActiveProfile = (int)Profiles.UDMovie;
                Assert.Equal("Movie", model.Profiles.ActiveProfileName);
            }
        }

        [Fact]
        public void CustomProfilesFollowTheGatewayOnlyWithTheEditorInstalled()
        {
            var gateway = new FakeGateway { FentetiaProfileEditorCommand = "editor.exe" };
            var model = new MainViewModel(null, null, gateway);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, model.Profiles.Items.Select(p => p.Id));

            // The fake's list is changed in place; the model shows the change only after
            // CustomProfilesChanged is raised next.
            gateway.Profiles[4].Name = "Bass";
            gateway.Profiles.RemoveAt(5);
            gateway.RaiseCustomProfilesChanged();
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, model.Profiles.Items.Select(p => p.Id));
            Assert.Equal("Bass", model.Profiles.Items[4].Name);

            // Without an editor command the model is expected to show 4 profiles, although the
            // fake still offers 6.
            Assert.Equal(4, new MainViewModel(null, null, new FakeGateway()).Profiles.Count);
        }

        private class FakeGateway : IFentetiaGateway
        {
            /// <summary>
            /// Ids 0 to 5, named P0 to P5; GetProfiles hands out copies, so the model never holds
            /// these objects and sees edits only by asking again.
            /// </summary>
            public List<Interop.ProfileInfo> Profiles =
                Enumerable.Range(0, 6).Select(i => new Interop.ProfileInfo { Id = i, Name = "P" + i }).ToList();

            public event EventHandler CustomProfilesChanged;
            public string FentetiaProfileEditorCommand { get; set; }
            public string FentetiaDemoAppCommand { get; set; }
            public int ActiveProfile { get; set; }
            public IEnumerable<Interop.ProfileInfo> GetProfiles() => Profiles.Select(p => new Interop.ProfileInfo { Id = p.Id, Name = p.Name });
            public MasterEnables GetTechnologyMasterEnables() => MasterEnables.MeHomeTheater;
            public float[] GetVisualizationData() => new float[0];
            public void RaiseCustomProfilesChanged() => CustomProfilesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
