/*
 * Shows help lines, each made of an instruction text and the button assigned to its action,
 * together with a controller help button. The lines fade in, stay for ShowTextTime seconds, then
 * fade out. A single static instance set in Start serves ShowText and RemoveText, and both do
 * nothing until that instance exists. Each of them stops any running fade first, so a later call
 * takes over from the current alpha.
 */
namespace UI {
    using Director.Story;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    public class CandleHelpTextScreen : MonoBehaviour {

        static CandleHelpTextScreen _instance;
        public List<StoryLine> HelpLines;
        public List<HelpTextScreen.InstructionAndButton> Instructions;

        public GameObject ControllerHelpButton;

        public float ShowTextTime = 10.0f;
        public float FadeSpeed = 5.0f;

        public GameObject TextParent;
        List<Text> _helpTexts;

        // Use this for initialization
        void Start() {
            _instance = this;
            
            // Text children are paired with Instructions by index, so Instructions needs at least
            // as many entries as there are Text children.
            _helpTexts = TextParent.GetComponentsInChildren<Text>().ToList();

            for (var i = 0; i < _helpTexts.Count; i++) {
                var helpText = _helpTexts[i];
                helpText.color = new Color(helpText.color.r, helpText.color.g, helpText.color.b, 0.0f);
                helpText.text = Instructions[i].InstructionLine.Text + ": " + Game.LRInput.GetAssignButtonTo(Instructions[i].ButtonName);
            }

            ControllerHelpButton.SetActive(false);
        }

        public static void ShowText() {
            if (_instance != null) {
                _instance.StopAllCoroutines();
                _instance.StartCoroutine(_instance.UpdateText());
            }
        }

        IEnumerator UpdateText() {
            for (var i = 0; i < _helpTexts.Count; i++) {
                var helpText = _helpTexts[i];
                helpText.gameObject.SetActive(true);
                // The texts are rebuilt from the current button assignments each time the help is
                // shown.
                helpText.text = Instructions[i].InstructionLine.Text + ": " + Game.LRInput.GetAssignButtonTo(Instructions[i].ButtonName);
            }
            // The help button takes the action of the first instruction.
            ControllerHelpButton.GetComponent<MultipleControllerHelpButton>().Action = Instructions[0].ButtonName;
            ControllerHelpButton.SetActive(true);

            // Only the first text's alpha is checked, because every text moves by the same step
            // each frame. With FadeSpeed 5, a full fade takes 0.2 seconds.
            while (_helpTexts[0].color.a < 0.999f) {
                foreach (var helpText in _helpTexts) {
                    helpText.color = new Color(helpText.color.r, helpText.color.g, helpText.color.b, Mathf.MoveTowards(helpText.color.a, 1, Time.deltaTime * FadeSpeed));
                }

                yield return null;
            }

            yield return new WaitForSeconds(ShowTextTime);

            while (_helpTexts[0].color.a > 0.001f) {
                foreach (var helpText in _helpTexts) {
                    helpText.color = new Color(helpText.color.r, helpText.color.g, helpText.color.b, Mathf.MoveTowards(helpText.color.a, 0, Time.deltaTime * FadeSpeed));
                }
                yield return null;
            }
            ControllerHelpButton.SetActive(false);
        }

        public static void RemoveText() {
            if (_instance == null) {
                return;
            }
            _instance.StopAllCoroutines();
            _instance.StartCoroutine(_instance.FadeOutText());
        }

        IEnumerator FadeOutText() {

            // The fade-out starts from whatever alpha the texts have, so removing the help midway
            // through a fade-in gives a shorter fade.
            while (_helpTexts[0].color.a > 0.001f) {
                foreach (var helpText in _helpTexts) {
                    helpText.color = new Color(helpText.color.r, helpText.color.g, helpText.color.b, Mathf.MoveTowards(helpText.color.a, 0, Time.deltaTime * FadeSpeed));
                }
                yield return null;
            }
            ControllerHelpButton.SetActive(false);

        }
    }
}
