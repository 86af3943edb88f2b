/*
 * Puts the player's camera controller into a chosen movement state, with a parameter built from
 * the node's fields for that state. Process runs base.Process first. It then looks up the object
 * named Player, takes the PlayerCamera held by its PlayerMovement component, and calls
 * SetMovementState. If the player or the camera is missing, the state stays as it was.
 */
namespace Director.Manuscript.Actions
{
    using UnityEngine;


    using Sirenix.OdinInspector;
    using Characters.Player.MovementState;
    using Characters.Player;

    public class SetPlayerMovementStateNode : ManuscriptAction
    {
        public PlayerMovementState.MovementState MovementState;

        /// <summary>
        /// Read only when the state is Cutscene.
        /// </summary>
        public bool CutsceneEnableCollision;

        /// <summary>
        /// Name of the object to find for the Balancing state. When it is empty, null is passed and
        /// no search is made.
        /// </summary>
        public string BalancingObject;

        /// <summary>
        /// Name of the object whose Transform is passed for the Follow state. If no such object is
        /// found, null is passed.
        /// </summary>
        public string ParentTransform;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.right * 10f) + (Vector2.up * 30f);
            }
        }

        public override string Identifier
        {
            get
            {
                return "Player/Set Player Movement State";
            }
        }

        public override void Process( ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript )
        {
            base.Process( manuscriptHandler, currentManuscript );

            // Without a leading slash, Find matches an active object of this name anywhere in the
            // hierarchy, not only at the root.
            GameObject player = GameObject.Find( "Player" );

            if( player != null )
            {
                PlayerCamera playerCam = player.GetComponent<PlayerMovement>()._playerCamera;

                if( playerCam != null )
                {
                    // Only Balancing, Cutscene and Follow carry a parameter. Balancing passes the
                    // object found by name, Cutscene a bool and Follow a Transform. Every other
                    // state gets null.
                    object param = null;
                    switch( MovementState )
                    {
                        case PlayerMovementState.MovementState.Balancing:
                            param = string.IsNullOrEmpty(BalancingObject) ? null : GameObject.Find(BalancingObject);
                            break;

                        case PlayerMovementState.MovementState.Cutscene:
                            param = CutsceneEnableCollision;
                            break;

                        case PlayerMovementState.MovementState.Follow:
                            GameObject parentObjecgt = GameObject.Find( ParentTransform );
                            param = parentObjecgt != null ? parentObjecgt.transform : null;
                            break;
                    }

                    playerCam.SetMovementState( MovementState, param );
                }
            }
        }
    }
}
