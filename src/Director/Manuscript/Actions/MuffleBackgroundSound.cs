/*
 * On entry, the Reset choice of Action calls AudioManager.ResetSounds with FadeTime.
 */
using UnityEngine;
using Sound;


namespace Director.Manuscript.Actions
{
	public class MuffleBackgroundSound : ManuscriptAction {

		public override string Identifier
		{
			get { return "Sound/Muffler"; }
		}

		public enum MuffleAction
		{
			/// <summary>
			/// Muffle is pinned to 0, which makes Reset 1. A serialized node keeps its choice only
			/// while these values stay in this order.
			/// </summary>
			Muffle = 0,
			Reset
		};

		public MuffleAction Action;
		public float FadeTime = 0.3f;

		public override Vector2 NodeDrawSize {
			get { return base.NodeDrawSize + new Vector2(-20, 30); }
		}

		public override void EnterNode (ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript) {
			
			base.EnterNode(manuscriptHandler,currentManuscript);

			switch(Action)
			{
				case MuffleAction.Muffle:
					break;
				case MuffleAction.Reset:
					AudioManager.ResetSounds(FadeTime);
					break;
			}
		}
	}
}
