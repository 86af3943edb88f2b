/*
 * Saves whether a particle system is playing and its playback time. On load it fast-forwards the
 * system and its listed child systems to that time.
 */
using UnityEngine;

namespace SaveGame.HelperComponents
{
    [RequireComponent(typeof(ParticleSystem))]
    public class SaveableParticleSystem : MonoBehaviour, ISaveble
    {
        private ParticleSystem _currentParticleSystem;
	    public ParticleSystem[] ChildParticleSystems;

        /// <summary>
        /// Fetched on first use, so Save and Load work before any other callback has stored it.
        /// </summary>
        public ParticleSystem ParticleSystem
        {
            get
            {
                if (_currentParticleSystem == null)
                {
                    _currentParticleSystem = GetComponent<ParticleSystem>();
                }
                return _currentParticleSystem;
            }
        }
		
        void Start () {

        }
	
        // Update is called once per frame
        void Update () {
	
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("SaveableParticleSystem_IsPlaying", ParticleSystem.isPlaying);
            saveData.Put("SaveableParticleSystem_Time", ParticleSystem.time);
        }

        public void Load(SaveData saveData)
        {
            bool isPlaying = saveData.GetBool("SaveableParticleSystem_IsPlaying", ParticleSystem.isPlaying);
            // A system saved as stopped is left in its current state.
            if (isPlaying)
            {
                float time = saveData.GetFloat("SaveableParticleSystem_Time", ParticleSystem.time);

                // Restarts from zero and simulates up to the saved time, children included, then
                // resumes playback from there. The listed children get the same treatment.
                ParticleSystem.Simulate(time, true, true);
                ParticleSystem.Play(true);

                foreach (ParticleSystem particleSystem in ChildParticleSystems)
                {
                    particleSystem.Simulate(time, true, true);
                    particleSystem.Play(true);
                }
            }
        }
    }
}
