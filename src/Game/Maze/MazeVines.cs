/*
 * Fades the vines' emissive colour from black up to the material's own colour. Start puts a black
 * copy of EmissiveMaterial into one renderer slot. Activate resets that copy to black and runs a
 * coroutine that moves its colour toward the original, then swaps the original material back in.
 * Start must run before Activate.
 */
using System.Collections;
using UnityEngine;

namespace Game.Maze
{
    public class MazeVines : MonoBehaviour
    {
        public SkinnedMeshRenderer Renderer;

        public Material EmissiveMaterial;
        public int EmissiveIndex;
        private Material _emissiveFadeMaterial;
        private Color _emissiveLowestColor;
        private Color _emissiveOriginalColor;
        private Color _currentEmissiveColor;
        public float EmissiveSpeed = 5f;
        private const string EmissiveColorName = "_EmissiveColor";

        private void Start()
        {
            _emissiveFadeMaterial = new Material(EmissiveMaterial);
            _emissiveOriginalColor = EmissiveMaterial.GetColor(EmissiveColorName);
            _emissiveLowestColor = Color.black;
            _emissiveFadeMaterial.SetColor(EmissiveColorName, _emissiveLowestColor);
            _currentEmissiveColor = _emissiveLowestColor;
            SetEmissiveMaterial(_emissiveFadeMaterial);
        }

        private void SetEmissiveMaterial(Material material)
        {
            // Renderer.materials hands back a copy of the array, so the changed array has to be
            // assigned back.
            var materials = Renderer.materials;
            materials[EmissiveIndex] = material;
            Renderer.materials = materials;
        }

        public void Activate()
        {
            _emissiveFadeMaterial.SetColor(EmissiveColorName, _emissiveLowestColor);
            _currentEmissiveColor = _emissiveLowestColor;
            SetEmissiveMaterial(_emissiveFadeMaterial);
            StartCoroutine(FadeEmissiveColor(_emissiveOriginalColor, EmissiveMaterial, EmissiveSpeed));
        }

        private IEnumerator FadeEmissiveColor(Color target, Material finalMaterial, float speed)
        {
            while (_currentEmissiveColor != target)
            {
                // MoveTowards steps RGBA as one 4D vector by EmissiveSpeed per second and lands
                // exactly on the target, which ends the loop. From black to (2, 1, 0, 1) at speed
                // 5 takes about 0.45 seconds. At speed 0 it never arrives.
                _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, target, Time.deltaTime * speed);
                _emissiveFadeMaterial.SetColor(EmissiveColorName, _currentEmissiveColor);
                yield return null;
            }

            // Ends on the shared original material, leaving the copy unused.
            SetEmissiveMaterial(finalMaterial);
        }
    }
}
