/*
 * Keeps one lazily created shared instance whose Dispatcher belongs to the thread that first reads
 * Instance; the setter lets the Dispatcher be replaced later.
 */
using System.Windows.Threading;

namespace Talrerio.Platform.Devices.Models
{
    public class DeviceContext
    {
        private static DeviceContext _deviceContext;

        public static DeviceContext Instance => _deviceContext ?? (_deviceContext = new DeviceContext());

        private DeviceContext()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public Dispatcher Dispatcher { get; set; }
    }
}
