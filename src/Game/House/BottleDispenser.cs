/*
 * Keeps the starting world pose of every child bottle. When a bottle breaks, it is put straight
 * back there with its physics off, and its break particle is hidden one second later, so the
 * effect plays out where the break happened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.House
{
	public class BottleDispenser : MonoBehaviour
	{
		private Dictionary<GameObject, PositionRotation> _bottlePositions;

		private void Start()
		{
			_bottlePositions = new Dictionary<GameObject, PositionRotation>(transform.childCount);
			for (int i = 0; i < transform.childCount; i++)
			{
				_bottlePositions.Add(transform.GetChild(i).gameObject, new PositionRotation(transform.GetChild(i).position, transform.GetChild(i).rotation.eulerAngles));
			}
		}

		public void DispenseBottle(BreakableBottle oldBottle)
		{
			oldBottle.IsShot = false;
			// The lookup is keyed by the bottle's GameObject, so only bottles that were children
			// at Start can be dispensed; any other bottle throws KeyNotFoundException.
			oldBottle.transform.rotation = Quaternion.Euler(_bottlePositions[oldBottle.gameObject].Rotation);
			oldBottle.transform.position = _bottlePositions[oldBottle.gameObject].Position;
			oldBottle.GetComponent<PickupableDynamic>().DeactivateRigidBody();
			oldBottle.enabled = false;
			StartCoroutine(WaitForParticles(oldBottle));
		}

		private IEnumerator WaitForParticles(BreakableBottle oldBottle)
		{
			yield return new WaitForSeconds(1f);
			oldBottle.Particle.SetActive(false);
		}


		private class PositionRotation
		{
			/// <summary>
			/// Rotation holds Euler angles, which are turned back into a quaternion on dispense.
			/// </summary>
			public Vector3 Position, Rotation;

			public PositionRotation(Vector3 position, Vector3 rotation)
			{
				Position = position;
				Rotation = rotation;
			}
		}
	}
}
