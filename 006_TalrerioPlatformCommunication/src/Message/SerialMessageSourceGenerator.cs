/*
 * Process-wide singleton, reachable only through Instance, that hands out message sources numbered
 * 0, 1, 2 and so on, because the counter is post-incremented on each Generate call.
 */
namespace Talrerio.Platform.Communication.Message
{
    public class SerialMessageSourceGenerator : IMessageSourceGenerator
    {
        private long currentSerialID = 0;
        private SerialMessageSourceGenerator() { }

        private static SerialMessageSourceGenerator _instance = new SerialMessageSourceGenerator();
        public static SerialMessageSourceGenerator Instance
        {
            get { return _instance; }
        }

        public IMessageSource Generate()
        {
            return new SerialMessageSource(currentSerialID++);
        }

    }
}
