// Stands in for the maker's framework (Torlavex): the single-instance part of the app host. The
// first instance holds a named mutex and listens on a loopback port (written to a file in the temp
// folder); a later instance finds the mutex taken, hands its arguments to that port and exits.
// No WPF types here, so it runs anywhere.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Torlavex.App
{
    public sealed class SingleInstance : IDisposable
    {
        readonly Mutex _mutex;
        readonly string _portFile;
        TcpListener _listener;

        SingleInstance(Mutex mutex, string portFile)
        {
            _mutex = mutex;
            _portFile = portFile;
        }

        static string PortFile(string appId) => Path.Combine(Path.GetTempPath(), appId + ".instance");

        /// <summary>Returns the first instance's handle, or null when another instance of appId runs.</summary>
        public static SingleInstance TryAcquire(string appId)
        {
            var mutex = new Mutex(false, "Torlavex.SingleInstance." + appId, out var createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return null;
            }
            return new SingleInstance(mutex, PortFile(appId));
        }

        /// <summary>Starts taking the arguments of later instances; onArgs runs on a background thread.</summary>
        public void Listen(Action<string[]> onArgs)
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            File.WriteAllText(_portFile, ((IPEndPoint)_listener.LocalEndpoint).Port.ToString());
            var thread = new Thread(() =>
            {
                while (true)
                {
                    string[] args;
                    try
                    {
                        using (var client = _listener.AcceptTcpClient())
                        using (var reader = new BinaryReader(client.GetStream(), Encoding.UTF8))
                        {
                            args = new string[reader.ReadInt32()];
                            for (int i = 0; i < args.Length; i++)
                            {
                                args[i] = reader.ReadString();
                            }
                        }
                    }
                    catch (Exception) when (_listener == null)
                    {
                        // Disposed: stop listening.
                        return;
                    }
                    catch (Exception)
                    {
                        // A start that broke off mid-message: wait for the next one.
                        continue;
                    }
                    onArgs(args);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Hands args to the running first instance; false when it can't be reached within the timeout.</summary>
        public static bool SendArgs(string appId, string[] args, int timeoutMs = 5000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            do
            {
                try
                {
                    var port = int.Parse(File.ReadAllText(PortFile(appId)).Trim());
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        using (var writer = new BinaryWriter(client.GetStream(), Encoding.UTF8))
                        {
                            writer.Write(args.Length);
                            foreach (var arg in args)
                            {
                                writer.Write(arg ?? string.Empty);
                            }
                        }
                    }
                    return true;
                }
                catch (Exception) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(100);
                }
                catch (Exception)
                {
                    return false;
                }
            } while (true);
        }

        public void Dispose()
        {
            var listener = _listener;
            _listener = null;
            listener?.Stop();
            try { File.Delete(_portFile); } catch (Exception) { }
            _mutex.Dispose();
        }
    }
}
