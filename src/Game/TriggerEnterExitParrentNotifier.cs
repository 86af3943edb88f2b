using UnityEngine;

namespace Game
{
    /// <summary>
    /// For put on a seperate trigger.  always calls SendMessage("ChildTriggerEnter") and
    /// ("ChildTriggerExit") on the parent gameobject.
    ///    
    /// Useful because OnTriggerEnter() does not work on disabled gameobjects
    /// </summary>
    public class TriggerEnterExitParrentNotifier : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            // Sent on any collider, with the collider, so the parent gets a message for each enter
            // and exit. The parent must exist; the zones (RestrictMovementZone, ForceCrouchZone,
            // LightableArea) receive it as their own trigger.
            transform.parent.SendMessage("ChildTriggerEnter", other);
        }
    
        void OnTriggerExit(Collider other)
        {
            transform.parent.SendMessage("ChildTriggerExit", other);
        }
	
        public void OnDrawGizmosSelected()
        {
            BoxCollider[] bcs = GetComponents<BoxCollider>();
            if(bcs != null)
            {
                foreach(BoxCollider bc in bcs) {
                    // Each box is drawn in local space with its own centre and size. The matrix is
                    // put back after each box.
                    Matrix4x4 orgMat = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(1f, 0.58f, 0f, 0.5f);
                    Gizmos.DrawCube(bc.center, bc.size);
                    Gizmos.matrix = orgMat;
                }
            }
        }
    }
}
