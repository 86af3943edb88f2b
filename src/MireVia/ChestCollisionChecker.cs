using UnityEngine;

namespace MireVia
{
	/// <summary>
	/// This script checks when the player collides with a child collider of the chest that this script is attached to, and notifies its parent about it 
	/// by reporting it through the 
	/// <see cref="ChestOpener.OnPlayerCollision(bool, Transform)"/> 
	/// </summary>
	public class ChestCollisionChecker : MonoBehaviour
	{
		/// <summary>
		/// Must be set on every child collider; it isn't looked up automatically.
		/// </summary>
		public ChestOpener ChestOpener;

		// Start is called before the first frame update
		void Start()
		{

		}

		private void OnCollisionEnter(Collision other)
		{
			if(other.gameObject.tag.Equals("Player"))
			{
				// Every player collision reports true, so touching two child colliders reports
				// twice.
				ChestOpener.OnPlayerCollision(true, other.transform);
			}
		}

		private void OnCollisionExit(Collision other)
		{
			if (other.gameObject.tag.Equals("Player"))
			{
				// The exit passes a null transform; ChestOpener receives it as it stands.
				ChestOpener.OnPlayerCollision(false, null);
			}
		}
	}
}
