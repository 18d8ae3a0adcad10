// Engine stand-in: the engine's core loop (lifecycle messages, frame order, deferred destroy, scene loading); no Unity code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal enum Phase { Start, Update, EndOfFrame }
        internal class Invocation { public MonoBehaviour owner; public MethodInfo method; public float at, rate; }

        internal static long creationCounter;
        internal static List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<SceneImpl> scenes = new List<SceneImpl>();
        internal static SceneImpl dontDestroyScene = new SceneImpl("DontDestroyOnLoad", -1) { loaded = true };
        internal static SceneImpl activeScene;
        internal static List<(string name, Action build)> registry = new List<(string, Action)>();
        internal static List<Action> pendingLoads = new List<Action>();
        internal static int endedFrame;
        internal static List<Func<bool>> tickers = new List<Func<bool>>();

        internal static SceneImpl ActiveScene()
        {
            if (activeScene == null || !activeScene.loaded)
            {
                activeScene = scenes.FirstOrDefault(s => s.loaded);
                if (activeScene == null) { activeScene = new SceneImpl("Untitled", -1) { loaded = true }; scenes.Add(activeScene); }
            }
            return activeScene;
        }
        internal static IEnumerable<SceneImpl> LoadedScenes()
        {
            foreach (SceneImpl s in scenes.ToArray()) if (s.loaded) yield return s;
            yield return dontDestroyScene;
        }

        static bool Live(GameObject go)
        {
            SceneImpl s = go.transform.root.gameObject.sceneImpl;
            return s != null && s.loaded && !s.building && !go.destroyed;
        }

        // Brings the lifecycle state of every behaviour in the subtree in line with its activation.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) if (c is Behaviour b) Activate(b);
            foreach (Transform ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        internal static void Activate(Behaviour b)
        {
            if (b.destroyed) return;
            GameObject go = b.gameObject;
            bool act = Live(go) && go.activeInHierarchy;
            if (act && !b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake");
                if (b.destroyed) return;
                act = Live(go) && go.activeInHierarchy;
            }
            bool on = act && b.enabledField;
            if (on && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
            else if (!on && b.onEnabled)
            {
                b.onEnabled = false;
                if (!act) foreach (Coroutine c in coroutines) if (c.owner == b) c.Stop();
                Send(b, "OnDisable");
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (name == "OnApplicationPause" ? 1 : 0));
            return messages[(type, name)] = m;
        }
        internal static bool Has(Behaviour b, string name) => Message(b.GetType(), name) != null;
        internal static void Send(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) return;
            Guard(() => m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null));
        }
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                Transform t = go.transform;
                if (t.parentField != null) t.parentField.children.Remove(t);
                else go.sceneImpl?.roots.Remove(go);
                t.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component comp) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            if (c is Behaviour b)
            {
                if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == c) co.Stop();
            invokes.RemoveAll(i => i.owner == c);
        }

        // One frame: input (by the host), Start, Update, coroutines, LateUpdate, end of frame, destroys and loads.
        internal static void Frame(Action input)
        {
            Time.Advance();
            Input.NewFrame();
            input?.Invoke();
            foreach (Func<bool> t in tickers.ToArray()) if (!t()) tickers.Remove(t);
            // No FixedUpdate is ever sent in this stub, unlike Unity, which calls it on its fixed
            // timestep.
            foreach (Behaviour b in behaviours.ToArray())
                if (b.onEnabled && !b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (Behaviour b in behaviours.ToArray())
                if (b.onEnabled && b.started && !b.destroyed) Send(b, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time + 1e-5f || !invokes.Contains(i)) continue;
                i.at += Math.Max(i.rate, Time.deltaTime);
                if (i.owner && i.owner.isActiveAndEnabled) Guard(() => i.method.Invoke(i.owner, BindingFlags.DoNotWrapExceptions, null, null, null));
            }
            RunCoroutines(Phase.Update);
            foreach (Behaviour b in behaviours.ToArray())
                if (b.onEnabled && b.started && !b.destroyed) Send(b, "LateUpdate");
            RunCoroutines(Phase.EndOfFrame);
            endedFrame = Time.frameCount;
            EndOfFrame();
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                c.Tick(phase);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Destroys asked for while a scene loads (in Awake) take effect before the next frame, so those objects get no Start.
        internal static void EndOfFrame()
        {
            while (true)
            {
                var due = pendingDestroy.Where(p => p.at <= Time.time + 1e-5f).ToList();
                pendingDestroy.RemoveAll(p => p.at <= Time.time + 1e-5f);
                foreach (var p in due) DestroyNow(p.obj);
                if (pendingLoads.Count == 0) return;
                Action a = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                a();
            }
        }

        internal static void LoadScene(int index, bool additive) => LoadScene(registry[index].name, index, registry[index].build, additive);
        internal static SceneImpl LoadScene(string name, int index, Action build, bool additive)
        {
            if (!additive)
            {
                foreach (SceneImpl s in scenes.ToArray())
                {
                    foreach (GameObject r in s.roots.ToArray()) DestroyNow(r);
                    s.loaded = false;
                }
                scenes.Clear();
            }
            var scene = new SceneImpl(name, index) { loaded = true, building = true };
            scenes.Add(scene);
            SceneImpl prevActive = activeScene;
            activeScene = scene;
            try { if (build != null) Guard(build); }
            finally
            {
                scene.building = false;
                activeScene = additive ? prevActive : scene;
            }
            var all = new List<Behaviour>();
            void Walk(GameObject g)
            {
                foreach (Component c in g.components) if (c is Behaviour b) all.Add(b);
                foreach (Transform ch in g.transform.children) Walk(ch.gameObject);
            }
            foreach (GameObject r in scene.roots.ToArray()) Walk(r);
            foreach (Behaviour b in all.OrderBy(b => b.order)) Activate(b);
            return scene;
        }

        internal static void Reset()
        {
            foreach (SceneImpl s in LoadedScenes().ToArray())
                foreach (GameObject r in s.roots.ToArray()) DestroyNow(r);
            pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); behaviours.Clear();
            scenes.Clear(); registry.Clear(); pendingLoads.Clear(); tickers.Clear();
            dontDestroyScene = new SceneImpl("DontDestroyOnLoad", -1) { loaded = true };
            activeScene = null;
        }
    }
}
