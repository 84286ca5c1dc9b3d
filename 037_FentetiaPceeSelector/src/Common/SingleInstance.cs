using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// Tells the first launch of a program from later ones (by a named mutex), and carries a later
    /// launch's arguments to the first one (over a named pipe).
    /// </summary>
    public sealed class SingleInstance : IDisposable
    {
        private const int ConnectTimeout = 5000;
        private readonly Mutex mutex;
        private readonly string pipeName;
        private volatile bool disposed;
        private NamedPipeServerStream server;

        /// <param name="uniqueName">The name all launches share.</param>
        /// <param name="perSession">True to tell launches apart per logon session, false machine-wide.</param>
        public SingleInstance(string uniqueName, bool perSession)
        {
            bool createdNew;
            mutex = new Mutex(true, (perSession ? @"Local\" : @"Global\") + uniqueName, out createdNew);
            IsFirstInstance = createdNew;
            pipeName = perSession ? uniqueName + "_" + Process.GetCurrentProcess().SessionId : uniqueName;
        }

        /// <summary>Raised on a background thread with the arguments of each later launch.</summary>
        public event EventHandler<ReceiveArgumentsCompletedEventArgs> ReceiveArgumentsCompleted;

        public bool IsFirstInstance { get; private set; }

        /// <summary>Starts taking later launches' arguments, on a background thread.</summary>
        public void ListenForArguments()
        {
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void SendArgumentsToFirstInstance(string[] args)
        {
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(ConnectTimeout);
                var writer = new BinaryWriter(client);
                writer.Write(args.Length);
                foreach (string arg in args)
                    writer.Write(arg);
                writer.Flush();
            }
        }

        public void Dispose()
        {
            disposed = true;
            server?.Dispose();
            if (IsFirstInstance)
                mutex.ReleaseMutex();
            mutex.Dispose();
        }

        private void Listen()
        {
            while (!disposed)
            {
                try
                {
                    using (server = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        var reader = new BinaryReader(server);
                        var args = new string[reader.ReadInt32()];
                        for (int i = 0; i < args.Length; i++)
                            args[i] = reader.ReadString();
                        ReceiveArgumentsCompleted?.Invoke(this, new ReceiveArgumentsCompletedEventArgs(args));
                    }
                }
                catch (IOException)
                {
                    // A launch that broke off while sending; wait for the next one.
                }
                catch (ObjectDisposedException)
                {
                    // Disposed while waiting.
                }
            }
        }
    }

    public class ReceiveArgumentsCompletedEventArgs : EventArgs
    {
        public ReceiveArgumentsCompletedEventArgs(string[] arguments)
        {
            Arguments = arguments;
        }

        public string[] Arguments { get; private set; }
    }
}
