// Stand-in for the Fabric audio middleware (Tazman-Audio): EventManager takes posted events and keeps which events
// play on which object, with their volume, pitch and pause state; nothing is heard. Events have no length here, so
// a played event stays in Playing until it is stopped or its object is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlaySound, StopSound, PauseSound, UnpauseSound, SetVolume, SetPitch, UnloadBank }

    public enum Result { Success, Failure }

    public sealed class Event
    {
        public readonly string EventName;
        public readonly EventAction EventAction;
        public readonly object Parameter;
        public readonly GameObject parentGameObject;
        public readonly Result Result;
        internal Event(string eventName, EventAction action, object parameter, GameObject parentGameObject, Result result)
        {
            EventName = eventName; EventAction = action; Parameter = parameter; this.parentGameObject = parentGameObject; Result = result;
        }
        public override string ToString() => $"{EventAction} {EventName} on {(ReferenceEquals(parentGameObject, null) ? "(none)" : parentGameObject.name)}: {Result}";
    }

    public sealed class PlayingEvent
    {
        public string Name { get; }
        public GameObject GameObject { get; }
        public float Volume { get; internal set; }
        public float Pitch { get; internal set; }
        public bool Paused { get; internal set; }
        internal PlayingEvent(string name, GameObject gameObject) { Name = name; GameObject = gameObject; }
        public override string ToString() => $"{Name} on {(ReferenceEquals(GameObject, null) ? "(none)" : GameObject.name)} vol {Volume} pitch {Pitch}{(Paused ? " paused" : "")}";
    }

    public sealed class EventManager
    {
        const int PostedKept = 1000;
        static EventManager _instance;
        readonly List<PlayingEvent> _playing = new List<PlayingEvent>();
        readonly List<Event> _posted = new List<Event>();
        readonly Dictionary<string, float> _volume = new Dictionary<string, float>(), _pitch = new Dictionary<string, float>();

        static EventManager() => Engine.Resetting += Reset;

        public static EventManager Instance => _instance ??= new EventManager();

        public IReadOnlyList<PlayingEvent> Playing { get { Prune(); return _playing.ToArray(); } }
        public IReadOnlyList<Event> Posted => _posted.ToArray();

        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            Prune();
            var ok = !string.IsNullOrEmpty(eventName) && !IsDestroyed(parentGameObject) && Apply(eventName, eventAction, parameter, parentGameObject);
            _posted.Add(new Event(eventName, eventAction, parameter, parentGameObject, ok ? Result.Success : Result.Failure));
            if (_posted.Count > PostedKept) _posted.RemoveAt(0);
            return ok;
        }

        public static void Reset() => _instance = null;

        bool Apply(string name, EventAction action, object parameter, GameObject go)
        {
            var targets = _playing.Where(p => p.Name == name && (go == null || ReferenceEquals(p.GameObject, go))).ToList();
            switch (action)
            {
                case EventAction.PlaySound:
                    var entry = _playing.FirstOrDefault(p => p.Name == name && ReferenceEquals(p.GameObject, go));
                    if (entry == null) _playing.Add(entry = new PlayingEvent(name, go));
                    entry.Volume = _volume.TryGetValue(name, out var v) ? v : 1f;
                    entry.Pitch = _pitch.TryGetValue(name, out var p) ? p : 1f;
                    entry.Paused = false;
                    return true;
                case EventAction.StopSound:
                    foreach (var t in targets) _playing.Remove(t);
                    return targets.Count > 0;
                case EventAction.PauseSound:
                    foreach (var t in targets) t.Paused = true;
                    return targets.Count > 0;
                case EventAction.UnpauseSound:
                    foreach (var t in targets) t.Paused = false;
                    return targets.Count > 0;
                case EventAction.SetVolume:
                case EventAction.SetPitch:
                    if (!(parameter is IConvertible c)) return false;
                    var value = Convert.ToSingle(c);
                    (action == EventAction.SetVolume ? _volume : _pitch)[name] = value;
                    foreach (var t in targets) { if (action == EventAction.SetVolume) t.Volume = value; else t.Pitch = value; }
                    return true;
                case EventAction.UnloadBank:
                    return true;
                default:
                    return false;
            }
        }

        static bool IsDestroyed(GameObject go) => !ReferenceEquals(go, null) && go == null;

        void Prune() => _playing.RemoveAll(p => IsDestroyed(p.GameObject));
    }
}
