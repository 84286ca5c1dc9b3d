/*
 * Gathers raw byte chunks and hands back complete frames; SimpleTextMessageContext keeps
 * extracting until it gets null.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageFramer
    {
        void Append(byte[] rawBytes);

        void Append(byte[] rawBytes, int start, int length);

        byte[] ExtractLastFrame();
    }
}
