/*
 * On entry, fades sound effects in or out through the static OptionsManager, choosing by the
 * node's SoundFade value.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sound;
using Characters.Player;
using Game.Options;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions specific for sound.action effects.
    /// </summary>
    public class SoundEffectFaderNode : ManuscriptAction
    {
        /// <summary>
        /// what kind of fade
        /// </summary>
        public SoundFade Fade;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.up * 10f) - Vector2.right * 60f;
            }
        }

        public override string Identifier
        {
            get
            {
                return "Sound/Fade Sfx";
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);
            // Only FadeIn fades in. FadeOut, and any other value cast into the enum, takes the
            // fade-out path.
            if (Fade == SoundFade.FadeIn)
            {
                OptionsManager.FadeInSfx();
            }
            else
            {
                OptionsManager.FadeOutSfx();
            }
        }

        /// <summary>
        /// Two choices, whose order also sets their stored integer values: FadeIn is 0 and FadeOut
        /// is 1.
        /// </summary>
        public enum SoundFade
        {
            FadeIn,
            FadeOut
        }
    }
}
