// Stand-in for SteamManager, the helper script that Steamworks.NET users copy into their project (global
// namespace): it starts Steam, so it is initialized once SteamAPI.Init has succeeded.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => Steamworks.SteamAPI.Initialized;
}
