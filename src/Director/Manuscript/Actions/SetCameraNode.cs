/*
 * Switches views on entry. It deactivates the ToggableGameObject named by ObjectFrom, activates
 * the one named by ObjectTo, restarts the UI camera object, and shows or hides the aim icon
 * according to ShowAim. The steps run in that order, so if both names match the same object, that
 * object ends up active.
 */
using UnityEngine;
using Game;

namespace Director.Manuscript.Actions
{
    public class SetCameraNode : ManuscriptAction
    {
        public string ObjectFrom = string.Empty;
        public string ObjectTo = string.Empty;

        public bool ShowAim;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 25 + Vector2.up * 45; }
        }

        public override string Identifier
        {
            get { return "Player/Set Camera"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            SetActive(false, ObjectFrom);
            SetActive(true, ObjectTo);

            ResetCamera();
            SetAim(ShowAim);
        }

        private void SetAim(bool showAim)
        {
            // ToggableGameObject stores full paths with a leading slash.
            ToggableGameObject aim = ToggableGameObject.FindFirst("/UI/Canvas/AimIcon");

            if (aim)
            {
                aim.gameObject.SetActive(showAim);
            }
            else
            {
                Debug.Log("Could not find the aim icon!", this);
            }
        }

        private void ResetCamera()
        {
            // There is no leading slash, so this matches an active object named UICamera at any
            // depth.
            GameObject go = GameObject.Find("UICamera");

            if (go != null)
            {
                // Turning the object off and on again reruns its components' OnDisable and
                // OnEnable handlers.
                go.gameObject.SetActive(false);
                go.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("Could not find the UI Camera!", this);
            }
        }

        /// <summary>
        /// Static because it reads no node state. ObjectFrom and ObjectTo both go through this same
        /// lookup.
        /// </summary>
        private static void SetActive(bool active, string objectToChange)
        {
            // FindFirst finds nothing for an unknown name, and that case is skipped here.
            var results = ToggableGameObject.FindFirst(objectToChange);
            if (results)
            {
                results.gameObject.SetActive(active);
            }
        }
    }
}
