/*
 * Runs the game from a console. Unless --server names one, it starts a local GameServer from the
 * remaining options, then builds the scene against that URL. A background thread feeds console
 * lines into a queue. The main loop takes those lines one per pass and advances frames on a fixed
 * 1/30-second clock, so commands and frames both run on the main thread.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace ZenroLio.Example
{
    /// <summary>
    /// Starts the game: the server stand-in (unless --server names one), the scene, then the frame
    /// loop at the app's 30 frames a second, reading typed commands and printing the text screen.
    /// Options: --server URL, --prefs DIR (this player's PlayerPrefs), --port N, and the server
    /// stand-in's --sylezaOver, --claimPackAvailable and --date.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = Option(args, "--server", null);
            Host.PersistentDataPath = Path.GetFullPath(Option(args, "--prefs", "prefs"));
            Directory.CreateDirectory(Host.PersistentDataPath);

            if (server == null)
            {
                var options = GameServer.Options.Parse(ServerArgs(args));
                // Resources defaults to the folder beside the executable unless --resources names
                // one.
                if (Array.IndexOf(args, "--resources") < 0)
                {
                    options.Resources = Path.Combine(AppContext.BaseDirectory, "Resources");
                }
                var stand = new GameServer.Server(options);
                stand.Start();
                server = stand.Url;
            }

            Scene.Build(server);

            var commands = new ConcurrentQueue<string>();
            bool inputClosed = false;
            // IsBackground lets quit end the process while ReadLine is still blocked. inputClosed
            // marks the end of piped input.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Enqueue(line);
                }
                inputClosed = true;
            }) { IsBackground = true }.Start();

            const float step = 1f / 30f;
            var clock = Stopwatch.StartNew();
            double next = 0, waitUntil = 0;
            while (true)
            {
                double now = clock.Elapsed.TotalSeconds;
                // Takes at most one command per pass, and none while a wait is pending, so later
                // commands queue behind it.
                if (now >= waitUntil && commands.TryDequeue(out string command))
                {
                    string[] parts = command.Trim().Split(' ', 2);
                    if (parts[0] == "quit")
                    {
                        return 0;
                    }
                    // Invariant culture makes "wait 0.5" parse the same under any locale. A wait
                    // whose number fails to parse falls through to Host.Execute.
                    if (parts[0] == "wait" && parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                    {
                        waitUntil = now + seconds;
                    }
                    else if (parts[0].Length > 0)
                    {
                        string output = Host.Execute(command.Trim());
                        if (!string.IsNullOrEmpty(output))
                        {
                            Console.WriteLine(output);
                        }
                    }
                }
                else if (inputClosed && commands.IsEmpty && now >= waitUntil)
                {
                    // Exits only once input has ended, the queue is drained and the last wait has
                    // run out, so a script ending in "wait 2" still plays those frames.
                    return 0;
                }

                if (now >= next)
                {
                    Host.RunFrame(step);
                    // next advances by whole steps rather than jumping to now, so after a stall
                    // frames run one per pass until the clock catches up.
                    next += step;
                }
                // Sleeps until the next frame is due. A late frame gives a negative time, which is
                // clamped to 0.
                Thread.Sleep(Math.Max(0, (int)((next - clock.Elapsed.TotalSeconds) * 1000)));
            }
        }

        /// <summary>
        /// The options that are the server stand-in's, without this player's own.
        /// </summary>
        static string[] ServerArgs(string[] args)
        {
            var rest = new System.Collections.Generic.List<string>();
            // Walks name/value pairs, e.g. "--prefs p --port 9000" gives "--port 9000". A trailing
            // option with no value is dropped.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] != "--prefs" && args[i] != "--server")
                {
                    rest.Add(args[i]);
                    rest.Add(args[i + 1]);
                }
            }
            return rest.ToArray();
        }

        static string Option(string[] args, string name, string fallback)
        {
            int i = Array.IndexOf(args, name);
            // The first occurrence wins. A name given last, with no value after it, yields
            // fallback.
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }
    }
}
