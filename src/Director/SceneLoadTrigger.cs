/*
 * Trigger volume that asks SceneLoader to load and then unload the listed scenes when a collider
 * tagged Player enters. When selected, it draws its box colliders as translucent yellow cubes.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Director
{
	public class SceneLoadTrigger : MonoBehaviour
	{
		public List<string> ScenesToLoad;
		public List<string> ScenesToUnload;

		void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				foreach (var s in ScenesToLoad)
				{
					SceneLoader.Instance.LoadScene(s);
				}
				foreach (var s in ScenesToUnload)
				{
					SceneLoader.Instance.UnloadScene(s);
				}
			}
		}

		public void OnDrawGizmosSelected()
		{
			var boxColliders = GetComponents<BoxCollider>();
			if (boxColliders != null)
			{
				foreach (var boxCollider in boxColliders)
				{
					Matrix4x4 temp = Gizmos.matrix;
					// Cubes are drawn in the object's local space, and the previous gizmo matrix
					// is restored after each one.
					Gizmos.matrix = transform.localToWorldMatrix;
					Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
					Gizmos.DrawCube(boxCollider.center, boxCollider.size);
					Gizmos.matrix = temp;
				}
			}
		}
	}
}
