// Part of the stand-in for the Unity engine: the driver that runs frames, scenes, prefabs and the object registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly List<KeyValuePair<string, AsyncOperation>> pendingSceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly List<IFramePoll> polls = new List<IFramePoll>();
        static int buildingAssets;
        static int deferActivation;
        static bool behavioursDirty;

        public static event Action<LogType, string> LogMessage;
        public static event Action<string> SceneLoaded;
        public static bool LogToConsole { get; set; } = true;
        public static string CurrentScene { get; private set; } = "";
        public static bool IsQuitRequested { get; internal set; }
        public static string LastOpenedUrl { get; internal set; }
        public static List<string> ResourceFolders { get; } = new List<string>();
        internal static bool InEndOfFrame { get; private set; }
        public static bool WaitForIO { get; set; } = true;

        internal static bool BuildingAssets { get { return buildingAssets > 0; } }
        internal static bool ActivationDeferred { get { return deferActivation > 0; } }

        internal static void RaiseLog(LogType type, string text, string stackTrace)
        {
            LogMessage?.Invoke(type, text);
            Application.RaiseLog(text, stackTrace, type);
        }

        internal static void RegisterGameObject(GameObject go) { objects.Add(go); }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
                if (ReferenceEquals(list[i], item)) { list.RemoveAt(i); return; }
        }

        internal static void RegisterBehaviour(Behaviour b)
        {
            if (b is MonoBehaviour && !b.gameObject.isAsset) behaviours.Add(b);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !g.isAsset).ToArray();
        }

        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        public static GameObject[] RootObjects()
        {
            return objects.Where(g => !g.destroyed && !g.isAsset && g.transformRef.parentRef == null).ToArray();
        }

        // ---- activation ----

        internal static void RefreshActivation(GameObject go)
        {
            if (deferActivation > 0 || go.destroyed || go.isAsset) return;
            bool now = go.activeInHierarchy;
            if (now == go.activeState) return;
            go.activeState = now;
            if (now)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!go.activeState || go.destroyed) return;
                    if (c is Behaviour b && !b.destroyed) Activate(b);
                }
            }
            else
            {
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && !b.destroyed) Deactivate(b);
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                if (go.activeState != now) return;
                RefreshActivation(child.gameObject);
            }
        }

        static void RefreshActivationDeep(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy != go.activeState) { RefreshActivation(go); return; }
            foreach (Transform child in go.transformRef.children.ToArray()) RefreshActivationDeep(child.gameObject);
        }

        internal static void OnReparented(GameObject go)
        {
            if (go.isAsset || deferActivation > 0) return;
            for (Transform t = go.transformRef.parentRef; t != null; t = t.parentRef)
                if (t.gameObject.isAsset) { MarkAsset(go); return; }
            RefreshActivation(go);
        }

        static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            go.activeState = false;
            foreach (Transform child in go.transformRef.children) MarkAsset(child.gameObject);
        }

        internal static void Activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Messages.Call(b, "Awake");
            }
            if (b.destroyed || !b.gameObject.activeState) return;
            if (b.enabledValue && !b.enableNotified)
            {
                b.enableNotified = true;
                if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
                else b.OnEngineEnable();
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (b.enableNotified)
            {
                b.enableNotified = false;
                if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
            }
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeState || !b.awoken || b.destroyed) return;
            if (b.enabledValue && !b.enableNotified)
            {
                b.enableNotified = true;
                if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
                else b.OnEngineEnable();
            }
            else if (!b.enabledValue && b.enableNotified)
            {
                b.enableNotified = false;
                if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
            }
        }

        public static void Build(Action build)
        {
            deferActivation++;
            try { build(); }
            finally
            {
                deferActivation--;
                if (deferActivation == 0)
                    foreach (GameObject root in RootObjects()) RefreshActivationDeep(root);
            }
        }

        internal static void DeferActivation(bool on) { deferActivation += on ? 1 : -1; }

        internal static void ActivateTree(GameObject go)
        {
            if (deferActivation == 0) RefreshActivationDeep(go);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNullOrDestroyed(obj)) return;
            if (t > 0f) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c) DestroyComponent(c);
            else
            {
                if (obj is ScriptableObject so) { Messages.Call(so, "OnDisable"); Messages.Call(so, "OnDestroy"); }
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            DisableTree(go);
            DestroyTree(go);
            Transform p = go.transformRef.parentRef;
            if (p != null) RemoveRef(p.children, go.transformRef);
            go.transformRef.parentRef = null;
        }

        static void DisableTree(GameObject go)
        {
            if (go.destroyed) return;
            bool wasActive = go.activeState;
            go.activeState = false;
            go.dying = true;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !b.destroyed && wasActive) Deactivate(b);
                else if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            foreach (Transform child in go.transformRef.children.ToArray()) DisableTree(child.gameObject);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (c is MonoBehaviour mb)
                {
                    Invokes.Cancel(mb, null);
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.transformRef.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
            RemoveRef(objects, go);
            behavioursDirty = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.gameObject.activeState) Deactivate(b);
                if (b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                }
            }
            RemoveRef(c.gameObject.components, c);
            c.destroyed = true;
            behavioursDirty = true;
        }

        static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].Value > Time.time) continue;
                if (!pendingDestroys.Contains(timedDestroys[i].Key)) pendingDestroys.Add(timedDestroys[i].Key);
                timedDestroys.RemoveAt(i);
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        // ---- frames ----

        public static float FrameSeconds
        {
            // Each Update advances time by this fixed step, not by measured wall-clock time as
            // Unity does: 1/targetFrameRate, or 1/30 when no rate is set, so a rate of 60 gives
            // about 0.0167 seconds.
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
        }

        public static void Update()
        {
            Time.Advance(FrameSeconds);
            PollIO();
            ProcessSceneLoads();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times per frame to keep pace with Time.fixedDeltaTime.
            RunPass("FixedUpdate");
            RunPass("Update");
            Invokes.Run();
            Coroutines.Run(Coroutines.Phase.Normal);
            RunPass("LateUpdate");
            GUIDisplay.BeginPass();
            // OnGUI is called once per frame in this stub, where Unity calls it several times per
            // frame, once for each GUI event such as layout and repaint.
            RunPass("OnGUI");
            GUIDisplay.EndPass();
            InEndOfFrame = true;
            try { Coroutines.Run(Coroutines.Phase.EndOfFrame); }
            finally { InEndOfFrame = false; }
            ProcessDestroys();
            Input.EndFrame();
            if (behavioursDirty)
            {
                behaviours.RemoveAll(b => b.destroyed);
                behavioursDirty = false;
            }
        }

        public static bool Run(Func<bool> until, float maxSeconds)
        {
            if (until != null && until()) return true;
            float end = Time.unscaledTime + maxSeconds;
            while (Time.unscaledTime < end - 1e-6f)
            {
                Update();
                if (until != null && until()) return true;
            }
            return false;
        }

        public static void RunSeconds(float seconds) { Run(null, seconds); }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started || b.destroyed || !b.enableNotified) continue;
                    b.started = true;
                    any = true;
                    object result = Messages.Call(b, "Start");
                    if (result is IEnumerator routine && !b.destroyed && b.gameObject.activeInHierarchy) ((MonoBehaviour)b).StartCoroutine(routine);
                }
                if (!any) break;
            }
        }

        static void RunPass(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.started || b.destroyed || !b.enableNotified) continue;
                Action a = b.GetFrameAction(message);
                if (a == null) continue;
                GUIDisplay.owner = b;
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void SendToAll(string message, object value = null)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy && b is MonoBehaviour mb) Messages.Send(mb, message, value);
        }

        // ---- real I/O polled each frame ----

        internal interface IFramePoll
        {
            bool Poll();
            Task PendingTask { get; }
        }

        internal static void AddPoll(IFramePoll p) { if (!polls.Contains(p)) polls.Add(p); }

        static void PollIO()
        {
            if (polls.Count == 0) return;
            if (WaitForIO)
            {
                Task[] pending = polls.Select(p => p.PendingTask).Where(t => t != null && !t.IsCompleted).ToArray();
                if (pending.Length > 0 && pending.Length == polls.Count)
                {
                    try { Task.WaitAny(pending, (int)Math.Ceiling(FrameSeconds * 1000f)); }
                    catch (Exception) { }
                }
            }
            foreach (IFramePoll p in polls.ToArray())
                if (p.Poll()) polls.Remove(p);
        }

        // ---- scenes ----

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static bool HasScene(string name) { return scenes.ContainsKey(name); }

        internal static void RequestSceneLoad(string name, AsyncOperation op)
        {
            pendingSceneLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
        }

        static void ProcessSceneLoads()
        {
            if (pendingSceneLoads.Count == 0) return;
            var next = pendingSceneLoads[0];
            AsyncOperation op = next.Value;
            if (op != null && !op.allowSceneActivation)
            {
                op.SetProgress(0.9f);
                return;
            }
            pendingSceneLoads.RemoveAt(0);
            LoadScene(next.Key);
            if (op != null) op.Complete();
        }

        public static bool LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with Engine.RegisterScene");
                return false;
            }
            foreach (GameObject root in RootObjects())
                if (!root.dontDestroyOnLoad) DestroyGameObject(root);
            string previous = CurrentScene;
            CurrentScene = name;
            Time.levelLoadTime = Time.time;
            try { Build(build); }
            catch (Exception e) { Debug.LogException(e); }
            try
            {
                SceneManager.RaiseLoaded(previous, name);
                SceneLoaded?.Invoke(name);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // ---- prefabs ----

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { prefabs[NormalizePath(resourcesPath)] = build; }
        public static bool HasPrefab(string resourcesPath) { return prefabs.ContainsKey(NormalizePath(resourcesPath)); }

        internal static string NormalizePath(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        public static GameObject LoadPrefab(string resourcesPath)
        {
            string key = NormalizePath(resourcesPath);
            if (prefabCache.TryGetValue(key, out GameObject cached) && !cached.destroyed) return cached;
            if (!prefabs.TryGetValue(key, out Func<GameObject> build)) return null;
            GameObject go;
            buildingAssets++;
            try { go = build(); }
            finally { buildingAssets--; }
            if (go == null) return null;
            MarkAsset(go);
            prefabCache[key] = go;
            return go;
        }

        public static GameObject MakeAsset(Func<GameObject> build)
        {
            GameObject go;
            buildingAssets++;
            try { go = build(); }
            finally { buildingAssets--; }
            if (go != null) MarkAsset(go);
            return go;
        }

        // ---- reset ----

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.transformRef.parentRef != null) continue;
                try { DestroyGameObject(go); }
                catch (Exception e) { Debug.LogException(e); }
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            pendingSceneLoads.Clear();
            prefabCache.Clear();
            foreach (IFramePoll p in polls) (p as IDisposable)?.Dispose();
            polls.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            CurrentScene = "";
            IsQuitRequested = false;
            LastOpenedUrl = null;
            deferActivation = 0;
            buildingAssets = 0;
            Application.ResetState();
            PlayerPrefs.ClearCache();
            Input.ResetState();
            Screen.ResetState();
            AssetBundle.UnloadAllAssetBundles(true);
            Resources.ClearCache();
        }

        public static void ClearRegistrations()
        {
            scenes.Clear();
            prefabs.Clear();
            prefabCache.Clear();
            ResourceFolders.Clear();
        }
    }
}
