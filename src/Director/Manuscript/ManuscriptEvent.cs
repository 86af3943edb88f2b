/*
 * Base for output-only entry nodes typed "Event", each naming the event it answers.
 */
namespace Director.Manuscript
{
	public abstract class ManuscriptEvent : ManuscriptNode, IActionOutput
	{
		public abstract string EventName { get; set; }

		protected ManuscriptEvent()
		{
		}

		public override string Type
		{
			get { return "Event"; }
		}
	}
}
