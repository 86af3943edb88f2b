// Stand-in for UnityEngine.RectTransform (Unity engine): a Transform with anchors, pivot and size. The
// rectangle is worked out from the parent's rectangle as Unity does; anchoredPosition is the pivot's offset
// from the anchor reference point and is kept in the Transform's localPosition.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

        // A GameObject starts with a plain Transform: adding a RectTransform swaps it in (GameObject.AddComponent).
        internal static RectTransform Ensure(GameObject g) => (RectTransform)g.AddComponent(typeof(RectTransform));

        Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;

        // A root canvas that draws in screen space covers the screen (its size is driven, as in Unity).
        bool ScreenCanvas(out Vector2 size)
        {
            var canvas = parent == null && go != null ? go.GetComponent<Canvas>() : null;
            bool screen = canvas != null && canvas.enabled && canvas.renderMode != RenderMode.WorldSpace;
            size = screen ? new Vector2(Screen.width, Screen.height) / (canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f) : Vector2.zero;
            return screen;
        }

        Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                var pr = p.rect;
                return pr.min + Vector2.Scale(pr.size, _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot));
            }
        }

        IEnumerable<RectTransform> Descendants()
        {
            foreach (var c in children.OfType<RectTransform>())
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }

        // Changes that resize this rectangle keep the descendants' anchored positions, as Unity's layout does.
        void Change(Action change)
        {
            var kept = Descendants().Select(c => (c, c.anchoredPosition)).ToArray();
            change();
            foreach (var (c, pos) in kept) c.anchoredPosition = pos;
        }

        void ChangeKeepingPosition(Action change)
        {
            var pos = anchoredPosition;
            Change(change);
            anchoredPosition = pos;
        }

        public Vector2 anchorMin { get => _anchorMin; set { var me = this; me.ChangeKeepingPosition(() => me._anchorMin = value); } }
        public Vector2 anchorMax { get => _anchorMax; set { var me = this; me.ChangeKeepingPosition(() => me._anchorMax = value); } }
        public Vector2 pivot { get => _pivot; set { var me = this; me.ChangeKeepingPosition(() => me._pivot = value); } }
        public Vector2 sizeDelta { get => _sizeDelta; set { var me = this; me.ChangeKeepingPosition(() => me._sizeDelta = value); } }

        public Vector2 anchoredPosition
        {
            get { var me = this; return (Vector2)me.localPosition - me.AnchorReference; }
            set { var me = this; var r = me.AnchorReference; me.localPosition = new Vector3(r.x + value.x, r.y + value.y, me.localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var me = this;
                if (!me.ScreenCanvas(out var size)) size = Vector2.Scale(me.ParentSize, me._anchorMax - me._anchorMin) + me._sizeDelta;
                return new Rect(-Vector2.Scale(me._pivot, size), size);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            var me = this;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = me.TransformPoint(fourCornersArray[i]);
        }
    }
}
