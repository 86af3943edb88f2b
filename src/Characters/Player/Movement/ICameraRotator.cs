/*
 * Contract for a receiver that is handed a camera rotation as a quaternion.
 */
using UnityEngine;

namespace Characters.Player.Movement
{
	public interface ICameraRotator
	{
		void SetRotation(Quaternion rotation);
	}
}
