/*
 * On entry, unlocks the chosen achievement through OverlayManager by its AchievementId. With no
 * achievement assigned, it does nothing beyond the base entry.
 */
using UnityEngine;

using Director.Achievements;

namespace Director.Manuscript.Actions
{
    public class UnlockAchievement : ManuscriptAction
	{
		public Achievement Achievement;

		public override Vector2 NodeDrawSize
		{
			get
			{
                // Adds 10 to y and takes 10 from x of the base size.
                return base.NodeDrawSize + Vector2.up * 10f + Vector2.left * 10f;
			}
		}

		public override string Identifier
		{
			get
			{
				return "Player/Unlock Achievement";
			}
		}

		public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			base.EnterNode(manuscriptHandler, currentManuscript);

			if (Achievement != null)
			{
				OverlayManager.UnlockAchievement(Achievement.AchievementId);
			}
		}
	}
}
