/*
 * On entry, finds the object named by TargetName and sets one parameter on its Animator, with
 * ParamterType choosing which of the three value fields is written. A missing object or a missing
 * Animator is reported through Debug.LogError with TargetName, and nothing is set.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    public class SetAnimatorParameter : ManuscriptAction
    {
        public enum AnimationParamaterType
        {
            /// <summary>
            /// Bool is pinned to 0, which makes Float 1 and Int 2. Saved nodes keep their type only
            /// while this order holds.
            /// </summary>
            Bool = 0,
            Float,
            Int
        }

        public AnimationParamaterType ParamterType;

        public string TargetName = string.Empty;
        public string ParameterName = string.Empty;

        /// <summary>
        /// Only the field that matches ParamterType is used. For example, Int writes IntegerValue
        /// and never reads FloatValue or BoolValue.
        /// </summary>
        public float FloatValue;
        public bool BoolValue;
        public int IntegerValue;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 64; }
        }

        public override string Identifier
        {
            get { return "Game/Set Animator Parameter"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            // A leading slash restricts the search to top-level objects. Without one, the name can
            // match anywhere among active objects.
            GameObject go = GameObject.Find(TargetName);

            if (go)
            {
                Animator animator = go.GetComponent<Animator>();

                if (animator != null)
                {
                    switch(ParamterType)
                    {
                        case AnimationParamaterType.Bool:
                            animator.SetBool(ParameterName, BoolValue);
                            break;
                        case AnimationParamaterType.Float:
                            animator.SetFloat(ParameterName, FloatValue);
                            break;
                        case AnimationParamaterType.Int:
                            animator.SetInteger(ParameterName, IntegerValue);
                            break;
                    }
                }
                else
                {
                    Debug.LogError(string.Format("Unable to find animator for: '{0}'", TargetName), this);
                }
            }
            else
            {
                Debug.LogError(string.Format("Unable to find: '{0}'", TargetName), this);
            }
        }
    }
}
