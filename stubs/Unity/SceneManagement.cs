// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders registered by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string pending;

        /// <summary>Host side: the builder creates the scene's objects; it runs on LoadScene(name).</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Loads at the end of the current frame (at once outside a frame): every root object not kept
        /// with DontDestroyOnLoad is destroyed, then the scene's builder runs; Awake/OnEnable follow it.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pending = sceneName;
            if (!EngineHost.inFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (Transform root in EngineHost.roots.ToArray())
                if (!root.gameObject.dontDestroyOnLoad) EngineHost.DestroyNow(root.gameObject);
            EngineHost.suspend++;
            try
            {
                builders[name]();
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { EngineHost.suspend--; }
            foreach (Transform root in EngineHost.roots.ToArray()) EngineHost.Refresh(root.gameObject);
        }

        internal static void Reset()
        {
            pending = null;
        }
    }
}
