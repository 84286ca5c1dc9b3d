/*
 * Accepts TCP connections and keeps the set of live SocketConnectionHandlers. StartListening
 * blocks its thread in a loop that posts one BeginAccept and waits on allDone. AcceptCallback sets
 * allDone, ends the accept, builds a handler through the factory, records it, tells the delegate
 * and starts the handler's reads. Handlers report loss through ConnectionEventOccurred, which
 * removes them. StopListening, called from another thread, ends the loop and closes every handler
 * and the listening socket. The handler list is locked because callbacks and StopListening reach
 * it from different threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace Talrerio.Platform.Communication.Connection.SocketConn
{
    public class SocketConnectionListener : IConnectionListener, IConnectionEventHandler
    {
        private IConnectionFactory _socketConnectionFactory;
        private IConnectionListenerDelegate _connectionListenerDelegate;
        public IConnectionListenerDelegate ConnectionListenerDelegate
        {
            set
            {
                // Null is ignored, so once a delegate is set it cannot be cleared through this
                // setter.
                if (value != null)
                {
                    _connectionListenerDelegate = value;
                }
            }
        }

        // Thread signal.
        public ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Set to true again by each StartListening call; StopListening clears it.
        /// </summary>
        private Boolean _isListening = true;

        private Socket listener;

        /// <summary>
        /// Every access locks on the list itself.
        /// </summary>
        private List<SocketConnectionHandler> _connectionHandlers = new List<SocketConnectionHandler>();

        public SocketConnectionListener(IConnectionFactory socketConnectionFactory){
            this._socketConnectionFactory = socketConnectionFactory;
        }

        public void StartListening()
        {
            Console.WriteLine("Initiating listerning...");

            // Default endpoint: all IPv4 addresses, port 8888.
            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, 8888);

            this.StartListening(localEndPoint);
        }

        public void StartListening(IPEndPoint localEndPoint)
        {
            // A new socket is created on every call and replaces any earlier one.
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _isListening = true;

            // Bind the socket to the local endpoint and listen for incoming connections.
            try
            {
                listener.Bind(localEndPoint);
                // Up to 100 pending connections can queue before they are accepted.
                listener.Listen(100);

                Console.WriteLine("Listening for incoming socket connection at {0}", listener.LocalEndPoint);

                // Only one accept is outstanding at a time, because allDone blocks until
                // AcceptCallback or StopListening sets it.
                while (_isListening)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections.
                    Console.WriteLine("Waiting for a connection...");
                    listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);

                    // Wait until a connection is made before continuing.
                    allDone.WaitOne();
                    Console.WriteLine("Got a connection...");
                }

                Console.WriteLine("Stop listening...");
            }
            catch (Exception e)
            {
                // Bind failures, such as port 8888 already in use, end up here and end
                // StartListening.
                Console.WriteLine("Exception when StartListening......... - " + e);
            }
        }

        public void StopListening()
        {
            // Clear the flag before Set so the woken loop exits instead of posting another accept.
            _isListening = false;
            allDone.Set();
            try
            {
                lock (_connectionHandlers)
                {
                    // CloseConnection raises no ConnectionEvent, so the list is cleared here
                    // rather than by ConnectionEventOccurred.
                    _connectionHandlers.ForEach(handler => handler.CloseConnection());
                    _connectionHandlers.Clear();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("exception occurred when closing connection, exception is {0}", e);

            }
            finally
            {
                Console.WriteLine("closing socket listener");
                // Closing the socket completes any pending BeginAccept; its EndAccept then throws,
                // and AcceptCallback logs the exception.
                listener?.Close();
                Console.WriteLine("closing socket listener successfully closed");
            }
        }

        /// <summary>
        /// allDone is set before the handler is built, so the accept loop posts the next accept
        /// while this connection is still being set up.
        /// </summary>
        public void AcceptCallback(IAsyncResult ar)
        {
            try
            {
                // Signal the main thread to continue.
                allDone.Set();

                Console.WriteLine("Accepted a new connection...");

                // Get the socket that handles the client request.
                Socket listener = (Socket)ar.AsyncState;
                Socket handler = listener.EndAccept(ar);

                // The factory receives the accepted socket and this listener, which is passed in
                // to receive the handler's connection events.
                Object[] parameters = new Object[]{handler, this};
                
                CreateConnectionHandler(parameters);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception when AcceptCallback......... - " + e);
            }
        }

        /// <summary>
        /// The factory must return a SocketConnectionHandler; otherwise the cast throws and
        /// AcceptCallback logs it.
        /// </summary>
        private void CreateConnectionHandler(Object[] parameters)
        {
            SocketConnectionHandler clientHandler = (SocketConnectionHandler)_socketConnectionFactory.CreateConnectionHandler(parameters);
            int count;
            lock (_connectionHandlers)
            {
                _connectionHandlers.Add(clientHandler);
                // The count is read inside the lock so that the logged number matches the list
                // right after the add.
                count = _connectionHandlers.Count;
            }
            _connectionListenerDelegate?.ConnectionHandlerAdded(clientHandler);
            Console.WriteLine("Added new connection, current number of connection is {0}", count);

            // Reads start only after the delegate has been told, so anything the delegate sets on
            // the handler is in place before the first bytes arrive.
            clientHandler.Receive();
        }

        /// <summary>
        /// Removes the reporting handler whatever the event type. If StopListening already cleared
        /// the handler, Remove finds nothing, but the delegate is still told.
        /// </summary>
        public void ConnectionEventOccurred(ConnectionEvent connectionEvent)
        {
            int count;
            lock (_connectionHandlers)
            {
                _connectionHandlers.Remove((SocketConnectionHandler)connectionEvent.ConnectionHandler);
                count = _connectionHandlers.Count;
            }
            _connectionListenerDelegate?.ConnectionHandlerRemoved((SocketConnectionHandler)connectionEvent.ConnectionHandler);
            Console.WriteLine("Removed connection, current number of connection is {0}", count);
        }
    }
}
