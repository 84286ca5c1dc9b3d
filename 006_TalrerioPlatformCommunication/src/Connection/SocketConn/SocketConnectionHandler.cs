/*
 * Wraps one accepted TCP socket as both a connection handler and a message publisher. Receive
 * starts an asynchronous read loop into a 100-byte buffer. Each completed read hands its bytes to
 * MessageContext, which frames and dispatches messages, and then posts the next read. Outgoing
 * messages are marshalled by the same MessageContext and written with Send. On peer disconnect or
 * an I/O error, HandleSocketClosing informs the message context and the ConnectionEventHandler and
 * marks the handler closed; CloseConnection is the local shutdown path.
 */
using System;
using System.Net.Sockets;

namespace Talrerio.Platform.Communication.Connection.SocketConn
{
    public class SocketConnectionHandler : IConnectionHandler, Message.IMessagePublisher
    {
        /// <summary>
        /// Null after CloseConnection.
        /// </summary>
        private Socket _handler;
        /// <summary>
        /// Once true, Receive, Send and any receive callback still pending do nothing.
        /// </summary>
        private Boolean isClosed;
        public Message.IMessageContext MessageContext { get; set; }
        public IConnectionEventHandler ConnectionEventHandler { get; set; }

        public SocketConnectionHandler(Socket handler, IConnectionEventHandler connectionEventHandler = null)
        {
            this._handler = handler;
            this.ConnectionEventHandler = connectionEventHandler;

            this.isClosed = false;
        }

        /// <summary>
        /// Shared by every read. A frame longer than 100 bytes arrives over several callbacks and
        /// is joined by the context's framer.
        /// </summary>
        private byte[] _bucket = new byte[100];
        /// <summary>
        /// Starts the read loop, which then re-posts itself. Bytes received while MessageContext is
        /// null are discarded.
        /// </summary>
        public void Receive()
        {
            if (!isClosed)
            {
                _handler?.BeginReceive(_bucket, 0, _bucket.Length, SocketFlags.None,
                    new AsyncCallback(ReceiveCallBack), null);
            }
            
        }

        public Boolean IsConnected()
        {
            return IsConnected(_handler);
        }

        /// <summary>
        /// Poll with a 1-microsecond timeout reports readable when data is waiting or the peer has
        /// closed. Readable with zero bytes available therefore means closed, which gives false.
        /// Any exception also counts as disconnected.
        /// </summary>
        private static Boolean IsConnected(Socket socket)
        {
            if (socket == null)
            {
                return false;
            }

            try 
            {
                return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (SocketException) 
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        private void ReceiveCallBack(IAsyncResult ar)
        {
            // After a close, the callback returns without calling EndReceive, so it never touches
            // the closed or null socket.
            if (isClosed)
            {
                return;
            }
            try
            {
                if (_handler.Connected)
                {
                    // Zero bytes normally means the peer has shut down its side; the poll below
                    // confirms this.
                    int receivedSize = _handler.EndReceive(ar);
                    if (receivedSize > 0)
                    {
                        // Process runs before the next BeginReceive because the framer must copy
                        // _bucket before the next read overwrites it.
                        MessageContext?.Process(_bucket, 0, receivedSize);
                    }

                    // Example: a 0-byte read, with Poll readable and Available at 0, makes
                    // IsConnected false, so the else branch handles the close.
                    if (receivedSize > 0 || IsConnected(_handler))
                    {
                        _handler.BeginReceive(_bucket, 0, _bucket.Length, SocketFlags.None,
                            new AsyncCallback(ReceiveCallBack), null);
                    }
                    else
                    {
                        string message = "Socket has been closed by client, closing this connection";
                        Console.WriteLine(message);
                        HandleSocketClosing(message);
                    }
                }
                else
                {
                    string message = "Socket is no longer connected, closing this connection";
                    Console.WriteLine(message);
                    // EndReceive is still called to complete the pending operation before the
                    // socket is closed.
                    _handler.EndReceive(ar);
                    _handler.Close();
                    HandleSocketClosing(message);
                }
            }
            catch (SocketException w)
            {
                // Receive errors are treated the same as a lost connection.
                Console.WriteLine("SocketException ocurred, exception is {0}", w);
                HandleSocketClosing(w.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("exception is {0}", e);
                HandleSocketClosing(e.Message);
            }
        }


        /// <summary>
        /// The message context is told first, so message handlers learn that the channel closed.
        /// The owner then gets ConnectionLost with this handler so it can remove it. isClosed is
        /// set only after both notifications.
        /// </summary>
        protected void HandleSocketClosing(String message)
        {
            MessageContext?.MessageEventOccurred(new Message.MessageEvent(this, Message.MessageEvent.MessageChannelClosed, message));
            ConnectionEventHandler?.ConnectionEventOccurred(new ConnectionEvent(this,
                ConnectionEvent.ConnectionLost, message, this));
            isClosed = true;
        }

        public void Send(Message.IMessage message)
        {
            if(isClosed)
            {
                return;
            }
            try
            {
                // Marshall runs first. Any exception from it or from the socket, including one
                // caused by a null MessageContext, closes the handler through HandleSocketClosing.
                _handler.Send(MessageContext.Marshall(message));
            }
            catch (SocketException w)
            {
                Console.WriteLine("SocketException ocurred, exception is {0}", w);
                HandleSocketClosing(w.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("exception is {0}, {1}", e.GetType(), e);
                HandleSocketClosing(e.Message);
            }
        }

        /// <summary>
        /// isClosed is set first so that a receive completing during the close returns early.
        /// Unlike HandleSocketClosing, this raises no ConnectionEvent, so the owner must remove the
        /// handler itself, as StopListening does.
        /// </summary>
        public void CloseConnection()
        {
            isClosed = true;
            MessageContext?.MessageEventOccurred(new Message.MessageEvent(this, Message.MessageEvent.MessageChannelClosed, "Socket Connection Closed"));
            MessageContext = null;
            _handler.Close();
            _handler = null;
        }

        public Boolean IsClosed()
        {
            return isClosed;
        }
    }
}
