// Stand-in for Volumetric Fog & Mist (Kronnect): the fog component and its render passes keep the values set on them; nothing is rendered.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFogProfile : ScriptableObject
    {
    }

    public class VolumetricFog : MonoBehaviour
    {
        // Fog distance shared by every fog component: TargetDistance is where it heads, reached at DistanceLerpSpeed
        // units per second (0 or less snaps at once).
        public static float TargetDistance { get; set; }
        public static float DistanceLerpSpeed { get; set; }

        public bool useFogVolumes;
        public bool renderBeforeTransparent;
        public float distance;

        private VolumetricFogProfile _profile;
        public VolumetricFogProfile targetProfile { get; private set; }
        public float transitionDuration { get; private set; }
        private float _transitionStart;

        public VolumetricFogProfile profile
        {
            get => _profile;
            set { _profile = value; targetProfile = null; }
        }

        public void SetTargetProfile(VolumetricFogProfile newProfile, float duration)
        {
            targetProfile = newProfile;
            transitionDuration = duration;
            _transitionStart = Time.time;
            if (duration <= 0f) profile = newProfile;
        }

        public void UpdateRenderComponents()
        {
            foreach (var pass in GetComponents<VolumetricFogPreT>()) pass.fog = this;
            foreach (var pass in GetComponents<VolumetricFogPosT>()) pass.fog = this;
        }

        private void Update()
        {
            distance = DistanceLerpSpeed <= 0f ? TargetDistance : Mathf.MoveTowards(distance, TargetDistance, DistanceLerpSpeed * Time.deltaTime);
            if (targetProfile != null && Time.time - _transitionStart >= transitionDuration) profile = targetProfile;
        }
    }

    public class VolumetricFogPreT : MonoBehaviour
    {
        public VolumetricFog fog;
    }

    public class VolumetricFogPosT : MonoBehaviour
    {
        public VolumetricFog fog;
    }
}
