// Stand-in for SteamManager, the helper script that Steamworks.NET users copy into their project (global
// namespace): it would start Steam; with no Steam client here it never is initialized.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
