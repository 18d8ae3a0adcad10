// Engine stand-in: UnityEngine's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, AsyncOperation...); no Unity code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Here an operation counts as done at once unless doneCheck is set; in Unity isDone
        /// follows the engine's real progress.
        /// </summary>
        internal Func<bool> doneCheck = () => true;
        bool finished;
        public bool isDone => finished || (finished = doneCheck());
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        bool waiting;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop() => done = true;

        bool Ready(Engine.Phase phase)
        {
            bool nextFrame = Time.frameCount > waitFrame;
            switch (wait)
            {
                case WaitForEndOfFrame _: return phase == Engine.Phase.EndOfFrame && Time.frameCount >= waitFrame;
                case WaitForSeconds _: return phase == Engine.Phase.Update && nextFrame && Time.time >= waitUntil - 1e-4f;
                case AsyncOperation op: return phase == Engine.Phase.Update && nextFrame && op.isDone;
                case Coroutine co: return phase == Engine.Phase.Update && co.done;
                default: return phase == Engine.Phase.Update && nextFrame;
            }
        }

        internal void Tick(Engine.Phase phase)
        {
            while (!done)
            {
                if (waiting && !Ready(phase)) return;
                waiting = false;
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { stack.Push(nested); continue; }
                wait = cur;
                waiting = true;
                bool inFrame = Engine.endedFrame < Time.frameCount;
                waitFrame = Time.frameCount;
                if (cur is WaitForEndOfFrame && !(inFrame && phase != Engine.Phase.EndOfFrame)) waitFrame++;
                if (cur is WaitForSeconds w) waitUntil = Time.time + w.seconds;
            }
        }
    }
}
