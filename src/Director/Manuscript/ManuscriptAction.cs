/*
 * Base for nodes that both take input and give output, tagged with the type "Action".
 */
namespace Director.Manuscript
{
	public abstract class ManuscriptAction : ManuscriptNode, IActionInput, IActionOutput
	{
		protected ManuscriptAction()
		{
		}

		public override string Type
		{
			get { return "Action"; }
		}
	}
}
