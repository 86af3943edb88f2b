// Stand-in for Thread Ninja (CielaSpike): StartCoroutineAsync runs a coroutine that starts on a worker thread;
// `yield return Ninja.JumpToUnity` moves it to the main thread (driven by the MonoBehaviour's own coroutine, so the
// engine's frame loop runs it) and `yield return Ninja.JumpBack` moves it back to a worker. On the worker, yields
// other than the two markers are ignored; on the main thread they are passed to the engine as usual.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Tasks = System.Threading.Tasks;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpBack = new Marker("JumpBack");
        public static readonly object JumpToUnity = new Marker("JumpToUnity");

        sealed class Marker
        {
            readonly string _name;
            public Marker(string name) { _name = name; }
            public override string ToString() => "Ninja." + _name;
        }
    }

    public enum TaskState { Init, Running, Done, Error }

    public sealed class Task : IEnumerator
    {
        readonly IEnumerator _routine;
        Tasks.Task<bool> _worker;
        bool _onWorker = true;
        object _current;

        public TaskState State { get; private set; } = TaskState.Init;
        public Exception Exception { get; private set; }
        public object Current => _current;

        internal Task(IEnumerator routine) { _routine = routine; }

        public bool MoveNext()
        {
            if (State == TaskState.Done || State == TaskState.Error) return false;
            State = TaskState.Running;
            _current = null;
            while (true)
            {
                if (_onWorker)
                {
                    _worker ??= Tasks.Task.Run(RunOnWorker);
                    if (!_worker.IsCompleted) return true;
                    var finished = _worker;
                    _worker = null;
                    if (finished.IsFaulted) Fail(finished.Exception.InnerException);
                    if (!finished.Result) return Finish();
                    _onWorker = false;
                    continue;
                }
                bool more;
                try { more = _routine.MoveNext(); }
                catch (Exception e) { Fail(e); throw; }
                if (!more) return Finish();
                var y = _routine.Current;
                if (y == Ninja.JumpBack) { _onWorker = true; continue; }
                if (y == Ninja.JumpToUnity) continue;
                _current = y;
                return true;
            }
        }

        public void Reset() => throw new NotSupportedException();

        bool RunOnWorker()
        {
            while (_routine.MoveNext())
                if (_routine.Current == Ninja.JumpToUnity) return true;
            return false;
        }

        bool Finish()
        {
            State = TaskState.Done;
            return false;
        }

        void Fail(Exception e)
        {
            State = TaskState.Error;
            Exception = e;
            ExceptionDispatchInfo.Capture(e).Throw();
        }
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) => behaviour.StartCoroutineAsync(routine, out _);

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
}
