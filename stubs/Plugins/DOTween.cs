// Stand-in for DOTween (DG.Tweening): the tween shortcuts the project calls, advanced every frame by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Every shortcut builds a Tweener through Tweener.To, which reads the start value once and
    /// registers the tween with DOTweenRunner. The runner is created on the first Add and kept
    /// across scene loads. Each frame it steps every live tween by Time.deltaTime and then drops
    /// the killed ones. DOTween.Kill, DOKill and DORewind find tweens by reference equality with
    /// their target and return how many they touched.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// This stub offers only five of DOTween's eases.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, OutCubic, OutBounce }

    public class Tweener
    {
        internal object target;
        internal float duration, elapsed;
        internal bool paused, killed;
        Ease ease = Ease.OutQuad;
        TweenCallback onComplete, onKill;
        internal Action<float> apply;
        internal Action flip;

        public Tweener From() { flip(); Apply(); return this; }
        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tweener OnKill(TweenCallback action) { onKill = action; return this; }

        internal void Apply() => apply(Evaluate(ease, duration <= 0 ? 1 : Math.Min(elapsed / duration, 1)));

        internal void Step(float dt)
        {
            if (killed || paused) return;
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            elapsed += dt;
            Apply();
            if (elapsed >= duration) { onComplete?.Invoke(); Kill(); }
        }

        internal void Kill()
        {
            if (killed) return;
            killed = true;
            onKill?.Invoke();
        }

        internal void Rewind() { elapsed = 0; Apply(); paused = true; }

        static float Evaluate(Ease e, float k)
        {
            switch (e)
            {
                case Ease.Linear: return k;
                case Ease.InQuad: return k * k;
                case Ease.OutQuad: return k * (2 - k);
                case Ease.OutCubic: return 1 - (1 - k) * (1 - k) * (1 - k);
                default:
                    if (k < 1 / 2.75f) return 7.5625f * k * k;
                    if (k < 2 / 2.75f) { k -= 1.5f / 2.75f; return 7.5625f * k * k + 0.75f; }
                    if (k < 2.5f / 2.75f) { k -= 2.25f / 2.75f; return 7.5625f * k * k + 0.9375f; }
                    k -= 2.625f / 2.75f; return 7.5625f * k * k + 0.984375f;
            }
        }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = get();
            var t = new Tweener { target = target, duration = duration };
            t.apply = k => set(lerp(start, end, k));
            t.flip = () => (start, end) = (end, start);
            DOTweenRunner.Add(t);
            return t;
        }
    }

    public static class DOTween
    {
        public static int Kill(object target) => DOTweenRunner.ForTarget(target, t => t.Kill());
    }

    public static class ShortcutExtensions
    {
        static float F(float a, float b, float k) => a + (b - a) * k;
        static Vector2 V2(Vector2 a, Vector2 b, float k) => a + (b - a) * k;
        static Vector3 V3(Vector3 a, Vector3 b, float k) => a + (b - a) * k;

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Tweener.To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, V3);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Tweener.To(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration, F);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Tweener.To(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration, F);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            Tweener.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, V2);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) =>
            Tweener.To(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration, F);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            Tweener.To(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue, duration, F);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration) =>
            Tweener.To(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, V2);

        public static Tweener DOFade(this Image t, float endValue, float duration) =>
            Tweener.To(t, () => t.color.a, a => { var c = t.color; c.a = a; t.color = c; }, endValue, duration, F);

        public static int DOKill(this Component target) => DOTweenRunner.ForTarget(target, t => t.Kill());

        public static int DORewind(this Component target) => DOTweenRunner.ForTarget(target, t => t.Rewind());
    }

    class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner instance;
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener t)
        {
            if (instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenRunner>();
            }
            tweens.Add(t);
        }

        internal static int ForTarget(object target, Action<Tweener> action)
        {
            var found = tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));
            found.ForEach(action);
            return found.Count;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray()) t.Step(Time.deltaTime);
            tweens.RemoveAll(t => t.killed);
        }
    }
}
