/*
 * When processed, calls base.Process and then plays Theme through MusicManager at Level, passing a
 * fixed 3f as the last argument. Before that, it sets IgnoreMusicZones on the manager instance
 * when one exists.
 */
using Assets.Scripts.Sound;
using UnityEngine;

namespace Director.Manuscript.Actions
{
    public class PlayMusicNode : ManuscriptAction
    {
        public MusicTheme Theme;

	    public int Level = 1;
	    public bool SetVolume;
	    public MusicVolume Volume;
	    public bool FadeVolume = true;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 78 - Vector2.right * 15; }
        }

        public override string Identifier
        {
            get { return "Sound/Play Music"; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.Process(manuscriptHandler, currentManuscript);

            if (MusicManager.Instance)
            {
                // The flag stays set after this node. ResetMusicNode clears it again before
                // calling ResetToZone.
                MusicManager.Instance.IgnoreMusicZones = true;
            }
            
            // This static call runs even when no MusicManager instance was found above.
            MusicManager.PlayMusic(Theme.ThemeName, Level, SetVolume, Volume.VolumeInDB, FadeVolume, 3f);
        }
    }
}
