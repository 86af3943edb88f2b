/*
 * Types a conversation line into a Text one letter at a time, each letter waiting for its own
 * delay. WriteText builds the delays for a new line, scaled so they sum to the requested time, and
 * either clears the screen or appends to what is already there. Update then accumulates frame time
 * and writes up to three letters per frame until the text is complete or Jump is released to show
 * all of it. Save and Load keep only the text on screen.
 */
using System.Linq;
using Characters.Player;
using Game;
using SaveGame;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TypeyConversationScreen : MonoBehaviour, ISaveble
    {
        public Text Text;

        public GameObject ExitButton;

        public SoundEvent TypeSound;

        //Fields
        private string _fullText;

        /// <summary>
        /// Time collected toward the next letter; each written letter subtracts its delay, so any
        /// remainder carries over.
        /// </summary>
        private float _timeSinceLastLetter;

        private int _textIndex;

        /// <summary>
        /// Index into _delayTimes. The next letter waits on the delay at _delayIndex - 1, or at 0
        /// for the first letter, and the index advances together with _textIndex.
        /// </summary>
        private int _delayIndex;

        private float[] _delayTimes;

        /// <summary>
        /// Static and never reset, so each new line takes factors from the table where the previous
        /// line stopped, wrapping by the table's length.
        /// </summary>
        private static int _currentRandomIndex = 0;
        private static float[] _randomDelays = new float[] { 0.427f, 0.865f, 0.479f, 0.697f, 0.937f, 0.100f, 0.639f, 0.119f, 0.423f, 0.592f, 0.190f, 0.896f, 0.591f, 0.945f, 0.882f, 0.853f, 0.120f, 0.615f, 0.027f, 0.085f, 0.315f, 0.271f, 0.252f, 0.695f, 0.525f, 0.050f, 0.246f, 0.983f, 0.199f, 0.411f, 0.327f, 0.182f, 0.008f, 0.463f, 0.477f, 0.283f, 0.304f, 0.709f, 0.405f, 1.000f };

        public bool IsWriting { get; private set; }

        //Methods

        private void Start()
        {
            
        }

        private void Update()
        {
            if (IsWriting)
            {
                _timeSinceLastLetter += Time.deltaTime;
                // Three tries per frame, each of which writes only if enough time has built up, so
                // short delays are not limited to one letter per frame.
                WriteLetter();
                WriteLetter();
                WriteLetter();
                IsWriting = _textIndex < _fullText.Length;

                if (LRInput.GetButtonUp("Jump"))
                {
                    Text.text = _fullText;
                    _textIndex = _fullText.Length;
                    IsWriting = false;
                }
            }
        }

        private void OnEnable()
        {
            PlayerCamera.Instance.DisableNotebook = true;
            GUIWindowHandler.Instance.CloseAllWindows();
        }

        private void OnDisable()
        {
            PlayerCamera.Instance.DisableNotebook = false;
        }

        public void WriteText(Director.Story.StoryLine storyLine, bool cleanPrevious, float time)
        {
            ExitButton.SetActive(false);
            _timeSinceLastLetter = 0;
            var text = storyLine.Text;
            // Delays cover the new line; appended, they follow those of the text before it, so the
            // letters still to type keep theirs.
            var previousDelays = _delayTimes;
            _delayTimes = new float[text.Length];

            //Sum times to have a total
            float totalTime = 0;
            for (var i = 0; i < _delayTimes.Length; i++)
            {
                // Each delay is 2 - 1.3 × a table value, times the character's weight. A table
                // value of 0.5 gives 1.35, so a period weighs 13.5 and a plain letter 1.35.
                _delayTimes[i] = (2.0f - _randomDelays[_currentRandomIndex%_randomDelays.Length] *1.3f)*GetTimeForCharacter(text[i]);
                _currentRandomIndex++;
                totalTime += _delayTimes[i];
            }

            //Calculate the modifier needed to reach the goal in time (times totalTime is the final value)
            var modifier = time / totalTime;

            // Scaling by time / total makes the new delays sum to the given time: a total of 27
            // with a time of 9 multiplies each delay by 1/3.
            for (var i = 0; i < _delayTimes.Length; i++)
            {
                _delayTimes[i] *= modifier;
            }


            // Appending keeps _textIndex, so the letters already shown stay on screen and typing
            // resumes at the first new letter.
            _fullText = cleanPrevious ? storyLine.Text : _fullText + storyLine.Text;
            if (!cleanPrevious && previousDelays != null) _delayTimes = previousDelays.Concat(_delayTimes).ToArray();

            if (cleanPrevious)
            {
                Text.text = string.Empty;
                _textIndex = 0;
            }

            _delayIndex = _textIndex;
            IsWriting = true;
        }

        /// <summary>
        /// Gives a line break a weight of 20, sentence-ending marks 10, a comma 3 and anything else
        /// 1, so after scaling, punctuation takes a larger share of the line's time.
        /// </summary>
        private float GetTimeForCharacter(char c)
        {
            switch (c)
            {
                case '\n':
                    return 20;
                case '.':
                case '!':
                case '?':
                    return 10;
                case ',':
                    return 3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Writes the next letter only once the collected time reaches its delay, keeping the
        /// remainder, and plays the type sound at the player camera.
        /// </summary>
        private void WriteLetter()
        {
            if (_textIndex < _fullText.Length &&
                _timeSinceLastLetter >= _delayTimes[Mathf.Max(_delayIndex - 1, 0)])
            {
                _timeSinceLastLetter -= _delayTimes[Mathf.Max(_delayIndex - 1, 0)];
                Text.text += _fullText[_textIndex];
                _textIndex++;
                _delayIndex++;
                AudioManager.QueueEvent(TypeSound, Fabric.EventAction.PlaySound, PlayerCamera.Instance.Camera.gameObject);
            }
        }

        public void EndConversation()
        {
            ExitButton.SetActive(true);
        }

        #region Saving

        public void Save(SaveData saveData)
        {
            saveData.Put("TypeyConversationScreen_CurrentPageText", Text.text);
        }

        public void Load(SaveData saveData)
        {
            // The current text is passed as the fallback value for the fixed key.
            Text.text = saveData.GetString("TypeyConversationScreen_CurrentPageText", Text.text);
        }

        #endregion Saving
    }
}
