/*
 * Builds the client-side plumbing for ScoutRadar text messaging over a socket. The connection
 * factory takes a socket and wraps it in a socket connection handler. It gives that handler a
 * message context from the message factory, whose marshaller, unmarshaller, dispatcher and framer
 * handle ScoutRadar simple commands. Creating the dispatcher also makes it the shared
 * ScoutRadarClient's publisher and registers that client to handle incoming command messages. The
 * connection factory then makes the handler the dispatcher's publisher, so outgoing client
 * messages pass from client to dispatcher to connection handler in turn.
 */
using System;
using System.Net.Sockets;
using Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand;
using Talrerio.ConnectionService.Common.ScoutRadar;
using Talrerio.Platform.Communication.Connection;
using Talrerio.Platform.Communication.Connection.SocketConn;
using Talrerio.Platform.Communication.Message;
using Talrerio.Platform.Communication.Message.SimpleText;

namespace ZalnoBex.MB.Services
{
    public class ScoutRadarClientConnectionFactory : IConnectionFactory
    {
        public static ScoutRadarClientConnectionFactory Instance = new ScoutRadarClientConnectionFactory();

        public IConnectionListener CreateConnectionListener()
        {
            throw new NotImplementedException();
        }

        public IConnectionHandler CreateConnectionHandler()
        {
            throw new NotImplementedException();
        }

        public IConnectionHandler CreateConnectionHandler(object[] parameters)
        {
            // parameters[0] must be the Socket to use; any other type fails this cast, and an
            // empty array throws.
            Socket socket = (Socket)parameters[0];

            // This cast holds because CreateMessageContext always builds a
            // SimpleTextMessageContext.
            SimpleTextMessageContext messageContext = (SimpleTextMessageContext)ScoutRadarClientMessageFactory.Instance.CreateMessageContext();

            SocketConnectionHandler connectionHandler = new SocketConnectionHandler(socket);
            connectionHandler.MessageContext = messageContext;

            SimpleTextMessageDispatcher simpleTextMessageDispatcher = (SimpleTextMessageDispatcher)messageContext.MessageDispatcher;
            // This must come after the context is created, because building the dispatcher
            // repoints the client at it; this step links that dispatcher to the socket handler.
            simpleTextMessageDispatcher.MessagePublisher = connectionHandler;

            return connectionHandler;
        }
    }

    public class ScoutRadarClientMessageFactory : IMessageFactory
    {
        public static ScoutRadarClientMessageFactory Instance = new ScoutRadarClientMessageFactory();

        public IMessageDispatcher CreateMessageDispatcher()
        {
            // Each call makes the new dispatcher the shared client's publisher, replacing any
            // dispatcher that an earlier connection set.
            SimpleTextMessageDispatcher messageDispatcher = new SimpleTextMessageDispatcher();

            // Set message publisher
            ScoutRadarClient.Instance.MessagePublisher = messageDispatcher;

            // Register message handlers
            messageDispatcher.Register(typeof(ScoutRadarSimpleCommandMessage), ScoutRadarClient.Instance);

            return messageDispatcher;
        }

        public IMessageUnmarshaller CreateMessageUnmarshaller()
        {
            // Register unmarshaller
            SimpleTextMessageUnmarshaller messageUnmarshaller = new SimpleTextMessageUnmarshaller();
            // Incoming text is matched by command message type, while the marshaller below matches
            // outgoing messages by their .NET type.
            messageUnmarshaller.Register(CommandMessageType.ScoutRadarCommand, new ScoutRadarMessageUnmarshaller());

            return messageUnmarshaller;
        }

        public IMessageMarshaller CreateMessageMarshaller()
        {
            SimpleTextMessageMarshaller messageMarshaller = new SimpleTextMessageMarshaller();

            SimpleCommandMessageMarshaller commandMessageMarshaller = new SimpleCommandMessageMarshaller();
            messageMarshaller.Register(typeof(ScoutRadarSimpleCommandMessage), commandMessageMarshaller);

            return messageMarshaller;
        }

        public IMessageContext CreateMessageContext()
        {
            SimpleTextMessageContext messageContext = new SimpleTextMessageContext()
            {
                MessageMarshaller = this.CreateMessageMarshaller(),
                MessageUnmarshaller = this.CreateMessageUnmarshaller(),
                MessageDispatcher = this.CreateMessageDispatcher(),
                MessageFramer = this.CreateMessageFramer()
            };

            return messageContext;
        }

        public IMessageFramer CreateMessageFramer()
        {
            return new DelimiterMessageFramer();
        }
    }
}
