/*
 * Saves and restores the current state and normalized time of one Animator layer.
 */
using UnityEngine;

namespace SaveGame.HelperComponents
{
    [RequireComponent(typeof(Animator), typeof(Saveable))]
    public class SaveableAnimatorLayer : MonoBehaviour, ISaveble
    {
        public int LayerToSave;
        private Animator _animator;

        void OnEnable()
        {
            _animator = GetComponent<Animator>();
        }

        public void Save(SaveData saveData)
        {
            AnimatorStateInfo animatorState = _animator.GetCurrentAnimatorStateInfo(LayerToSave);
            int fullPathHash = animatorState.fullPathHash;
            // A zero hash is treated as no state, and then nothing is saved.
            if (fullPathHash != 0)
            {
                saveData.Put("SaveableAnimatorLayer_Time", animatorState.normalizedTime);
                saveData.Put("SaveableAnimatorLayer_StateHash", fullPathHash);
            }
        }

        public void Load(SaveData saveData)
        {
            AnimatorStateInfo animatorState = _animator.GetCurrentAnimatorStateInfo(LayerToSave);
            int fullPathHash = animatorState.fullPathHash;
            // Missing keys default to the layer's current state and time, so Play restarts where
            // the layer already is. Normalized time can exceed 1 for a looped state and is passed
            // on as saved.
            float time = saveData.GetFloat("SaveableAnimatorLayer_Time", animatorState.normalizedTime);
            int statePathHash = saveData.GetInt("SaveableAnimatorLayer_StateHash", fullPathHash);

            _animator.Play(statePathHash, LayerToSave, time);
        }
    }
}
