/*
 * Breaks a bottle on its first collision after CannonShooter arms it, placing the particle and
 * sound at the contact point, and then the dispenser returns the bottle.
 */
using Sound;
using UnityEngine;

namespace Game.House
{
	public class BreakableBottle : MonoBehaviour
	{
		public GameObject Particle;
		public bool IsShot { get; set; }
		public BottleDispenser Dispenser;
		public SoundEvent BreakingGlassSound;

		private void Start()
		{
			enabled = false;
		}

		private void OnCollisionEnter(Collision other)
		{
			if (IsShot)
			{
				IsShot = false;
				// Only the first contact point is used.
				Particle.transform.position = other.contacts[0].point;
				Particle.SetActive(true);
				AudioManager.QueueEvent(BreakingGlassSound, gameObject: Particle);
				Dispenser.DispenseBottle(this);
			}
		}
	}
}
