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
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

        // A GameObject starts with a plain Transform: adding a RectTransform swaps it in (GameObject.AddComponent).
        internal static RectTransform Ensure(GameObject g) => (RectTransform)g.AddComponent(typeof(RectTransform));

        internal void CopyLayout(RectTransform from)
        {
            _anchorMin = from._anchorMin; _anchorMax = from._anchorMax; _pivot = from._pivot; _sizeDelta = from._sizeDelta;
        }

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
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; var me = this; me.localPosition = new Vector3(me.localPosition.x, me.localPosition.y, value.z); }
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

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var me = this;
                var d = value - me.offsetMin;
                me.ChangeKeepingPosition(() => me._sizeDelta -= d);
                me.anchoredPosition += Vector2.Scale(d, Vector2.one - me._pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var me = this;
                var d = value - me.offsetMax;
                me.ChangeKeepingPosition(() => me._sizeDelta += d);
                me.anchoredPosition += Vector2.Scale(d, me._pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var d = sizeDelta;
            d[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = d;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var min = anchorMin; min[i] = end ? 1 : 0; anchorMin = min;
            var max = anchorMax; max[i] = end ? 1 : 0; anchorMax = max;
            var sd = sizeDelta; sd[i] = size; sizeDelta = sd;
            var ap = anchoredPosition; ap[i] = end ? -inset - size * (1 - pivot[i]) : inset + size * pivot[i]; anchoredPosition = ap;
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

        public void ForceUpdateRectTransforms() { }
    }
}
