/*
 * Directed link asset from Input's output slot OutputConnection to the Output node that runs next.
 */
namespace Director.Manuscript
{
	using UnityEngine;

	public class ManuscriptNodeConnection : ScriptableObject
	{
		public int OutputConnection;
		public ManuscriptNode Input;
		public ManuscriptNode Output;
	}
}
