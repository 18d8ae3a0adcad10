// Engine stand-in: UnityEngine.SceneManagement (Scene, SceneManager over the host's scene registry); no Unity code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneImpl
    {
        internal readonly string name;
        internal readonly int buildIndex;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool loaded, building;
        internal SceneImpl(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneImpl impl;
        internal Scene(SceneImpl impl) { this.impl = impl; }
        public string name => impl?.name;
        public bool isLoaded => impl != null && impl.loaded;
        public bool Equals(Scene o) => impl == o.impl;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => impl?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.scenes.Count(s => s.loaded);
        public static Scene GetSceneAt(int index) => new Scene(Engine.scenes.Where(s => s.loaded).ElementAt(index));
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene());
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.activeScene = scene.impl;
            return true;
        }

        static int IndexOf(string name)
        {
            int i = Engine.registry.FindIndex(r => r.name == name || r.name.EndsWith("/" + name));
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        // The load happens at the end of the current frame, as in Unity.
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.registry.Count) throw new ArgumentException("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
            Engine.pendingLoads.Add(() => Engine.LoadScene(sceneBuildIndex, mode == LoadSceneMode.Additive));
        }
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
    }
}
