// Stands in for Unity's scene manager (UnityEngine.SceneManagement; the engine is not rebuilt). The
// host builds each scene from code under its name; a load switches at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>The host's scene builders, by scene name.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        private static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => pending = sceneName;

        /// <summary>Destroys the old scene's objects but the kept ones, builds the new one, then raises sceneLoaded.</summary>
        internal static void LoadPending()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            PlayerLoop.destroying.AddRange(PlayerLoop.objects.Where(g => g.transform.parent is null && !g.kept && !g.asset));
            PlayerLoop.DestroyPending();
            Scenes[name]();
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            Scenes.Clear();
            pending = null;
            sceneLoaded = null;
        }
    }
}
