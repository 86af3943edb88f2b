/*
 * Queues a sound event through AudioManager. The node's action is converted to the Fabric form,
 * and the event is attached to the player camera's object together with a numeric value.
 */
using System;
using UnityEngine;

using Sirenix.OdinInspector;
using Sound;
using Characters.Player;

namespace Director.Manuscript.Actions
{
    public class SoundEventNode : ManuscriptAction
    {
        public SoundEvent SoundEvent;
        public AudioManager.SoundEffectAction Action;
        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.up * 47f) + Vector2.right * 20f;
            }
        }

        public override string Identifier
        {
            get
            {
                return "Sound/Sound Event";
            }
        }

        /// <summary>
        /// Passed unchanged as the last argument of QueueEvent.
        /// </summary>
        public float Value;

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            // base.Process runs first, and the event is queued after it within the same call.
            base.Process(manuscriptHandler, currentManuscript);
            AudioManager.QueueEvent(SoundEvent, AudioManager.ConvertToFabricAction(Action), PlayerCamera.Instance.Camera.gameObject, Value);
        }
    }
}
