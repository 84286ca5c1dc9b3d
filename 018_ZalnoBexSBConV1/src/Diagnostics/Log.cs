// Error log of the keyboard lighting page, written through log4net.
using log4net;

namespace Talrerio.Diagnostics
{
    public static class Log
    {
        private static readonly ILog log = LogManager.GetLogger("Talrerio");

        public static void Error(string message)
        {
            log.Error(message);
        }
    }
}
