// Engine stand-in: UnityEngine.AddressableAssets and ResourceManagement (handles over a few frames, blank assets per key,
// map scenes opened empty or from the host's registry); no Unity code.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class Operation
    {
        internal int frames, total;
        internal object result;
        internal AsyncOperationStatus status;
        internal bool valid = true;
        internal Func<bool> ready;
        internal List<Action> completed = new List<Action>(), destroyed = new List<Action>();

        internal Operation(int frames, Func<object> finish)
        {
            this.frames = total = frames;
            Engine.tickers.Add(() =>
            {
                if (this.frames > 0) this.frames--;
                if (this.frames > 0 || (ready != null && !ready())) return true;
                result = finish();
                status = AsyncOperationStatus.Succeeded;
                foreach (Action a in completed.ToArray()) Engine.Guard(a);
                return false;
            });
        }
        internal bool IsDone => status != AsyncOperationStatus.None;
        internal float Percent => IsDone ? 1 : total == 0 ? 0 : (float)(total - frames) / total;
        internal void OnCompleted(Action a) { if (IsDone) Engine.Guard(a); else completed.Add(a); }
        internal void Release()
        {
            if (!valid) return;
            valid = false;
            foreach (Action a in destroyed.ToArray()) Engine.Guard(a);
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }
        public bool IsDone => op.IsDone;
        public AsyncOperationStatus Status => op.status;
        public float PercentComplete => op.Percent;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !op.IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }
        public bool IsDone => op.IsDone;
        public AsyncOperationStatus Status => op.status;
        public TObject Result => op.result is TObject t ? t : default;
        public bool IsValid() => op != null && op.valid;
        public event Action<AsyncOperationHandle<TObject>> Completed { add { var h = this; op.OnCompleted(() => value(h)); } remove { } }
        public event Action<AsyncOperationHandle<TObject>> Destroyed { add { var h = this; op.destroyed.Add(() => value(h)); } remove { } }
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !op.IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance { }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        const int DownloadFrames = 5;
        static readonly HashSet<string> downloaded = new HashSet<string>();
        static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

        internal static void Reset() { downloaded.Clear(); assets.Clear(); }

        public static AsyncOperationHandle<object> InitializeAsync() => new AsyncOperationHandle<object>(new Operation(1, () => true));

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            string k = key.ToString();
            return new AsyncOperationHandle<long>(new Operation(1, () => downloaded.Contains(k) ? 0L : 1024L * 1024));
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            string k = key.ToString();
            return new AsyncOperationHandle(new Operation(downloaded.Contains(k) ? 1 : DownloadFrames, () => { downloaded.Add(k); return null; }));
        }

        static Object Asset(string key, Type t)
        {
            if (!assets.TryGetValue((key, t), out Object o) || !o) assets[(key, t)] = o = Resources.Blank(t, key);
            return o;
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) where TObject : Object
            => new AsyncOperationHandle<IList<TObject>>(new Operation(1, () =>
            {
                var t = (TObject)Asset(key.ToString(), typeof(TObject));
                callback?.Invoke(t);
                return new List<TObject> { t };
            }));

        // A map scene: the host's registered scene of that name if any, else an empty scene; loaded at the end of a frame.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            string k = key.ToString();
            SceneImpl loaded = null;
            Engine.pendingLoads.Add(() =>
            {
                int i = Engine.registry.FindIndex(r => r.name == k);
                loaded = Engine.LoadScene(k, i, i >= 0 ? Engine.registry[i].build : null, loadMode == LoadSceneMode.Additive);
            });
            var op = new Operation(1, () => new SceneInstance());
            op.ready = () => loaded != null;
            return new AsyncOperationHandle<SceneInstance>(op);
        }

        public static void Release(AsyncOperationHandle handle) => handle.op?.Release();
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.op?.Release();
    }
}
