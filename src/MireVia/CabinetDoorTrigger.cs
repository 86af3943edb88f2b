/*
 * Moves each listed collider object to physics layer 15 when ActivateDoor runs. When any collider
 * leaves this trigger, it puts them all back on layer 0 and disables its own object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MireVia
{
	public class CabinetDoorTrigger : MonoBehaviour
	{
		public List<GameObject> Colliders;

		private const int defaultPhysicsLayer = 0;
		private const int nonPlayerPhysicsLayer = 15;

		private void Start()
		{

		}

		private void OnTriggerExit(Collider other)
		{
			foreach (GameObject thisLayer in Colliders)
			{
				thisLayer.layer = defaultPhysicsLayer;
			}

			gameObject.SetActive(false);
		}

		public void ActivateDoor()
		{
			foreach (GameObject thisLayer in Colliders)
			{
				thisLayer.layer = nonPlayerPhysicsLayer;
			}
		}
	}
}
