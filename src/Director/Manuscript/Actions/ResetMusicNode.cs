/*
 * When processed, calls base.Process, clears IgnoreMusicZones on the MusicManager instance if
 * there is one, and then calls MusicManager.ResetToZone. This undoes the flag that PlayMusicNode
 * sets.
 */
using UnityEngine;
using Assets.Scripts.Sound;

namespace Director.Manuscript.Actions
{
    public class ResetMusicNode : ManuscriptAction
    {
        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 65 + Vector2.up * 10; }
        }

        public override string Identifier
        {
            get { return "Sound/Reset Music"; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.Process(manuscriptHandler, currentManuscript);

            if (MusicManager.Instance)
            {
                MusicManager.Instance.IgnoreMusicZones = false;
            }

            MusicManager.ResetToZone();
        }
    }
}
