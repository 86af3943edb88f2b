/*
 * Contract for an object that takes or gives up the cursor and reports whether it wants to.
 */
using UnityEngine;

namespace Characters.Player.Movement
{
	public interface IAcquireCursor
	{
		void SetAcquired(bool acquired);

		bool WantsAcquire();

		bool WantsExit();
	}
}
