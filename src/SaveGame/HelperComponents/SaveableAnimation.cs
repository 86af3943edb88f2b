/*
 * Saves and restores which Animation clip last ran and how far through it was. Animation events
 * added to each listed clip call PlayClip at its start and StopClip at its end, which keeps the
 * last clip and a stored normalized time current. Save records these together with the playing
 * state. Load restores them and, once any clip has started, replays the clip at the saved point,
 * then stops it again if it was not playing.
 */
using System.Linq;
using UnityEngine;
using Sound;

namespace SaveGame.HelperComponents
{
    [RequireComponent(typeof(Animation), typeof(Saveable))]
    public class SaveableAnimation : MonoBehaviour, ISaveble
    {
        public AnimationClip[] Animations;
        private Animation _animation;

        /// <summary>
        /// Clip replayed by SyncTime; falls back to the component's default clip.
        /// </summary>
        private AnimationClip LastPlayedClip { get; set; }
        public bool IsPlaying
        {
            get { return _animation.isPlaying; }
        }

        /// <summary>
        /// Set by the first PlayClip event; Load only seeks the animation when it is true.
        /// </summary>
        private bool _hasPlayed;
        private float _normalizedTime;

        public void SyncTime(bool isPlaying)
        {
                
            if (LastPlayedClip == null)
            {
                return;
            }

            // The clip must be playing before its state's time can be set. Sample then applies
            // that pose at once, so a stopped animation still shows the saved frame.
            _animation.Play(LastPlayedClip.name);

            foreach (AnimationState state in _animation)
            {
                if (state.enabled)
                {
                    state.normalizedTime = _normalizedTime;
                }
            }
                
            _animation.Sample();
                
            if (!isPlaying)
            {
                _animation.Stop();
            }
        }

        public float Time
        {
            get
            {
                // While playing, the time of the first enabled state is read live. Otherwise the
                // value stored by events, the setter or Load is returned.
                if (IsPlaying)
                {
                    foreach (AnimationState state in _animation)
                    {
                        if (state.enabled)
                        {
                            return state.normalizedTime;
                        }
                    }
                }
                return _normalizedTime;
            }
            set
            {
                foreach (AnimationState state in _animation)
                {
                    if (state.enabled)
                    {
                        state.normalizedTime = value;
                    }
                }
                _normalizedTime = value;
            }
        }
            


        public void PlayClip(string clipName)
        {
            _hasPlayed = true;
            SetLastClip(clipName);
            // Normalized time: 0 at the start event and 1 at the end event.
            _normalizedTime = 0;
        }

        public void StopClip(string clipName)
        {
            _normalizedTime = 1;
            SetLastClip(clipName);
        }
            

        private void SetLastClip(string clipName)
        {

            // Unknown names fall back to the default clip.
            LastPlayedClip = Animations.FirstOrDefault(clip => clip.name.Equals(clipName));

            if (LastPlayedClip == null)
            {
                LastPlayedClip = _animation.clip;
            }
        }

        public void OnEnable()
        {
            _animation = GetComponent<Animation>();
            // Set here so a save made before any event still has a clip name.
            LastPlayedClip = _animation.clip;

            foreach (AnimationClip anim in Animations)
            {
                RegisterAnimationClip(anim);
            }
        }

        private void RegisterAnimationClip(AnimationClip anim)
        {
            // Example: a 2-second clip gets PlayClip at 0 s and StopClip at 2 s, each passed the
            // clip name.
            AddAnimationEvent("PlayClip", anim, 0.0f);
            AddAnimationEvent("StopClip", anim, anim.length);
        }

        private void AddAnimationEvent(string methodName, AnimationClip anim, float time)
        {
            // OnEnable can run more than once on the same clips, so an existing event with the
            // same method name prevents a duplicate.
            if (anim.events.FirstOrDefault(p => p.functionName.Equals(methodName)) != null)
            {
                return;
            }
                
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.functionName = methodName;
            animationEvent.stringParameter = anim.name;
            animationEvent.time = time;
            animationEvent.messageOptions = SendMessageOptions.DontRequireReceiver; //just in case the game object doesn't receive the message it doesn't whine at it

            //add the event
            anim.AddEvent(animationEvent);
        }
        public void Save(SaveData saveData)
        {
            saveData.Put("SaveableAnimation_IsPlaying", IsPlaying);
            saveData.Put("SaveableAnimation_ClipName", (LastPlayedClip != null ? LastPlayedClip.name : string.Empty));
            saveData.Put("SaveableAnimation_Time", Time);
            saveData.Put("SaveableAnimation_HasPlayed", _hasPlayed);
        }

        public void Load(SaveData saveData)
        {
            // Load can run before OnEnable, so the Animation is fetched here if needed.
            if (_animation == null)
            {
                _animation = GetComponent<Animation>();
            }

            // OverrideSounds is raised for the duration of the restore and lowered afterwards.
            PlaySoundOnGameObject.OverrideSounds = true;
            SetLastClip(saveData.GetString("SaveableAnimation_ClipName", (_animation.clip ? _animation.clip.name : string.Empty)));
            // Missing keys fall back to the default clip, playAutomatically, the current played
            // flag and time 0.
            bool isPlaying = saveData.GetBool("SaveableAnimation_IsPlaying", _animation.playAutomatically);
            _hasPlayed = saveData.GetBool("SaveableAnimation_HasPlayed", _hasPlayed);
            _normalizedTime = saveData.GetFloat("SaveableAnimation_Time", 0);

            if (_hasPlayed)
            {
                SyncTime(isPlaying);
            }
            PlaySoundOnGameObject.OverrideSounds = false;
        }
    }
}
