/*
 * Switches the running story to another manuscript by name through
 * Manuscriptor.Instance.OnSetChapter, then optionally raises an event, and only after both calls
 * base.Process.
 */
using System;
using UnityEngine;

using Fabric;
using Director.Journal;
using Director.Achievements;
using Result = Fabric.Result;
using Sirenix.OdinInspector;
using UI;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Action that switches to another manuscript.
    /// </summary>
    public class SetManuscriptNode : ManuscriptAction
    {
        /// <summary>
        /// Name of the manuscript to set.
        /// </summary>
        public string ManuscriptName;

		/// <summary>
		/// Event Id
		/// </summary>
		public string TriggerEventAfterSet;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.up * 28.0f);
            }
        }

        public override string Identifier
        {
            get
            {
                return "Game/Set Manuscript";
            }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            // An empty name skips both the switch and the event, but base.Process below still
            // runs, so the graph moves on either way.
            if (ManuscriptName != string.Empty)
            {
                Manuscriptor.Instance.OnSetChapter(ManuscriptName, false, false);

				// The event is raised only after OnSetChapter has returned, and only when an event
				// id is set.
				if( !string.IsNullOrEmpty( TriggerEventAfterSet ) ) 
				{
					Manuscriptor.RunEvent( TriggerEventAfterSet );
				}
            }

            base.Process(manuscriptHandler, currentManuscript);
        }
    }
}
