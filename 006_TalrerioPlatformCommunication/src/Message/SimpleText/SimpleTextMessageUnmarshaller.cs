/*
 * Selects a per-type unmarshaller from the integer that comes before the first colon of a frame.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public class SimpleTextMessageUnmarshaller: IMessageUnmarshaller
    {
        public SimpleTextMessageUnmarshaller() { }

        private Dictionary<int, IMessageUnmarshaller> _unmarshallers = new Dictionary<int, IMessageUnmarshaller>();

        public void Register(int messageType, IMessageUnmarshaller unmarshaller)
        {
            _unmarshallers[messageType] = unmarshaller;
        }


        public IMessage Unmarshall(byte[] rawBytes)
        {
            String str = Encoding.UTF8.GetString(rawBytes);

            // Example: "3:abc<EOF>" gives type 3, and the whole frame, prefix included, goes to
            // the unmarshaller registered for 3. A non-numeric prefix throws FormatException, and
            // an unknown type throws KeyNotFoundException.
            String[] substrings = str.Split(":".ToCharArray()); 
            int type = int.Parse(substrings[0]);

            return _unmarshallers[type].Unmarshall(rawBytes);
        }
    }
}
