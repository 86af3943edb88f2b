// Stand-in for Unity's coroutine types (Unity engine): Coroutine, the yield instructions and AsyncOperation.
// A coroutine keeps a stack of iterators; the frame loop resumes it in the phase its yield asks for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        readonly IEnumerator _root;
        internal string methodName;
        object _wait;
        float _resumeAt;
        public bool done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _root = routine; _stack.Push(routine); }
        internal bool Runs(IEnumerator routine) => ReferenceEquals(_root, routine);
        internal void Stop() { done = true; _owner.coroutines.Remove(this); }

        bool Ready(Engine.Phase phase)
        {
            switch (_wait)
            {
                case null: return phase == Engine.Phase.Update || phase == Engine.Phase.Now;
                case WaitForEndOfFrame _: return phase == Engine.Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Engine.Phase.Fixed;
                case WaitForSeconds _: return phase == Engine.Phase.Update && Time.time >= _resumeAt;
                case AsyncOperation op: return phase == Engine.Phase.Update && op.isDone;
                case Coroutine c: return phase == Engine.Phase.Update && c.done;
                default: return phase == Engine.Phase.Update;
            }
        }

        internal void Step(Engine.Phase phase)
        {
            if (done || (phase != Engine.Phase.Now && !Ready(phase))) return;
            _wait = null;
            while (true)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                _wait = y as YieldInstruction;
                if (y is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Finish has already run is never called in this stub, whereas Unity
        /// calls a completed handler at once when it is registered on an operation that is already
        /// done.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; completed?.Invoke(this); }
    }
}
