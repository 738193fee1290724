// Stand-in for the Unity engine's scene loading. A scene is built by the scene stand-in registered under its name
// (Engine.Scenes). A load happens at the end of the frame: a single load first destroys the objects of the open
// scenes, except those kept by DontDestroyOnLoad; the new objects wake (Awake, OnEnable) and the coroutines that waited
// on the load go on before those objects' Start.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects() { SceneData d = data; return Engine.Roots().Where(g => g.sceneData == d).ToArray(); }
    }

    public static class SceneManager
    {
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, bool unload)> queue = new List<(string, LoadSceneMode, AsyncOperation, bool)>();

        public static int sceneCount => Engine.loadedScenes.Count;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            if (!Engine.Scenes.ContainsKey(SceneName(name)))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            queue.Add((name, mode, op, false));
            return op;
        }
        public static void LoadScene(string name, LoadSceneMode mode) => LoadSceneAsync(name, mode);

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            if (!GetSceneByName(name).isLoaded) return null;
            var op = new AsyncOperation();
            queue.Add((name, LoadSceneMode.Additive, op, true));
            return op;
        }

        static string SceneName(string pathOrName) => pathOrName.Split('/').Last().Replace(".unity", "");

        public static Scene GetSceneByName(string name)
            => new Scene(Engine.loadedScenes.FirstOrDefault(s => s.name == SceneName(name)));
        public static Scene GetSceneAt(int i) => new Scene(Engine.loadedScenes[i]);

        /// <summary>Loads a scene now, outside any frame: the host's boot.</summary>
        public static void LoadNow(string name) { LoadSceneAsync(name); ProcessLoads(); }

        internal static void ProcessLoads()
        {
            while (queue.Count > 0)
            {
                var (name, mode, op, unload) = queue[0];
                queue.RemoveAt(0);
                if (unload) Unload(SceneName(name));
                else Load(SceneName(name), mode);
                op.Finish();
                // Coroutines waiting on this operation go on now, before the new objects' Start.
                Engine.ResumeCoroutines(0);
            }
        }

        static void Unload(string name)
        {
            SceneData s = Engine.loadedScenes.FirstOrDefault(x => x.name == name);
            if (s == null) return;
            foreach (GameObject g in Engine.Roots().Where(g => g.sceneData == s).ToList()) Engine.DestroyNow(g);
            s.loaded = false;
            Engine.loadedScenes.Remove(s);
            if (Engine.activeScene == s) Engine.activeScene = Engine.loadedScenes.FirstOrDefault();
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in Engine.loadedScenes.ToList()) Unload(s.name);
            var data = new SceneData(name);
            Engine.loadedScenes.Add(data);
            if (mode == LoadSceneMode.Single || Engine.activeScene == null) Engine.activeScene = data;
            Engine.buildingScene = data;
            try { Engine.Deferred(Engine.Scenes[name]); }
            finally { Engine.buildingScene = null; }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        internal static void Reset() => queue.Clear();
    }
}
