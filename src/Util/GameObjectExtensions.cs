/*
 * GameObject helpers for two jobs. ParentList and FullPath build a slash-separated hierarchy path.
 * The other two destroy or deactivate an object together with its LOD-group parent. ParentList
 * walks transform.parent up to the root with the nearest parent first, and FullPath reverses that
 * into root-first order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Util
{
	public static class GameObjectExtensions
	{
		public static string FullPath(this GameObject go)
		{
			var parents = go.ParentList();
			
			// Example: C under A/B gives parents [B, A], reversed to "/A/B", then "/C" is
			// appended, so the result is "/A/B/C".
			return string.Join("", parents.Reverse().Select(p=> "/"+ p.name).ToArray()) + "/" + go.name;
		}

		public static Transform[] ParentList(this GameObject go)
		{
			var l = new List<Transform>(50);

			for (var p = go.transform.parent; p != null; p = p.parent)
			{
				l.Add(p);
			}

			return l.ToArray();
		}

		public static void DestroyGameObjectAndLodGroup(this GameObject go)
		{
			// When the direct parent has an LODGroup, the whole parent is destroyed, which takes
			// this object and every sibling with it.
			if (go.transform.parent != null && go.transform.parent.GetComponent<LODGroup>())
			{
				UnityEngine.Object.Destroy(go.transform.parent.gameObject);
			}
			else
			{
				UnityEngine.Object.Destroy(go);
			}
		}

		public static void DisableGameObjectAndLodGroup(this GameObject go)
		{
			// Same parent rule as for destroying: with an LODGroup parent, the parent is
			// deactivated instead, which hides all of its children.
			if (go.transform.parent != null && go.transform.parent.GetComponent<LODGroup>())
			{
				go.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				go.SetActive(false);
			}
		}
	}
}
