// Stand-in for Steamworks.NET (Riley Labrecque, over Valve's Steamworks SDK): a Steam client runs only when the host
// or a test says so (SteamAPI.ClientRunning, false by default), else SteamAPI.Init fails; callbacks that the client
// raises (SteamAPI.Post) reach the registered Callback<T>s in RunCallbacks, and a Callback<T> that is garbage
// collected is unregistered, as in Steamworks.NET; achievements are kept in memory only: StoreStats reaches no server.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly List<Action> _posted = new List<Action>();
        static SteamAPI() => Engine.Resetting += () => { ClientRunning = Initialized = false; lock (_posted) _posted.Clear(); };

        /// <summary>Whether a Steam client is running (the host's or a test's state).</summary>
        public static bool ClientRunning { get; set; }
        internal static bool Initialized { get; private set; }

        public static bool Init() => Initialized = ClientRunning;
        public static void Shutdown() => Initialized = false;

        /// <summary>Raises a callback from the client (the host's or a test's event); RunCallbacks delivers it.</summary>
        public static void Post<T>(T callback) { lock (_posted) _posted.Add(() => Callback<T>.Dispatch(callback)); }

        public static void RunCallbacks()
        {
            Action[] posted;
            lock (_posted) { posted = _posted.ToArray(); _posted.Clear(); }
            if (Initialized) foreach (var dispatch in posted) dispatch();
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static readonly CSteamID Nil = new CSteamID(0);
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t { m_SteamAPICall = ulong.MaxValue };
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => CSteamID.Nil;
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> _achieved = new HashSet<string>();
        static SteamUserStats() => Engine.Resetting += () => { lock (_achieved) _achieved.Clear(); };

        public static SteamAPICall_t RequestUserStats(CSteamID steamIDUser) => SteamAPICall_t.Invalid;

        public static bool SetAchievement(string pchName) { lock (_achieved) _achieved.Add(pchName); return true; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { lock (_achieved) pbAchieved = _achieved.Contains(pchName); return true; }
        public static bool StoreStats() => false;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<WeakReference<Callback<T>>> _registered = new List<WeakReference<Callback<T>>>();
        readonly DispatchDelegate _func;

        Callback(DispatchDelegate func) { _func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            lock (_registered) _registered.Add(new WeakReference<Callback<T>>(callback));
            return callback;
        }

        internal static void Dispatch(T param)
        {
            var live = new List<Callback<T>>();
            lock (_registered) foreach (var r in _registered) if (r.TryGetTarget(out var c)) live.Add(c);
            foreach (var c in live) c._func(param);
        }
    }
}
