/*
 * Tests the shared ScoutRadarClient over a loopback TCP listener, and how update-check results are
 * consolidated. The client reports progress through ScoutRadarBroadCastStateHandler, so the states
 * are gathered in a blocking collection and taken with a timeout. Each test sets ServerEndPoint on
 * the singleton and detaches its handler in finally, so no later test receives its states.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using ZalnoBex.MB.Services;

namespace ZalnoBex.MB.Tests
{
    // ScoutRadarClient is one shared instance, so its tests must not run side by side.
    [Collection("ScoutRadarClient")]
    public class ScoutRadarClientTests
    {
        private static ScoutRadarBroadCastState Next(BlockingCollection<ScoutRadarBroadCastState> states)
        {
            // Waits up to five seconds for the next state and fails the test if none arrives.
            Assert.True(states.TryTake(out var state, 5000), "no state reported");
            return state;
        }

        private static string ReadCommand(Socket socket)
        {
            var text = new StringBuilder();
            var buffer = new byte[64];
            // Reads in 64-byte chunks until the text ends with <EOF>; a closed connection returns
            // 0 and fails the test instead of looping forever.
            while (!text.ToString().EndsWith("<EOF>"))
            {
                int n = socket.Receive(buffer);
                Assert.True(n > 0, "connection closed");
                text.Append(Encoding.UTF8.GetString(buffer, 0, n));
            }
            return text.ToString();
        }

        [Fact]
        public void CommandsAndAnswersTravelOverLoopback()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var states = new BlockingCollection<ScoutRadarBroadCastState>();
            ScoutRadarBroadCastStateDelegate onState = s => states.Add(s);
            var client = ScoutRadarClient.Instance;
            client.ServerEndPoint = (IPEndPoint)server.LocalEndpoint;
            client.ScoutRadarBroadCastStateHandler += onState;
            try
            {
                client.StartClient();
                Assert.Equal(ScoutRadarBroadCastState.ConnectionSucceeded, Next(states));
                using (var service = server.AcceptSocket())
                {
                    // The five-second receive timeout keeps ReadCommand from blocking forever if
                    // the client sends nothing.
                    service.ReceiveTimeout = 5000;
                    Assert.True(client.IsConnected());

                    client.StartBroadCasting();
                    Assert.Equal("5:Start<EOF>", ReadCommand(service));
                    service.Send(Encoding.UTF8.GetBytes("5:Started<EOF>"));
                    Assert.Equal(ScoutRadarBroadCastState.Started, Next(states));

                    client.StopBroadCasting();
                    Assert.Equal("5:Stop<EOF>", ReadCommand(service));
                    // The service's reply comes back to the handler as the matching state.
                    service.Send(Encoding.UTF8.GetBytes("5:FailedToStop<EOF>"));
                    Assert.Equal(ScoutRadarBroadCastState.FailedToStop, Next(states));
                    // Shutting the accepted socket down makes the client report ConnectionClosed
                    // and drop its connection.
                    service.Shutdown(SocketShutdown.Both);
                }
                Assert.Equal(ScoutRadarBroadCastState.ConnectionClosed, Next(states));
                Assert.False(client.IsConnected());
            }
            finally
            {
                client.ScoutRadarBroadCastStateHandler -= onState;
                // Runs even when an assertion fails, so the singleton is not left connected for
                // the next test.
                client.ShutdownClient();
                server.Stop();
            }
        }

        [Fact]
        public void NoServiceReportsFailureAndSendsNothing()
        {
            // Starting and then stopping a listener gives a loopback port on which nothing
            // listens.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var endPoint = (IPEndPoint)probe.LocalEndpoint;
            probe.Stop();
            var states = new List<ScoutRadarBroadCastState>();
            ScoutRadarBroadCastStateDelegate onState = s => states.Add(s);
            var client = ScoutRadarClient.Instance;
            client.ServerEndPoint = endPoint;
            client.ScoutRadarBroadCastStateHandler += onState;
            try
            {
                client.StartClient();
                client.StartBroadCasting();
                // The failed connect is the only state reported; broadcasting with no connection
                // adds nothing.
                Assert.Equal(new[] { ScoutRadarBroadCastState.ConnectionFailed }, states.ToArray());
                Assert.False(client.IsConnected());
            }
            finally
            {
                client.ScoutRadarBroadCastStateHandler -= onState;
            }
        }
    }

    public class AppUpdateStatusAlgoTests
    {
        private static UpdateCheckInfo Check(UpdateCheckStatus status) => new UpdateCheckInfo { Status = status };

        [Fact]
        public void FailureOutranksUpdateAndUpToDateIsNoUpdate()
        {
            var algo = new AppUpdateStatusAlgo();
            // The null entry is tolerated, FailToCheck outranks UpdateIsAvailable, and only the
            // single UpdateIsAvailable entry counts as an app to update.
            var failAndUpdate = new List<UpdateCheckInfo> { Check(UpdateCheckStatus.UpdateIsAvailable), null, Check(UpdateCheckStatus.FailToCheck) };
            Assert.Equal(UpdateCheckStatus.FailToCheck, algo.ConsolidateUpdateCheckStatus(failAndUpdate));
            Assert.Equal(1, algo.GetNumAppsToUpdate(failAndUpdate));
            Assert.Equal(UpdateCheckStatus.UpdateIsAvailable,
                algo.ConsolidateUpdateCheckStatus(new List<UpdateCheckStatus> { UpdateCheckStatus.NoUpdateIsAvailable, UpdateCheckStatus.UpdateIsAvailable }));
            // The settings page shows "up to date" for what the update engine reports as no update.
            Assert.Equal(UpdateCheckStatus.AppIsUpToDate,
                algo.ConsolidateUpdateCheckStatus(new List<UpdateCheckInfo> { Check(UpdateCheckStatus.NoUpdateIsAvailable) }));
        }
    }
}
