// Engine stand-in: UnityEngine.Transform and RectTransform (hierarchy, local/world TRS, find-or-create, simple rect model); no Unity code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal bool scripted; // a script has put children here: GetChild past the end throws, as in Unity
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Vector3? eulerHint;

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set { lr = value; eulerHint = null; } }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles
        {
            get => eulerHint ?? lr.eulerAngles;
            set { lr = Quaternion.Euler(value); eulerHint = value; }
        }
        public Vector3 position
        {
            get => parentField == null ? lp : parentField.TransformPoint(lp);
            set => lp = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? lr : parentField.rotation * lr;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies local scales component by component up the chain and ignores rotation; Unity
        /// derives it from the world matrix, so a rotated parent with non-uniform scale gives a
        /// different result.
        /// </summary>
        public Vector3 lossyScale => parentField == null ? ls : Vector3.Scale(parentField.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return parentField == null ? v : parentField.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentField == null ? p : parentField.InverseTransformPoint(p);
            v = Quaternion.Inverse(lr) * (v - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void Rotate(Vector3 eulers) => localRotation = lr * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get => parentField; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentRaw(p, worldPositionStays);
            if (p != null) p.scripted = true;
            Engine.Refresh(gameObject);
        }

        internal void SetParentRaw(Transform p, bool worldStays)
        {
            if (p == parentField && (p != null || gameObject.sceneImpl != null)) return;
            for (Transform t = p; t != null; t = t.parentField) if (t == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SceneManagement.SceneImpl scene = root.gameObject.sceneImpl;
            if (parentField != null) parentField.children.Remove(this);
            else scene?.roots.Remove(gameObject);
            parentField = p;
            if (p == null)
            {
                gameObject.sceneImpl = scene;
                scene?.roots.Add(gameObject);
            }
            else
            {
                gameObject.sceneImpl = null;
                p.children.Add(this);
            }
            if (worldStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
        }

        public int GetSiblingIndex() => parentField != null ? parentField.children.IndexOf(this) : gameObject.sceneImpl?.roots.IndexOf(gameObject) ?? 0;
        public void SetSiblingIndex(int index)
        {
            if (parentField == null)
            {
                var roots = gameObject.sceneImpl?.roots;
                if (roots == null) return;
                roots.Remove(gameObject);
                roots.Insert(Math.Clamp(index, 0, roots.Count), gameObject);
                return;
            }
            List<Transform> list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public Transform GetChild(int index)
        {
            // Unless a script has parented objects here, an index past the end does not throw:
            // empty children named GameObject are made until it exists, whereas Unity throws for
            // any out-of-range index.
            if (index < 0 || scripted && index >= children.Count) throw new UnityException("Transform child out of bounds");
            while (children.Count <= index)
            {
                var go = new GameObject("GameObject", true);
                go.transform.SetParentRaw(this, false);
            }
            return children[index];
        }

        // Unity's Find by path (inactive children included); a missing part is made here, as the scene would have held it.
        public Transform Find(string n)
        {
            if (n.StartsWith("/")) return GameObject.Find(n).transform;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.FindChildNamed(part, false);
                // Unity's Find would return null at this point.
                if (next == null)
                {
                    var go = new GameObject(part, true);
                    go.transform.SetParentRaw(t, false);
                    next = go.transform;
                    Engine.Refresh(go);
                }
                t = next;
            }
            return t;
        }
        internal Transform FindChildNamed(string n, bool activeOnly)
        {
            foreach (Transform c in children)
                if (c.gameObject.name == n && !c.destroyed && (!activeOnly || c.gameObject.activeSelfField)) return c;
            return null;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyFrom(Transform s)
        {
            lp = s.lp; lr = s.lr; ls = s.ls; eulerHint = s.eulerHint;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        internal RectTransform() { }

        Vector2 ParentSize => parentField is RectTransform pr ? pr.rect.size : new Vector2(Screen.width, Screen.height);
        Vector2 AnchorSpan => Vector2.Scale(ParentSize, anchorMax - anchorMin);
        Vector2 AnchorRef
        {
            get
            {
                if (!(parentField is RectTransform pr)) return Vector2.zero;
                Rect r = pr.rect;
                Vector2 a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
                return r.min + Vector2.Scale(r.size, a);
            }
        }
        public Rect rect
        {
            get
            {
                Vector2 s = sizeDelta + AnchorSpan;
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorRef;
            set { Vector2 v = value + AnchorRef; localPosition = new Vector3(v.x, v.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            var r = (RectTransform)s;
            anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta;
        }
    }
}
