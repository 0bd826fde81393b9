using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace ZenroLio.Tests
{
    /// <summary>
    /// One player's copy of the game as the example starts it, in its own load context so that
    /// each client has its own statics: the scene, the frame loop in fixed steps, typed commands.
    /// </summary>
    public sealed class GameClient
    {
        readonly Type host;
        public readonly StringBuilder Output = new StringBuilder();
        public readonly string Prefs;

        public GameClient(string serverUrl, string prefs = null)
        {
            Prefs = prefs ?? Directory.CreateTempSubdirectory("prefs").FullName;
            var context = new ClientContext();
            var game = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "ZenroLio.dll"));
            var example = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "ZenroLio.Example.dll"));
            host = game.GetType("UnityEngine.Host");
            Set("PersistentDataPath", Prefs);
            Set("WaitForHttp", true);
            Set("Output", new Action<string>(line => { lock (Output) Output.AppendLine(line); }));
            example.GetType("ZenroLio.Example.Scene").GetMethod("Build").Invoke(null, new object[] { serverUrl });
        }

        /// <summary>
        /// Runs one typed command, as the example does, and returns what it prints.
        /// </summary>
        public string Do(string command)
        {
            return (string)host.GetMethod("Execute").Invoke(null, new object[] { command });
        }

        public string Screen => Do("screen");

        public GameClient Wait(float seconds)
        {
            Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return this;
        }

        static readonly object logLock = new object();

        /// <summary>
        /// What the games log to stderr while the action runs. Tests run side by side, so only one
        /// at a time turns stderr aside.
        /// </summary>
        public static string Log(Action action)
        {
            lock (logLock)
            {
                var log = new StringWriter();
                var stderr = Console.Error;
                Console.SetError(log);
                try
                {
                    action();
                }
                finally
                {
                    Console.SetError(stderr);
                }
                return log.ToString();
            }
        }

        /// <summary>
        /// Runs the commands while the server holds its replies back under the lock given; they
        /// come in once it is released, at the next frame.
        /// </summary>
        public void HoldingReplies(object serverLock, params string[] commands)
        {
            lock (serverLock)
            {
                Set("WaitForHttp", false);
                foreach (var command in commands) Do(command);
            }
            Set("WaitForHttp", true);
        }

        void Set(string name, object value)
        {
            var property = host.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            if (property != null)
            {
                property.SetValue(null, value);
            }
            else
            {
                host.GetField(name, BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
            }
        }

        sealed class ClientContext : AssemblyLoadContext
        {
            public ClientContext() : base(isCollectible: false) { }

            protected override Assembly Load(AssemblyName name)
            {
                foreach (var loaded in Assemblies)
                {
                    if (loaded.GetName().Name == name.Name)
                    {
                        return loaded;
                    }
                }
                return null;
            }
        }
    }
}
