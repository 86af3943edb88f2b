/*
 * Puts either a TextMeshPro text or a regular UI Text behind one pair of Text and Color
 * properties; the TextMeshPro field takes priority when both are set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TextProxy
    {
        public Text RegularText;
        public TextMeshProUGUI TextMeshText;

        /// <summary>
        /// With neither field set, reading gives an empty string and writing does nothing.
        /// </summary>
        public string Text
        {
            get
            {
                if (TextMeshText != null)
                {
                    return TextMeshText.text;
                }

                if (RegularText != null)
                {
                    return RegularText.text;
                }

                return string.Empty;
            }

            set
            {
                if (TextMeshText != null)
                {
                    TextMeshText.text = value;
                }
                else if (RegularText != null)
                {
                    RegularText.text = value;
                }
            }
        }

        /// <summary>
        /// Reads as black when no component is set, and a write goes to only one of the two
        /// components.
        /// </summary>
        public Color Color
        {
            get
            {
                if (TextMeshText != null)
                {
                    return TextMeshText.color;
                }

                if (RegularText != null)
                {
                    return RegularText.color;
                }

                return Color.black;
            }

            set
            {
                if (TextMeshText != null)
                {
                    TextMeshText.color = value;
                }
                else if (RegularText != null)
                {
                    RegularText.color = value;
                }
            }
        }
    }
}
