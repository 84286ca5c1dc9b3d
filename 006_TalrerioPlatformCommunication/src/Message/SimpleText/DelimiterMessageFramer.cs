/*
 * Rebuilds a byte stream into frames that end with "<EOF>". Append copies chunks into a growable
 * buffer. ExtractLastFrame cuts the earliest complete frame, delimiter included, off the front and
 * moves the rest into a new buffer. bufferEnd counts the valid bytes, and bufferSize always equals
 * dataBuffer's length.
 */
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
                // Doubling and retrying repeats until the chunk fits. Example: with size 1024,
                // 1000 bytes used and 3000 arriving, 2048 is still too small and 4096 fits.
                bufferSize *= 2; 
                byte[] tempBuffer = new byte[bufferSize];
                Array.Copy(dataBuffer, tempBuffer, bufferEnd);
                dataBuffer = tempBuffer;
                Append(rawBytes, start, length);
            }
        }

        /// <summary>
        /// Counts the binary digits b of n and returns 2^(b+1), which is always above n: n=10 has 4
        /// digits and gives 32; n=0 gives 2.
        /// </summary>
        private static int GetNearestPowerOfTwo(int n) {
            int bits = 0;

            while (n > 0) {
                n = n/2;
                bits++;
            } 

            return 2<<bits;
        }

        /// <summary>
        /// Plain search for the first occurrence of pattern within the first count bytes of buffer;
        /// returns -1 if it is absent.
        /// </summary>
        private static int IndexOfBytes(byte[] buffer, int count, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= count; i++)
            {
                int j = 0;
                while (j < pattern.Length && buffer[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// Takes the earliest frame in the buffer. Example: for "A&lt;EOF&gt;BC" the match is at 1,
        /// the 6-byte frame "A&lt;EOF&gt;" is returned, the 2 leftover bytes move to a new 8-byte
        /// buffer, and bufferEnd becomes 2. With no delimiter it returns null and leaves the buffer
        /// unchanged.
        /// </summary>
        public byte[] ExtractLastFrame()
        {
            byte[] endBytes = Encoding.UTF8.GetBytes(SimpleTextMessageConstants.MessageEndIndicator);

            // get latest message
            int endIndex = IndexOfBytes(dataBuffer, bufferEnd, endBytes);
            if (endIndex != -1)
            {
                byte[] extractBytes = new byte[endIndex + endBytes.Length];
                Array.Copy(dataBuffer, 0, extractBytes, 0, extractBytes.Length);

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
