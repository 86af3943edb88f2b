/*
 * Destroys a Unity object with deferred Destroy in play mode, and with DestroyImmediate outside
 * it.
 */
using UnityEngine;

namespace Util
{
	public static class UnityDestroyer
	{
		public static void Destory(UnityEngine.Object unityObject)
		{
			if (Application.isPlaying)
			{
				UnityEngine.Object.Destroy(unityObject);
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(unityObject);
			}
		}
	}
}
