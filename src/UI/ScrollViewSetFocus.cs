/*
 * Scrolls a ScrollRect so that an item selected by keyboard or controller is brought into view. It
 * computes the content position from the item's parent position, caps it, and logs the values it
 * used.
 */
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollViewSetFocus : MonoBehaviour, ISelectHandler
    {
        public UnityEngine.UI.ScrollRect ScrollRect;
        private RectTransform _rectTransform;

        public void OnEnable()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Selection while the left mouse button is held is left alone, so clicking an item
            // does not jump the list.
            if (Input.GetMouseButton(0))
                return;

            eventData.Use();

            // Forces a layout pass so the positions read below reflect the current layout.
            Canvas.ForceUpdateCanvases();

            // Offset of the content from the item's parent, with both points taken into the
            // ScrollRect's local space so they share one frame.
            Vector2 contentAnchoredPosition = (Vector2)ScrollRect.transform.InverseTransformPoint(ScrollRect.content.position) - (Vector2)ScrollRect.transform.InverseTransformPoint(_rectTransform.parent.position);
            contentAnchoredPosition.x = ScrollRect.content.anchoredPosition.x;
            contentAnchoredPosition.y -= 55.0f;

            // Clamp scrolling
            contentAnchoredPosition.y = Mathf.Min(contentAnchoredPosition.y, ScrollRect.content.sizeDelta.y + ScrollRect.viewport.rect.y);


            // The cap above keeps y at or below the content height plus the viewport rect's y.
            ScrollRect.content.anchoredPosition = contentAnchoredPosition;

            StringBuilder builder = new StringBuilder();
            builder.Append("contentAnchoredPosition.y: " + contentAnchoredPosition.y + " ");
            builder.Append("ScrollRect.content.sizeDelta: " + ScrollRect.content.sizeDelta + " ");
            builder.Append("ScrollRect.content.rect: " + ScrollRect.content.rect + " ");
            builder.Append("ScrollRect.viewport.rect: " + ScrollRect.viewport.rect + " ");
            Debug.Log(builder.ToString());
        }
    }
}
