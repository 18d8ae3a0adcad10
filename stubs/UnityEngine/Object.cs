// Engine stand-in: UnityEngine.Object (fake null, Destroy, Instantiate with deep clone); no Unity code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = "";
        static int nextId;
        readonly int instanceId = ++nextId;

        public string name
        {
            get => this is Component c ? c.gameObject.objName : objName;
            set { if (this is Component c) c.gameObject.objName = value ?? ""; else objName = value ?? ""; }
        }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroy.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            Transform root = go.transform.root;
            if (root.gameObject.sceneImpl == null) return;
            root.gameObject.sceneImpl.roots.Remove(root.gameObject);
            Engine.dontDestroyScene.roots.Add(root.gameObject);
            root.gameObject.sceneImpl = Engine.dontDestroyScene;
        }

        // Instantiate: a deep copy of the hierarchy; references into it are remapped to the copy.
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // The copy comes from MemberwiseClone, so its lists, arrays and other reference
                // fields are the original's own objects. Unity's Instantiate of an asset such as a
                // ScriptableObject copies its serialized data into independent lists and arrays.
                Object copy = original.CloneAsset();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            Transform t = clone.transform, st = srcGo.transform;
            if (parent != null) { t.SetParentRaw(parent, false); parent.scripted = true; }
            else
            {
                t.localPosition = st.position;
                t.localRotation = st.rotation;
                clone.sceneImpl = Engine.ActiveScene();
                clone.sceneImpl?.roots.Add(clone);
            }
            Engine.Refresh(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.activeSelfField = src.activeSelfField;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabledField = b.enabledField;
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentField = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> cloneFields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) { string a = t.Assembly.GetName().Name; return a == "UnityEngine" || a == "Plugins"; }

        static FieldInfo[] FieldsToCopy(Type type)
        {
            if (cloneFields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField))) list.Add(f);
                }
            return cloneFields[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsToCopy(src.GetType()))
            {
                object v = f.GetValue(src);
                object fresh = f.GetValue(dst);
                f.SetValue(dst, CopyValue(v, fresh, f.FieldType, map, 0));
            }
        }

        static object CopyValue(object v, object fresh, Type ft, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || ft.IsPrimitive || ft.IsEnum || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            // An event field takes the clone's own freshly built event, or the original's very
            // object if the clone has none, so listeners are either all lost or shared. Unity's
            // Instantiate copies the persistent listeners and drops only those added at runtime.
            if (v is Events.UnityEventBase) return fresh ?? v;
            if (depth > 8) return v;
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), null, arr.GetType().GetElementType(), map, depth + 1), i);
                return na;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                Type et = vt.GetGenericArguments()[0];
                foreach (object e in (IList)v) nl.Add(CopyValue(e, null, et, map, depth + 1));
                return nl;
            }
            if (vt.IsValueType) return v;
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(Type.EmptyTypes) != null && !(v is IDictionary))
            {
                object n = Activator.CreateInstance(vt);
                foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, CopyValue(f.GetValue(v), null, f.FieldType, map, depth + 1));
                return n;
            }
            // A dictionary, or an object whose class lacks [Serializable], keeps the clone's
            // initializer value, or the original's object when that value is null. Unity
            // serializes neither, so its clone holds only what the initializer made, null if none.
            return fresh ?? v;
        }
    }
}
