// Stand-in for Unity's platform classes (the engine can't be had here): Application, Screen, SystemInfo,
// PlayerPrefs, Resources and LayerMask. The Player sets the paths and names; Quit ends the Player's loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English,
        German,
        Italian,
        Japanese,
        Korean,
        Russian,
        Spanish,
        Turkish
    }

    public static class Application
    {
        private static readonly List<Func<bool>> s_WantsToQuit = new List<Func<bool>>();

        public static string streamingAssetsPath { get; set; } = string.Empty;

        public static string persistentDataPath { get; set; } = string.Empty;

        public static string productName { get; set; } = string.Empty;

        /// <summary>The console player stands in for the Windows desktop player the app was built for.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static event Func<bool> wantsToQuit
        {
            add { s_WantsToQuit.Add(value); }
            remove { s_WantsToQuit.Remove(value); }
        }

        public static void Quit()
        {
            foreach (Func<bool> handler in s_WantsToQuit.ToList())
            {
                if (!handler())
                    return;
            }
            Engine.QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// Only logs the address, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static void ResetQuitHandlers()
        {
            s_WantsToQuit.Clear();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        /// <summary>A desktop player starts full screen, as Unity's default player settings have it.</summary>
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// Always these three sizes, unlike Unity, which lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
            }
        }

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }

        /// <summary>
        /// Applies at once, while Unity applies a new resolution only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    /// <summary>
    /// Kept in memory only, so values are lost between runs, unlike Unity's PlayerPrefs, which are
    /// saved.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_Ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_Ints[key] = value;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing and completes at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Searches only live game objects and their components; Unity's version also returns
        /// assets.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                found.AddRange(go.m_Components.Where(type.IsInstanceOfType));
            }
            var typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Layers beyond Unity's built-in ones are numbered in the order they are first asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            int index = s_Layers.IndexOf(layerName);
            // Unity returns -1 for a name not defined in the project; here an unknown name takes
            // the next number, and -1 comes back only once 32 layers exist.
            if (index < 0 && s_Layers.Count < 32)
            {
                s_Layers.Add(layerName);
                index = s_Layers.Count - 1;
            }
            return index;
        }
    }
}
