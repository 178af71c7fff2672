// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes registered in code by the host. Not the real engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> registry = new Dictionary<int, (string, Action)>();
        static readonly List<(int index, LoadSceneMode mode)> queue = new List<(int, LoadSceneMode)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        internal static readonly Scene keepScene = new Scene { handle = -1, buildIndex = -1, name = "DontDestroyOnLoad" };
        static Scene active;
        internal static int target; // the scene new objects join
        static int nextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host side: build creates the scene's objects (use Host.Set for serialized fields).</summary>
        public static void Register(int buildIndex, string name, Action build) => registry[buildIndex] = (name, build);

        public static Scene GetActiveScene() => active;

        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (registry.ContainsKey(sceneBuildIndex)) queue.Add((sceneBuildIndex, mode));
            else Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not registered.");
        }
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            foreach (var r in registry) if (r.Value.name == sceneName) { LoadScene(r.Key, mode); return; }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
        }

        internal static Scene Find(int handle) => handle == -1 ? keepScene : loaded.Find(s => s.handle == handle);

        internal static void RunQueue()
        {
            while (queue.Count > 0)
            {
                var (index, mode) = queue[0];
                queue.RemoveAt(0);
                Load(index, mode);
            }
        }

        internal static void Load(int index, LoadSceneMode mode)
        {
            var (name, build) = registry[index];
            var scene = new Scene { handle = ++nextHandle, buildIndex = index, name = name };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Host.objects.ToArray())
                    if ((object)g.transform.parentT == null && !g.keep) Host.DestroyNow(g);
                loaded.Clear();
                active = scene;
            }
            loaded.Add(scene);
            Host.Build(() =>
            {
                target = scene.handle;
                try { build(); }
                finally { target = active.handle; }
            });
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset()
        {
            registry.Clear();
            queue.Clear();
            loaded.Clear();
            sceneLoaded = null;
            active = new Scene { handle = ++nextHandle, buildIndex = -1, name = "" };
            loaded.Add(active);
            target = active.handle;
        }

        static SceneManager() => Reset();
    }
}
