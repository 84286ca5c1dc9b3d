/*
 * Message source identified by a serial number that is fixed at construction.
 */
namespace Talrerio.Platform.Communication.Message
{
    public class SerialMessageSource : IMessageSource
    {
        private long serialID;
        public SerialMessageSource(long serialID)
        {
            this.serialID = serialID;
        }
    }
}
