/*
 * Starts a black-screen fade to Target with the given sort order each time this object is enabled.
 */
namespace UI {
    using UnityEngine;
    public class BlackScreenFadeCaller : MonoBehaviour {

        public float Target;
        public int SortingLayer;

        private void OnEnable() {
            UI.BlackScreenFader.StartFade(Target, SortingLayer);
        }
    }
}
