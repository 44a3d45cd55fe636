using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using SysaTix.Content.Loader;
using SysaTix.Content.Project;
using SysaTix.Core.Sceen;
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
                if (clock.Elapsed.TotalSeconds >= 20)
                    Assert.Fail("the screen never showed " + what + "; it showed:\n" + Screen());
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

        /// <summary>Starts without a server and takes the offline mode to the List.</summary>
        protected void OfflineList()
        {
            Start(ClosedPort(), "btnPopupCheck");
            Do("click btnPopupCheck");
            Until("offline mode");
            Do("click btnPopupConfirm");
            StepUntil(() => UnityEngine.Object.FindObjectOfType<FileLoader>() != null && GameObject.Find("goBackground") == null, "the List with its file loader");
            Engine.Step(TestServer.Frame);
        }

        /// <summary>Loads the sample .mpack through the file loader into the local projects; returns its folder name.</summary>
        protected string LoadLocal()
        {
            Do("file " + Path.Combine(SysaTix.Server.AppServer.DataPath, "sample.mpack"), "click btnLocalProjectLoad");
            Until("toggleFindedCTD: toggle on");
            Do("click btnLoaderOk", "click toggleLocalProject");
            Until("textFileName: \"sample\"");
            return Directory.GetDirectories(Path.Combine(_data, "PROJECT")).Select(Path.GetFileName).Single();
        }

        /// <summary>Logs in, goes on to the List by the test's own call (the device licence being refused) and waits for the order.</summary>
        protected void OnlineList(string order)
        {
            LogIn(Password);
            Until("btnSubmit");
            SceneControl.Instance.SceneChangeBegin("List");
            Until("textID: \"" + order + "\"");
        }

        /// <summary>Clicks a row of the List, confirms, and runs frames until the project is open and its CT images are drawn.</summary>
        protected static void OpenRow(string row)
        {
            Do("click " + row);
            StepUntil(() => Screen().Contains("btnPopupConfirm"), "the confirmation");
            Do("click btnPopupConfirm");
            StepUntil(() => Surgery != null && Surgery.LoadingDone, "the opened project");
            for (int i = 0; i < 10; i++)
                Engine.Step(0.2f);
            Assert.Empty(Engine.UnhandledExceptions);
        }

        protected static SurgeryControl Surgery => UnityEngine.Object.FindObjectOfType<SurgeryControl>();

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
