// Runs the stand-in of the four HTTP voice services (see SpeechServer) on its own until Ctrl+C.
// Arguments: user password apiKey apiSecret [port] [voice=likes:dislikes ...]
using System;
using System.Linq;
using System.Threading;

namespace Stubs.SpeechServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var stats = args.Skip(5).Select(arg => arg.Split('=', ':'))
                .ToDictionary(parts => parts[0], parts => (long.Parse(parts[1]), long.Parse(parts[2])));
            using (var server = SpeechServer.Start(args[0], args[1], args[2], args[3], stats, args.Length > 4 ? int.Parse(args[4]) : 0))
            {
                Console.WriteLine("WELDERIA_BASE_URL=" + server.BaseAddress + "welderia/");
                Console.WriteLine("CEREVOICE_BASE_URL=" + server.BaseAddress + "cerevoice/");
                Console.WriteLine("UBERDUCK_BASE_URL=" + server.BaseAddress + "uberduck/");
                Console.WriteLine("TTSMONSTER_BASE_URL=" + server.BaseAddress + "ttsmonster/");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
