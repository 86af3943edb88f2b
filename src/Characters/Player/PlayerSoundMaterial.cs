using Sound;
using UnityEngine;

namespace Characters.Player
{
    /// <summary>
    /// Step sounds for one surface: PlayerStepSound looks the asset up by the PhysicMaterial the
    /// player stands on and plays Walk, Run or Crouch for the movement state.
    /// </summary>
    public class PlayerSoundMaterial : ScriptableObject
    {
        public PhysicMaterial PhysicMaterial;
        public SoundEvent Walk;
        public SoundEvent Run;
        public SoundEvent Crouch;
    }
}
