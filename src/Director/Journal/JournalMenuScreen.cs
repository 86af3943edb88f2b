/*
 * Closes the journal menu by deactivating the parent object of this component.
 */
namespace Director.Journal
{
    using UnityEngine;

    public class JournalMenuScreen : MonoBehaviour
    {
        public Characters.Player.PlayerCrosshair PlayerCrosshair;
        
        public void Close()
        {
            transform.parent.gameObject.SetActive(false);
        }
    }
}
