using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ZenroLio.Tests
{
    /// <summary>
    /// The server stand-in on a free port of 127.0.0.1, reading the game's own card data.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public readonly GameServer.Server Server;

        public TestServer(Action<GameServer.Options> configure = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var options = GameServer.Options.Parse(new string[0]);
            options.Port = port;
            options.Resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            configure?.Invoke(options);
            Server = new GameServer.Server(options);
            Server.Start();
        }

        public string Url => Server.Url;

        /// <summary>
        /// A new player's game, started as the example starts it, once the intro has played.
        /// </summary>
        public GameClient Client(string prefs = null)
        {
            return new GameClient(Url, prefs).Wait(13);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
