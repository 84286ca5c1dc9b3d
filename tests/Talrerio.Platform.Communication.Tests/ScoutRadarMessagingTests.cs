/*
 * Drives the server-side message pipeline in two ways. One is over a loopback TCP socket, where a
 * SocketConnectionListener hands each accepted socket to ServerFactory. The other feeds byte
 * chunks straight to a SimpleTextMessageContext or a DelimiterMessageFramer. ServerContext wires
 * an unmarshaller keyed by the number before the colon, and a marshaller and dispatcher keyed by
 * CLR type, with a framer that cuts frames at "<EOF>". Complete frames reach RecordingHandler,
 * which queues them and, when it holds a publisher, answers Start with Started. The socket tests
 * wait on the factory's shared handler queue and its Removed signal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand;
using Talrerio.ConnectionService.Common.ScoutRadar;
using Talrerio.Platform.Communication.Connection;
using Talrerio.Platform.Communication.Connection.SocketConn;
using Talrerio.Platform.Communication.Message;
using Talrerio.Platform.Communication.Message.SimpleText;
using Xunit;

namespace Talrerio.Platform.Communication.Tests
{
    // Server side joined as the client factory in ZalnoBex.MB joins it: context with marshaller,
    // unmarshaller, dispatcher and delimiter framer; the dispatcher publishes through the handler.
    class ServerFactory : IConnectionFactory, IConnectionListenerDelegate
    {
        /// <summary>
        /// One handler serves every connection this factory builds, and its Publisher is repointed
        /// at the newest connection's context.
        /// </summary>
        public readonly RecordingHandler Handler = new RecordingHandler();
        /// <summary>
        /// Set when the listener reports a handler removed; the unknown-type test waits on it as
        /// its proof that the connection closed.
        /// </summary>
        public readonly ManualResetEventSlim Removed = new ManualResetEventSlim();
        public IConnectionListener CreateConnectionListener() => throw new NotSupportedException();
        public IConnectionHandler CreateConnectionHandler() => throw new NotSupportedException();
        /// <summary>
        /// Expects the socket at index 0 and the event handler at index 1. A fresh context per
        /// connection keeps each connection's framer state apart. Handler.Publisher is the context,
        /// whose dispatcher publishes through the socket handler, so a Started reply is written
        /// back on the same socket.
        /// </summary>
        public IConnectionHandler CreateConnectionHandler(object[] parameters)
        {
            var context = ServerContext(Handler);
            var handler = new SocketConnectionHandler((Socket)parameters[0], (IConnectionEventHandler)parameters[1]) { MessageContext = context };
            ((SimpleTextMessageDispatcher)context.MessageDispatcher).MessagePublisher = handler;
            Handler.Publisher = context;
            return handler;
        }
        /// <summary>
        /// Static so FramingTests can build the same pipeline with no socket; only
        /// ScoutRadarSimpleCommandMessage is registered for dispatch to the given handler.
        /// </summary>
        public static SimpleTextMessageContext ServerContext(IMessageHandler handler)
        {
            var unmarshaller = new SimpleTextMessageUnmarshaller();
            unmarshaller.Register(ScoutRadarConstants.ScoutRadarMessageType, new ScoutRadarMessageUnmarshaller());
            var marshaller = new SimpleTextMessageMarshaller();
            marshaller.Register(typeof(ScoutRadarSimpleCommandMessage), new SimpleCommandMessageMarshaller());
            var dispatcher = new SimpleTextMessageDispatcher();
            dispatcher.Register(typeof(ScoutRadarSimpleCommandMessage), handler);
            return new SimpleTextMessageContext { MessageUnmarshaller = unmarshaller, MessageMarshaller = marshaller, MessageDispatcher = dispatcher, MessageFramer = new DelimiterMessageFramer() };
        }
        public void ConnectionHandlerAdded(IConnectionHandler connectionHandler) { }
        public void ConnectionHandlerRemoved(IConnectionHandler connectionHandler) => Removed.Set();
    }

    // Answers every Start with Started, as the connection service does.
    class RecordingHandler : IMessageHandler
    {
        /// <summary>
        /// Messages are added on the connection's side and taken by the test thread with a timeout.
        /// </summary>
        public readonly BlockingCollection<IMessage> Received = new BlockingCollection<IMessage>();
        public IMessagePublisher Publisher;
        public IMessageHandlerDelegate MessageHandlerDelegate { get; set; }
        /// <summary>
        /// Casts every message to SimpleCommandMessage, so any other message type throws here.
        /// Publisher stays null in FramingTests, so there a Start is only recorded.
        /// </summary>
        public void MessageArrived(IMessage message)
        {
            Received.Add(message);
            if (((SimpleCommandMessage)message).CommandType == ScoutRadarConstants.Start)
                Publisher?.Send(new ScoutRadarSimpleCommandMessage(ScoutRadarConstants.Started));
        }
        public void MessageEventOccurred(MessageEvent messageEvent) { }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own port, listener and
    /// client.
    /// </summary>
    public class ScoutRadarMessagingTests : IDisposable
    {
        readonly ServerFactory factory = new ServerFactory();
        readonly SocketConnectionListener listener;
        readonly TcpClient client = new TcpClient();

        /// <summary>
        /// Binding port 0 lets the OS pick a free port, and the probe is stopped at once so the
        /// listener can take that port. StartListening runs on a background thread while the loop
        /// retries Connect until it succeeds.
        /// </summary>
        public ScoutRadarMessagingTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var endPoint = (IPEndPoint)probe.LocalEndpoint;
            probe.Stop();
            listener = new SocketConnectionListener(factory) { ConnectionListenerDelegate = factory };
            new Thread(() => listener.StartListening(endPoint)) { IsBackground = true }.Start();
            // Retries every 100 ms. The 51st failure no longer matches the filter, so its
            // SocketException fails the test about five seconds in.
            for (int i = 0; !client.Connected; i++)
            {
                try { client.Connect(endPoint); }
                catch (SocketException) when (i < 50) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            client.Close();
            listener.StopListening();
        }

        /// <summary>
        /// Writes raw text with no framing, so the caller must include the &lt;EOF&gt; delimiter
        /// itself.
        /// </summary>
        void Send(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void StartCommandReachesHandlerAndAnswerComesBack()
        {
            // The marshaller yields a complete frame, so one Write carries one whole message.
            var bytes = new SimpleCommandMessageMarshaller().Marshall(new ScoutRadarSimpleCommandMessage(ScoutRadarConstants.Start));
            client.GetStream().Write(bytes, 0, bytes.Length);

            // Waits up to 5 seconds; failing here means the frame never reached the handler.
            Assert.True(factory.Handler.Received.TryTake(out var message, 5000));
            var command = Assert.IsType<ScoutRadarSimpleCommandMessage>(message);
            Assert.Equal(ScoutRadarConstants.Start, command.CommandType);
            Assert.Equal(ScoutRadarConstants.ScoutRadarMessageType, command.MessageType);

            // The reply comes from RecordingHandler answering Start. A single Read of up to 64
            // bytes is expected to hold the whole "5:Started<EOF>" frame.
            client.ReceiveTimeout = 5000;
            var answer = new byte[64];
            int n = client.GetStream().Read(answer, 0, answer.Length);
            Assert.Equal("5:Started<EOF>", Encoding.UTF8.GetString(answer, 0, n));
        }

        [Fact]
        public void UnknownMessageTypeClosesTheConnection()
        {
            // Type 9 has no registered unmarshaller, so the server removes the connection instead
            // of dispatching.
            Send("9:Start<EOF>");
            Assert.True(factory.Removed.Wait(5000));
            // Nothing may have been dispatched before the connection went away.
            Assert.Empty(factory.Handler.Received);
        }
    }

    /// <summary>
    /// Exercises the context and the framer directly, with no socket.
    /// </summary>
    public class FramingTests
    {
        [Fact]
        public void FrameCutInTwoIsDispatchedOnceComplete()
        {
            var handler = new RecordingHandler();
            var context = ServerFactory.ServerContext(handler);
            // "5:Sto" has no delimiter yet, so the framer holds it and nothing is dispatched.
            context.Process(Encoding.UTF8.GetBytes("5:Sto"));
            Assert.Empty(handler.Received);
            // This chunk ends the held Stop, carries a whole GetStatus and begins "5:Sta", which
            // stays held. The two complete frames dispatch in order.
            context.Process(Encoding.UTF8.GetBytes("p<EOF>5:GetStatus<EOF>5:Sta"));
            Assert.Equal(new[] { "Stop", "GetStatus" }, Commands(handler));
            // Completes the held "5:Sta" into "5:Start<EOF>".
            context.Process(Encoding.UTF8.GetBytes("rt<EOF>"));
            Assert.Equal(new[] { "Start" }, Commands(handler));
        }

        /// <summary>
        /// Drains the queue without blocking, so each call returns only what arrived since the
        /// previous one.
        /// </summary>
        static List<string> Commands(RecordingHandler handler)
        {
            var list = new List<string>();
            while (handler.Received.TryTake(out var m)) list.Add(((SimpleCommandMessage)m).CommandType);
            return list;
        }

        [Fact]
        public void LongMessageGrowsTheFramerBuffer()
        {
            var framer = new DelimiterMessageFramer();
            // The first frame is 3005 bytes, and both frames go in with one Append.
            var text = new string('x', 3000) + "<EOF>";
            framer.Append(Encoding.UTF8.GetBytes(text + "5:Stop<EOF>"));
            // Frames come out oldest first, each keeping its "<EOF>". Null means no complete frame
            // is left.
            Assert.Equal(text, Encoding.UTF8.GetString(framer.ExtractLastFrame()));
            Assert.Equal("5:Stop<EOF>", Encoding.UTF8.GetString(framer.ExtractLastFrame()));
            Assert.Null(framer.ExtractLastFrame());
        }

        [Fact]
        public void ByteThatIsNotUtf8LeavesTheNextFrameWhole()
        {
            var framer = new DelimiterMessageFramer();
            // 0xFF is not valid UTF-8, yet the framer must still find the delimiter that follows
            // it.
            framer.Append(new byte[] { 0xFF });
            framer.Append(Encoding.UTF8.GetBytes("<EOF>5:Stop<EOF>"));
            // Six bytes: the 0xFF plus the five delimiter bytes.
            Assert.Equal(6, framer.ExtractLastFrame().Length);
            Assert.Equal("5:Stop<EOF>", Encoding.UTF8.GetString(framer.ExtractLastFrame()));
        }

        [Fact]
        public void UnmarshallersRefuseMalformedText()
        {
            var unmarshaller = new ScoutRadarMessageUnmarshaller();
            // First case: no colon follows the type. Second case: the type "x" is not a number.
            // Third case: a bare SimpleTextMessageUnmarshaller has nothing registered for type 5.
            Assert.Throws<IndexOutOfRangeException>(() => unmarshaller.Unmarshall(Encoding.UTF8.GetBytes("5<EOF>")));
            Assert.Throws<FormatException>(() => unmarshaller.Unmarshall(Encoding.UTF8.GetBytes("x:Start<EOF>")));
            Assert.Throws<KeyNotFoundException>(() => new SimpleTextMessageUnmarshaller().Unmarshall(Encoding.UTF8.GetBytes("5:Start<EOF>")));
        }
    }
}
