using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SysaTix.Player;
using UnityEngine;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>
    /// The Player started on a fresh data folder against the server stand-in (in-process), driven by its console
    /// commands; the console output is kept in the log.
    /// </summary>
    public abstract class PlayerScreen : IDisposable
    {
        protected const string Doctor = "doctor@sysatix.example";
        protected const string Password = "implant1234";

        protected readonly TestServer _server = new TestServer();
        protected readonly string _data = Path.Combine(Path.GetTempPath(), "sysatix-screens-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        protected PlayerScreen()
        {
            Console.SetOut(_log);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            _server.Dispose();
            Directory.Delete(_data, true);
        }

        /// <summary>Starts the Player's first scene against a server and runs frames until the screen shows what is awaited.</summary>
        protected void Start(string server, string awaited)
        {
            Program.Boot(_data, server);
            Until(awaited);
        }

        protected void Until(string awaited)
        {
            StepUntil(() => Screen().Contains(awaited), awaited);
        }

        protected static void StepUntil(Func<bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 20, "the screen never showed " + what);
                Engine.Step(TestServer.Frame * 5);
                Thread.Sleep(1);
            }
        }

        protected static void Do(params string[] commands)
        {
            foreach (string command in commands)
                Commands.Run(command, TextWriter.Null);
        }

        protected static string Screen()
        {
            var screen = new StringWriter();
            Commands.Run("screen", screen);
            return screen.ToString();
        }

        protected void LogIn(string password)
        {
            Start(_server.Url, "btnHistoryExit");
            Do("click btnHistoryExit", "type inputMail " + Doctor, "type inputPW " + password, "click btnLogin");
        }

        protected static string ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}/";
        }
    }
}
