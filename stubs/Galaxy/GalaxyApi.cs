// Stand-in for the GOG Galaxy SDK's C# API (GOG sp. z o.o.): Init works in-process; a Galaxy client runs only when
// the host or a test says so (GalaxyInstance.ClientRunning, false by default): then ProcessData signs in and tells the
// auth listeners, else it tells them that the connection failed. Overlay changes that the client raises
// (PostOverlayVisibility) reach the overlay listeners in ProcessData. Achievements are kept in memory only. Nothing
// throws after Shutdown (the game shuts down from a finalizer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galaxy.Api
{
    public enum ListenerType { OVERLAY_VISIBILITY_CHANGE, AUTH }

    public enum FailureReason { FAILURE_REASON_UNDEFINED, FAILURE_REASON_CONNECTION_FAILURE }

    public sealed class InitParams
    {
        public readonly string clientID, clientSecret;
        public InitParams(string clientID, string clientSecret) { this.clientID = clientID; this.clientSecret = clientSecret; }
    }

    public abstract class IGalaxyListener { }

    public abstract class GalaxyTypeAwareListenerOverlayVisibilityChange : IGalaxyListener
    {
        public static ListenerType GetListenerType() => ListenerType.OVERLAY_VISIBILITY_CHANGE;
    }

    public abstract class GalaxyTypeAwareListenerAuth : IGalaxyListener
    {
        public static ListenerType GetListenerType() => ListenerType.AUTH;
    }

    public abstract class IOverlayVisibilityChangeListener : GalaxyTypeAwareListenerOverlayVisibilityChange
    {
        public virtual void OnOverlayVisibilityChanged(bool overlayVisible) { }
    }

    public abstract class IAuthListener : GalaxyTypeAwareListenerAuth
    {
        public abstract void OnAuthSuccess();
        public abstract void OnAuthFailure(FailureReason failureReason);
        public abstract void OnAuthLost();
    }

    public sealed class IListenerRegistrar
    {
        readonly List<(ListenerType type, IGalaxyListener listener)> _listeners = new List<(ListenerType, IGalaxyListener)>();

        public void Register(ListenerType listenerType, IGalaxyListener listener) { lock (_listeners) _listeners.Add((listenerType, listener)); }
        public void Unregister(ListenerType listenerType, IGalaxyListener listener) { lock (_listeners) _listeners.Remove((listenerType, listener)); }
        internal T[] Of<T>(ListenerType type) { lock (_listeners) return _listeners.Where(l => l.type == type).Select(l => l.listener).OfType<T>().ToArray(); }
        internal void Clear() { lock (_listeners) _listeners.Clear(); }
    }

    public sealed class IUser
    {
        internal bool signInPending, signedIn;
        public void SignIn(bool requireOnline = false) => signInPending = true;
        public bool SignedIn() => signedIn;
    }

    public sealed class IStats
    {
        readonly HashSet<string> _achieved = new HashSet<string>();
        public void RequestUserStatsAndAchievements() { }
        public void SetAchievement(string name) { lock (_achieved) _achieved.Add(name); }
        public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime) { lock (_achieved) unlocked = _achieved.Contains(name); }
        public void StoreStatsAndAchievements() { }
    }

    public static class GalaxyInstance
    {
        public class Error : Exception
        {
            public Error(string message) : base(message) { }
        }

        static readonly IListenerRegistrar _registrar = new IListenerRegistrar();
        static IUser _user = new IUser();
        static IStats _stats = new IStats();
        static bool _initialized;
        static readonly List<bool> _overlay = new List<bool>();
        static GalaxyInstance() => UnityEngine.Engine.Resetting += () => { ClientRunning = false; Shutdown(false); };

        /// <summary>Whether a Galaxy client is running (the host's or a test's state).</summary>
        public static bool ClientRunning { get; set; }

        /// <summary>Raises an overlay change from the client (the host's or a test's event); ProcessData delivers it.</summary>
        public static void PostOverlayVisibility(bool visible) { lock (_overlay) _overlay.Add(visible); }

        public static void Init(InitParams initParams)
        {
            if (initParams == null) throw new Error("InitParams are required");
            _initialized = true;
        }

        public static IListenerRegistrar ListenerRegistrar() => _registrar;
        public static IUser User() => _user;
        public static IStats Stats() => _stats;

        public static void ProcessData()
        {
            if (!_initialized) return;
            bool[] overlay;
            lock (_overlay) { overlay = _overlay.ToArray(); _overlay.Clear(); }
            foreach (var visible in overlay)
                foreach (var listener in _registrar.Of<IOverlayVisibilityChangeListener>(ListenerType.OVERLAY_VISIBILITY_CHANGE)) listener.OnOverlayVisibilityChanged(visible);
            if (!_user.signInPending) return;
            _user.signInPending = false;
            _user.signedIn = ClientRunning;
            foreach (var listener in _registrar.Of<IAuthListener>(ListenerType.AUTH))
                if (ClientRunning) listener.OnAuthSuccess(); else listener.OnAuthFailure(FailureReason.FAILURE_REASON_CONNECTION_FAILURE);
        }

        public static void Shutdown(bool unloadModule)
        {
            _initialized = false;
            _registrar.Clear();
            lock (_overlay) _overlay.Clear();
            _user = new IUser();
            _stats = new IStats();
        }
    }
}
