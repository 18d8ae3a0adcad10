// Engine stand-in: UnityEngine.GameObject (components, activation, find-or-create lookups, placeholders); no Unity code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal SceneImpl sceneImpl;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true)
        {
            sceneImpl = Engine.ActiveScene();
            sceneImpl?.roots.Add(this);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObjectField = this;
            this.components.Add(transform);
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parentField == null || transform.parentField.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            activeSelfField = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            // Asking for a missing concrete component adds one and returns it, unlike Unity, which
            // returns null. Only abstract or non-component types, or a destroyed object, give null
            // here.
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !destroyed) return AddComponent(type);
            return null;
        }
        internal Component FindComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)FindComponent(typeof(T));
            return component != null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        // Finding none of a concrete component type makes three children carrying one (the scene would have held them).
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            Component[] a = GetComponentsInChildren(typeof(T), includeInactive);
            if (a.Length == 0 && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !destroyed)
            {
                a = new Component[3];
                for (int i = 0; i < 3; i++) a[i] = transform.Find(typeof(T).Name + i).gameObject.AddComponent(typeof(T));
            }
            var r = new T[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i];
            return r;
        }
        internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeSelfField) return;
                foreach (Component c in g.components) if (type.IsInstanceOfType(c)) l.Add(c);
                foreach (Transform ch in g.transform.children.ToArray()) Walk(ch.gameObject);
            }
            if (includeInactive || activeInHierarchy) Walk(this);
            return l.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = AddComponentRaw(type);
            Placeholders.Fill(c);
            if (c is Behaviour b) Engine.Activate(b);
            return c;
        }
        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (SceneImpl s in Engine.LoadedScenes())
                foreach (GameObject r in s.roots.ToArray())
                {
                    GameObject hit = FindIn(r, parts, name.StartsWith("/"));
                    if (hit != null) return hit;
                }
            // Nothing found: make the missing objects (the scene would have held them).
            GameObject root = null;
            foreach (GameObject r in Engine.ActiveScene().roots)
                if (r.name == parts[0]) { root = r; break; }
            if (root == null) root = new GameObject(parts[0]);
            root.SetActive(true);
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
        }

        static GameObject FindIn(GameObject g, string[] parts, bool rootOnly)
        {
            if (!g.activeSelfField) return null;
            if (g.name == parts[0])
            {
                Transform t = g.transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChildNamed(parts[i], true);
                if (t != null) return t.gameObject;
            }
            if (rootOnly) return null;
            foreach (Transform ch in g.transform.children.ToArray())
            {
                GameObject hit = FindIn(ch.gameObject, parts, false);
                if (hit != null) return hit;
            }
            return null;
        }
    }

    // The placeholder rule: serialized engine-typed fields a scene or prefab would have set get blank stand-ins.
    internal static class Placeholders
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Inst | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly
                        || Player.EmptyFields.Contains(t.Name + "." + f.Name)) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(c);
                    if (ft.IsArray && Fits(ft.GetElementType()))
                    {
                        if (v != null && ((Array)v).Length > 0) continue;
                        Array a = Array.CreateInstance(ft.GetElementType(), 3);
                        for (int i = 0; i < 3; i++) a.SetValue(Make(ft.GetElementType(), f.Name + i, c), i);
                        f.SetValue(c, a);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Fits(ft.GetGenericArguments()[0]))
                    {
                        if (v != null && ((IList)v).Count > 0) continue;
                        var l = (IList)Activator.CreateInstance(ft);
                        for (int i = 0; i < 3; i++) l.Add(Make(ft.GetGenericArguments()[0], f.Name + i, c));
                        f.SetValue(c, l);
                    }
                    else if (Fits(ft) && (v == null || (v is Object o && !o)))
                        f.SetValue(c, Make(ft, f.Name, c));
                }
        }

        static bool Fits(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && Object.IsEngineType(t) && Make(t, null, null, true) != null;

        static object Make(Type t, string name, Component owner, bool probe = false)
        {
            if (t == typeof(GameObject)) return probe ? t : new GameObject(name, true);
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract) return null;
                if (probe) return t;
                GameObject child = new GameObject(name, true);
                child.transform.SetParentRaw(owner.transform, false);
                Engine.Refresh(child);
                return child.GetComponent(t);
            }
            if (t == typeof(Texture)) t = typeof(Texture2D);
            if (t.IsAbstract || t.GetConstructor(Inst, null, Type.EmptyTypes, null) == null) return null;
            if (probe) return t;
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }
}
