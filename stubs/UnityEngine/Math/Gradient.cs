// Stand-in for UnityEngine.Gradient (Unity engine): colour and alpha keys evaluated linearly between keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        /// <summary>
        /// This stub keeps any number of keys with full float times. Unity's Gradient holds at most
        /// eight colour keys and eight alpha keys, and stores key times at 16-bit precision, so key
        /// times and evaluated colours there can differ slightly from these.
        /// </summary>
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set
            {
                m_ColorKeys = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set
            {
                m_AlphaKeys = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        Color EvaluateColor(float time)
        {
            var k = m_ColorKeys;
            if (k.Length == 0) return Color.white;
            if (time <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    if (mode == GradientMode.Fixed) return k[i].color;
                    float dt = k[i].time - k[i - 1].time;
                    float t = dt > 0f ? (time - k[i - 1].time) / dt : 1f;
                    return Color.LerpUnclamped(k[i - 1].color, k[i].color, t);
                }
            }
            return k[k.Length - 1].color;
        }

        float EvaluateAlpha(float time)
        {
            var k = m_AlphaKeys;
            if (k.Length == 0) return 1f;
            if (time <= k[0].time) return k[0].alpha;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    if (mode == GradientMode.Fixed) return k[i].alpha;
                    float dt = k[i].time - k[i - 1].time;
                    float t = dt > 0f ? (time - k[i - 1].time) / dt : 1f;
                    return k[i - 1].alpha + (k[i].alpha - k[i - 1].alpha) * t;
                }
            }
            return k[k.Length - 1].alpha;
        }

        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public bool Equals(Gradient other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (m_ColorKeys[i].time != other.m_ColorKeys[i].time || m_ColorKeys[i].color != other.m_ColorKeys[i].color) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (m_AlphaKeys[i].time != other.m_AlphaKeys[i].time || m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha) return false;
            return true;
        }
        public override int GetHashCode() => m_ColorKeys.Length ^ (m_AlphaKeys.Length << 4);
    }
}
