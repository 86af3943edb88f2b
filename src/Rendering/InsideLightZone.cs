/*
 * Counts how many trigger zones the player is inside with a static counter, and IsInside reports
 * true while that count is positive or OverrideEditor is set. Each zone keeps its own flag, so
 * only its first enter increments the count and exit or disabling decrements only if the flag was
 * set. ResetLightZones clears the flags of all enabled zones and sets the count to zero.
 */
using System.Collections.Generic;
using Director;
using UnityEngine;

namespace Rendering
{
	[RequireComponent(typeof(BoxCollider))]
	public class InsideLightZone : MonoBehaviour
	{
		public static bool OverrideEditor;
		public static bool IsInside { get { return OverrideEditor || _indoorArea > 0; } }

		private static List<InsideLightZone> _activeInsideLightZones = new List<InsideLightZone>();
		private static int _indoorArea = 0;
		
		private bool _playerIsInside;

		public void OnEnable()
		{
			_activeInsideLightZones.Add(this);
		}

		public void OnDisable()
		{
			_activeInsideLightZones.Remove(this);
			HandlePlayerExit();
		}

		private void HandlePlayerExit()
		{
			if (_playerIsInside)
			{
				_playerIsInside = false;
				_indoorArea--;
				Manuscriptor.InsideAreaCountChange(_indoorArea, false, 3f);
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				if (!_playerIsInside)
				{
					_indoorArea++;
					_playerIsInside = true;
				}

				// Reported on every player trigger enter, even when the flag was already set and
				// the count has not changed.
				Manuscriptor.InsideAreaCountChange(_indoorArea, false, 3f);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
				HandlePlayerExit();
		}

		public void OnDrawGizmosSelected()
		{
			BoxCollider[] colliders = GetComponents<BoxCollider>();

			if (colliders != null)
			{
				foreach (BoxCollider col in colliders)
				{
					Matrix4x4 prev = Gizmos.matrix;
					Gizmos.matrix = transform.localToWorldMatrix;
					Gizmos.color = new Color(0.8f, 0.4f, 0.8f, 0.5f);
					Gizmos.DrawCube(col.center, col.size);
					Gizmos.matrix = prev;
				}
			}
		}

		public static void ResetLightZones()
		{
			foreach (InsideLightZone lightZone in _activeInsideLightZones)
			{
				lightZone._playerIsInside = false;
			}

			_indoorArea = 0;
		}
	}
}
