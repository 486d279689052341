// Stand-in for the remote conversion service and the storage hosts the program talks to (the
// document conversion API at ConvertURL, the Qiniu upload host and the download/CDN hosts): a
// small HTTP server on 127.0.0.1 that the program reaches through its HTTP proxy setting.
// Start: ConversionService.exe [port] (under Mono: mono ConversionService.exe [port]); default port 8790.
using System;
using System.Threading;

namespace ConversionService
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8790;
            using (var server = new ConversionServer())
            {
                server.Start(port);
                Console.WriteLine($"Conversion service listening on 127.0.0.1:{server.Port}; set the HTTP proxy to http://127.0.0.1:{server.Port}");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
