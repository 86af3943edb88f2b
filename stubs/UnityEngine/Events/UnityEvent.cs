// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent, whose listeners really
// run on Invoke. All listeners are runtime ones (there is no inspector wiring here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> _listeners = new List<Delegate>();
        object _owner;

        protected void Add(Delegate d) { if (d != null) _listeners.Add(d); }
        protected void Remove(Delegate d) { int i = _listeners.LastIndexOf(d); if (i >= 0) _listeners.RemoveAt(i); }
        protected IEnumerable<T> Listeners<T>() where T : Delegate { foreach (var d in _listeners.ToArray()) yield return (T)d; }

        public void RemoveAllListeners() => _listeners.Clear();
        public override string ToString() => base.ToString() + " " + GetType().FullName;

        // Instantiate copies a component's fields as they are, so a clone would share its original's event.
        // The component reads its events through Own, which gives a clone its own copy of the listeners.
        internal static T Own<T>(ref T e, object owner) where T : UnityEventBase, new()
        {
            if (e == null) e = new T();
            if (e._owner == null) e._owner = owner;
            else if (!ReferenceEquals(e._owner, owner))
            {
                var copy = new T { _owner = owner };
                copy._listeners.AddRange(e._listeners);
                e = copy;
            }
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (var l in Listeners<UnityAction>()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in Listeners<UnityAction<T0>>()) l(arg0); }
    }
}
