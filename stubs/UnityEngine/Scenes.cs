// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes registered in code by the host. Not the real engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> registry = new Dictionary<int, (string, Action)>();
        static readonly List<(int index, LoadSceneMode mode)> queue = new List<(int, LoadSceneMode)>();
        static Scene active;

        /// <summary>Host side: build creates the scene's objects (use Host.Set for serialized fields).</summary>
        public static void Register(int buildIndex, string name, Action build) => registry[buildIndex] = (name, build);

        public static Scene GetActiveScene() => active;

        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (registry.ContainsKey(sceneBuildIndex)) queue.Add((sceneBuildIndex, mode));
            else Debug.LogError("no scene " + sceneBuildIndex + " is registered, so none is loaded");
        }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Only an exact registered name matches in this stub, unlike Unity, which also accepts
            // the scene's path.
            foreach (var r in registry) if (r.Value.name == sceneName) { LoadScene(r.Key, mode); return; }
            Debug.LogError("no scene named '" + sceneName + "' is registered, so none is loaded");
        }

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
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Host.objects.ToArray())
                    if ((object)g.transform.parentT == null && !g.keep) Host.DestroyNow(g);
                active = new Scene { buildIndex = index, name = name };
            }
            Host.Build(build);
        }

        internal static void Reset()
        {
            registry.Clear();
            queue.Clear();
            active = new Scene { buildIndex = -1, name = "" };
        }

        static SceneManager() => Reset();
    }
}
