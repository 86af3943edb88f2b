/*
 * Sets the UniStorm TimeController's time from an hour count and then finishes through
 * base.Process. If the root object or its controller is missing, only base.Process runs.
 */
namespace Director.Manuscript.Actions
{
	using UnityEngine;
	using Sirenix.OdinInspector;
	using UI;

	public class SetTimeNode : ManuscriptAction
	{
		public int TimeOfDay;

        public override Vector2 NodeDrawSize
		{
			get
			{
                return base.NodeDrawSize + (Vector2.up * 27f) - Vector2.right * 50f;
			}
		}

		public override string Identifier
		{
			get
			{
				return "Game/Set Time";
			}
		}

		public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
            GameObject weather = GameObject.Find("/UniStorm");
            if (weather != null)
            {
                var controller = weather.GetComponent<TimeController>();
                if (controller != null)
                {
                    // Converts hours to a fraction of a day, so 18 becomes 0.75. The value is not
                    // clamped, so 30 gives 1.25.
                    controller.time = TimeOfDay / 24.0f;
                }
            }

			base.Process(manuscriptHandler, currentManuscript);
		}
	}
}
