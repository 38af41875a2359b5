// Stand-in for the router device: command line entry that starts the stand-in router until Ctrl+C.
using System;
using System.Threading;

namespace RouterStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            RouterOptions options;
            try
            {
                options = RouterOptions.Parse(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(RouterOptions.Usage);
                return 2;
            }

            using var router = new Router();
            router.Start(options);
            Console.WriteLine($"{router.Data.ModelName} stand-in, FRITZ!OS {router.FirmwareDisplay} ({router.Family} style), user '{options.User}', on {options.Address}: " +
                              $"http {router.HttpPort}, TR-064 {router.Tr64Port}, TR-064 https {router.SecurityPort}, SSDP {router.SsdpPort}. Ctrl+C stops.");

            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            return 0;
        }
    }
}
