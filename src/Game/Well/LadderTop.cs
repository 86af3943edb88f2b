/*
 * Does the same as LadderBottom for the top end: PlayerCamera's ladder-top flag stays set while a
 * Player-tagged collider is inside this trigger.
 */
using System;
using UnityEngine;

namespace Game.Well
{
	public class LadderTop : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				Characters.Player.PlayerCamera.Instance.SetLadderTop(true);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				Characters.Player.PlayerCamera.Instance.SetLadderTop(false);
			}
		}
	}
}
