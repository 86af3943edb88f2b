// Stand-in for Steamworks.NET (Riley Labrecque, over Valve's Steamworks SDK): there is no Steam client here, so
// SteamAPI.Init fails and nothing signs in; achievements are kept in memory only: StoreStats reaches no server
// and reports false.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init() => false;
        public static bool IsSteamRunning() => false;
        public static void RunCallbacks() { }
        public static void Shutdown() { }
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

        public static SteamAPICall_t RequestUserStats(CSteamID steamIDUser) => SteamAPICall_t.Invalid;
        public static bool RequestCurrentStats() => false;

        public static bool SetAchievement(string pchName) { _achieved.Add(pchName); return true; }
        public static bool ClearAchievement(string pchName) { _achieved.Remove(pchName); return true; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = _achieved.Contains(pchName); return true; }
        public static bool StoreStats() => false;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> _registered = new List<Callback<T>>();
        readonly DispatchDelegate _func;

        Callback(DispatchDelegate func) { _func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            lock (_registered) _registered.Add(callback);
            return callback;
        }

        public void Unregister() { lock (_registered) _registered.Remove(this); }
    }
}
