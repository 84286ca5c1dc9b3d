/*
 * Facade that forwards each IMessageContext call to one of four settable collaborators, all of
 * which must be set before the calls that use them. Process is the receive path: bytes go into the
 * framer, and each complete frame is unmarshalled and then dispatched.
 */
using System;
using System.Text;

namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public class SimpleTextMessageContext : IMessageContext
    {
        public IMessageDispatcher MessageDispatcher { get; set; }

        public IMessageMarshaller MessageMarshaller { get; set; }

        public IMessageUnmarshaller MessageUnmarshaller { get; set; }

        public IMessageFramer MessageFramer { get; set; }
        public void Process(byte[] rawBytes)
        {
            Process(rawBytes, 0, rawBytes.Length);
        }

        public void Process(byte[] rawBytes, int start, int length)
        {
            // Append comes first so that earlier partial data and this chunk are searched together
            // for frames.
            MessageFramer.Append(rawBytes, start, length);

            // For logging only; this text may hold several frames or just part of one.
            String str = System.Text.Encoding.ASCII.GetString(rawBytes, start, length);
            Console.WriteLine("Received string is {0}", str);

            // Looping until null makes a chunk that carries several frames dispatch them all in
            // order, while an unfinished tail stays buffered for the next call.
            byte[] msgBytes = MessageFramer.ExtractLastFrame();
            while (msgBytes != null)
            {
                // The frame passed on still ends with the delimiter.
                IMessage msg = MessageUnmarshaller.Unmarshall(msgBytes);
                MessageDispatcher.Dispatch(msg);

                msgBytes = MessageFramer.ExtractLastFrame();
            }
        }

        public void Append(byte[] rawBytes)
        {
            MessageFramer.Append(rawBytes);
        }
        public void Append(byte[] rawBytes, int start, int length)
        {
            MessageFramer.Append(rawBytes, start, length);
        }

        public byte[] ExtractLastFrame()
        {
            return MessageFramer.ExtractLastFrame();
        }

        public void Dispatch(IMessage message)
        {
            MessageDispatcher.Dispatch(message);
        }

        public byte[] Marshall(IMessage message)
        {
            return MessageMarshaller.Marshall(message);
        }

        public IMessage Unmarshall(byte[] rawBytes)
        {
            return MessageUnmarshaller.Unmarshall(rawBytes);
        }

        /// <summary>
        /// Goes through the dispatcher, which forwards the message to its MessagePublisher if one
        /// is set.
        /// </summary>
        public void Send(IMessage message)
        {
            MessageDispatcher.Send(message);
        }

        public void MessageEventOccurred(MessageEvent messageEvent)
        {
            MessageDispatcher.MessageEventOccurred(messageEvent);
        }
    }
}
