/*
 * Exposes a fixed version string to the rest of the game.
 */
using System;
using UnityEngine;

namespace Build
{
	public static class GameVersion
    {
	    public static string Version { get { return "1.4.1486"; } }
    }
}
