// Stand-in for the Unity player (the engine can't be had here): sets the app's paths, registers the scene
// builders, loads the first scene and runs frames against the real clock, reading console commands between
// frames, until Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SysaTix.Player
{
    public static class Program
    {
        public const string DefaultServer = "http://localhost:5000/";

        public static int Main(string[] args)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string data = Environment.GetEnvironmentVariable("SYSATIX_DATA");
            string server = Environment.GetEnvironmentVariable("SYSATIX_SERVER");
            Boot(string.IsNullOrEmpty(data) ? Path.Combine(home, ".sysatix") : data, string.IsNullOrEmpty(server) ? DefaultServer : server);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0, resumeAt = 0;
            while (!Engine.QuitRequested)
            {
                while (clock.Elapsed.TotalSeconds >= resumeAt && lines.TryTake(out string line))
                    resumeAt = clock.Elapsed.TotalSeconds + Commands.Run(line, Console.Out);
                // A Unity player runs until it quits; this loop also ends once console input is
                // closed and the last wait has passed.
                if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= resumeAt)
                    break;
                double now = clock.Elapsed.TotalSeconds;
                Engine.Step((float)(now - last));
                last = now;
                Thread.Sleep(10);
            }
            return 0;
        }

        /// <summary>What the Unity player does before the first frame: paths, scenes, then the first scene.</summary>
        public static void Boot(string persistentDataPath, string server)
        {
            Engine.Reset();
            Directory.CreateDirectory(persistentDataPath);
            // Unity exposes persistentDataPath, streamingAssetsPath and productName as read-only
            // values fixed by the platform and build; here Boot assigns them.
            Application.persistentDataPath = persistentDataPath.TrimEnd('/', '\\');
            Application.streamingAssetsPath = FindStreamingAssets();
            Application.productName = "SysaTix";
            Scenes.Register(server.EndsWith("/") ? server : server + "/");
            SceneManager.LoadSceneAsync("Main");
        }

        private static string FindStreamingAssets()
        {
            string sourceRoot = typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "SourceRoot").Value;
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), sourceRoot })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "src", "Assets", "StreamingAssets");
                    if (Directory.Exists(path))
                        return path;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "StreamingAssets");
        }
    }
}
