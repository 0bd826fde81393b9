// Stand-in for the game's server: the command line.
// dotnet run -- [--port 8080] [--sylezaOver 0|1] [--claimPackAvailable 0|1] [--date yyyy-MM-dd] [--resources PATH]
using System;
using System.Threading;

namespace GameServer {
  static class Program {
    static void Main(string[] args) {
      Server server = new Server(Options.Parse(args));
      server.Start();
      Options o = server.Options;
      Console.WriteLine($"GameServer listening on {server.Url} (date {o.Date}, sylezaOver {(o.SylezaOver ? 1 : 0)}, " +
        $"claimPackAvailable {(o.ClaimPackAvailable ? 1 : 0)}, {server.State.QRCodes.Count} QR codes)");
      Thread.Sleep(Timeout.Infinite);
    }
  }
}
