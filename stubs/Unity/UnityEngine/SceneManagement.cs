// Stand-in for Unity's UnityEngine.SceneManagement (the engine can't be had here): a scene is made by the
// builder the Player registered under its name; loads and unloads complete at the start of the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();

        internal static SceneData DontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
        internal static SceneData Active = new SceneData("Untitled");

        internal readonly string name;
        internal bool isLoaded = true;

        internal SceneData(string name)
        {
            this.name = name;
            s_Loaded.Add(this);
        }

        internal static IEnumerable<SceneData> Loaded
        {
            get { return s_Loaded.Where(s => s.isLoaded); }
        }

        internal static void ResetAll()
        {
            s_Loaded.Clear();
            DontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
            Active = new SceneData("Untitled");
        }
    }

    public struct Scene
    {
        private readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data?.name; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.isLoaded; }
        }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it has not been added to the build settings.", sceneName));
                return null;
            }
            return Engine.QueueSceneOperation(() => Engine.LoadScene(sceneName, mode));
        }

        /// <summary>
        /// Only a name is accepted in this stub; Unity's SceneManager.UnloadSceneAsync also has
        /// overloads taking a build index or a Scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = SceneData.Loaded.LastOrDefault(s => s.name == sceneName);
            if (scene == null)
                return null;
            return Engine.QueueSceneOperation(() => Engine.UnloadScene(scene));
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(SceneData.Loaded.LastOrDefault(s => s.name == name));
        }
    }
}
