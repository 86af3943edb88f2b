/*
 * When the node is entered, it runs the base entry logic and then passes the chosen weather and
 * transition time to the static Manuscriptor.SetCurrentWeather. A null Weather skips the change.
 */
using UnityEngine;

using Director;
using Director.Manuscript;

namespace Assets.Scripts.Director.Manuscript.Actions
{
    public class SetWeather : ManuscriptAction
    {
        public World.WeatherTime Weather;
        public float TransitionTime;

        public override string Identifier
        {
            get
            {
                return "Game/Set Weather";
            }
        }

        public override Vector2 NodeDrawSize
        {
            get
            {
                // Adds 28 to y and takes 11 from x of the base size.
                return base.NodeDrawSize + (Vector2.up * 28f) + Vector2.left * 11f;
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            if (Weather != null)
            {
                Manuscriptor.SetCurrentWeather(Weather, TransitionTime);
            }
        }
    }
}
