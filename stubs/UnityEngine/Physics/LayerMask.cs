// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, and the layer names (Unity's
// built-in ones plus the project's "PlayerInteract" = 8, as src's layer constants say).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] _names = new string[32];

        static LayerMask()
        {
            _names[0] = "Default"; _names[1] = "TransparentFX"; _names[2] = "Ignore Raycast";
            _names[4] = "Water"; _names[5] = "UI"; _names[8] = "PlayerInteract";
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
    }
}
