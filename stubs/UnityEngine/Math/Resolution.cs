// Stand-in for UnityEngine.Resolution (Unity engine): a screen resolution.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Resolution
    {
        int m_Width;
        int m_Height;
        int m_RefreshRate;

        public int width { get => m_Width; set => m_Width = value; }
        public int height { get => m_Height; set => m_Height = value; }
        public int refreshRate { get => m_RefreshRate; set => m_RefreshRate = value; }

        public override string ToString() => m_Width + " x " + m_Height + " @ " + m_RefreshRate + "Hz";
    }
}
