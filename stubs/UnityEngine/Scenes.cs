// Part of the stand-in for the Unity engine: AsyncOperation and SceneManager over Engine's scene registry.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        float progressValue;
        Action<AsyncOperation> completedHandlers;

        public bool isDone { get { Refresh(); return done; } }
        public float progress { get { Refresh(); return done ? 1f : progressValue; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }

        internal virtual void Refresh() { }
        internal void SetProgress(float p) { progressValue = p; }

        internal void Complete()
        {
            if (done) return;
            done = true;
            progressValue = 1f;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            if (handlers != null)
            {
                try { handlers(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static AsyncOperation Done()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName ?? ""; } }
        public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(name); } }
        public bool isLoaded { get { return !string.IsNullOrEmpty(sceneName) && sceneName == Engine.CurrentScene; } }
        public bool IsValid() { return !string.IsNullOrEmpty(sceneName); }
        public int rootCount { get { return isLoaded ? Engine.RootObjects().Length : 0; } }
        public GameObject[] GetRootGameObjects() { return isLoaded ? Engine.RootObjects() : new GameObject[0]; }
        public static bool operator ==(Scene a, Scene b) { return a.name == b.name; }
        public static bool operator !=(Scene a, Scene b) { return a.name != b.name; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return name.GetHashCode(); }
    }

    public static class SceneManager
    {
        static readonly System.Collections.Generic.List<string> buildOrder = new System.Collections.Generic.List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Counts at most the one current scene, unlike Unity, which counts every loaded scene.
        /// </summary>
        public static int sceneCount { get { return string.IsNullOrEmpty(Engine.CurrentScene) ? 0 : 1; } }
        public static int sceneCountInBuildSettings { get { return buildOrder.Count; } }

        internal static int BuildIndexOf(string name)
        {
            int i = buildOrder.IndexOf(name);
            // A name not yet listed is appended and given the next index, unlike Unity, which
            // gives -1 for scenes outside the build settings.
            if (i < 0 && !string.IsNullOrEmpty(name)) { buildOrder.Add(name); i = buildOrder.Count - 1; }
            return i;
        }

        public static Scene GetActiveScene() { return new Scene(Engine.CurrentScene); }
        public static Scene GetSceneAt(int index) { return GetActiveScene(); }
        /// <summary>
        /// Wraps any name, loaded or not, unlike Unity, which gives an invalid Scene when no loaded
        /// scene has that name.
        /// </summary>
        public static Scene GetSceneByName(string name) { return new Scene(name); }
        public static bool SetActiveScene(Scene scene) { return scene.name == Engine.CurrentScene; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// The mode is ignored and the load goes through the same request as Single, unlike Unity,
        /// where Additive keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestSceneLoad(sceneName, null); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex)); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex)); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.RequestSceneLoad(sceneName, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return AsyncOperation.Done(); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return AsyncOperation.Done(); }

        static string NameOf(int index) { return index >= 0 && index < buildOrder.Count ? buildOrder[index] : index.ToString(); }

        internal static void RaiseLoaded(string previous, string name)
        {
            BuildIndexOf(name);
            if (!string.IsNullOrEmpty(previous)) sceneUnloaded?.Invoke(new Scene(previous));
            sceneLoaded?.Invoke(new Scene(name), LoadSceneMode.Single);
            activeSceneChanged?.Invoke(new Scene(previous), new Scene(name));
        }
    }
}
