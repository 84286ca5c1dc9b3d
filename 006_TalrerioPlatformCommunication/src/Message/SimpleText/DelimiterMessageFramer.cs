using System;
using System.Text;

namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public class DelimiterMessageFramer : IMessageFramer
    {
        private byte[] dataBuffer;

        private static int dataBufferInitialSize = 1024;
        private int bufferEnd;
        private int bufferSize = dataBufferInitialSize;
        public DelimiterMessageFramer()
        {
            dataBuffer = new byte[dataBufferInitialSize];
        }

        public void Append(byte[] rawBytes)
        {
            Append(rawBytes, 0, rawBytes.Length);
        }

        public void Append(byte[] rawBytes, int start, int length)
        {
            if (bufferEnd + length <= bufferSize)
            {
                Array.Copy(rawBytes, start, dataBuffer, bufferEnd, length);
                bufferEnd += length;
            }
            else
            {
                bufferSize *= 2; 
                byte[] tempBuffer = new byte[bufferSize];
                Array.Copy(dataBuffer, tempBuffer, bufferEnd);
                dataBuffer = tempBuffer;
                Append(rawBytes, start, length);
            }
        }

        private static int GetNearestPowerOfTwo(int n) {
            int bits = 0;

            while (n > 0) {
                n = n/2;
                bits++;
            } 

            return 2<<bits;
        }

        public byte[] ExtractLastFrame()
        {
            String dataStr = Encoding.UTF8.GetString(dataBuffer, 0 ,bufferEnd);

            // get latest message
            int endIndex = dataStr.IndexOf(SimpleTextMessageConstants.MessageEndIndicator);
            if (endIndex != -1)
            {
                string msg = dataStr.Substring(0,endIndex+SimpleTextMessageConstants.MessageEndIndicator.Length);
                byte[] extractBytes = Encoding.UTF8.GetBytes(msg);

                int newBufferSize = GetNearestPowerOfTwo(bufferEnd - extractBytes.Length); 
                bufferSize = newBufferSize;

                byte[] tempBuffer = new byte[bufferSize];
                Array.Copy(dataBuffer, extractBytes.Length, tempBuffer, 0, bufferEnd - extractBytes.Length);
                bufferEnd -= extractBytes.Length;

                dataBuffer = tempBuffer;

                return extractBytes;
            }

            return null;
        }
    }
}
