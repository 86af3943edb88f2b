/*
 * Pushes a metallic texture and two multipliers per entry into the terrain's template material.
 * Shader property names are rebuilt on enable and on inspector changes so they match the array
 * length. Start finds the Terrain and sets the values once.
 */
using System;
using UnityEngine;

namespace Rendering
{
	[Serializable]
	public class PBSInformation
	{
		public Texture2D metallnessTexture;
		public float metalicMultiplyer =1.0f;
		public float shinyMultiplyer =1.0f;
	}

    
	public class TerrainPBS : MonoBehaviour
	{
		public PBSInformation[] metallnessTextures = new PBSInformation[3];
		
		private Terrain _mainTerrain;
        private string[] _metallicTextureNames;
        private string[] _metallicMutltiplyerNames;

		private void OnEnable()
		{
			RegenerateNameStrings();
		}

		private void RegenerateNameStrings()
		{
            _metallicTextureNames = new string[metallnessTextures.Length];
		    _metallicMutltiplyerNames = new string[metallnessTextures.Length];
		    for (int i = 0; i < metallnessTextures.Length; i++)
			{
				// Example: three entries give _Roughness0 to _Roughness2 and _RoughnessMult0 to
				// _RoughnessMult2.
				_metallicTextureNames[i] = String.Format("_Roughness{0}", i);
				_metallicMutltiplyerNames[i] = String.Format("_RoughnessMult{0}",i);
			}
		}

		private void Start()
		{
			_mainTerrain = GetComponent<Terrain>();
			UpdateTextures();
		}

		private void UpdateTextures()
		{
			ResetTextures();
		}

		private void ResetTextures()
		{
			for (int i = 0; i < metallnessTextures.Length; i++)
			{
				PBSInformation info = metallnessTextures[i];
				// Null entries are skipped, and nothing is set when the terrain has no template
				// material.
				if (info != null && _mainTerrain.materialTemplate)
				{
					_mainTerrain.materialTemplate.SetTexture(_metallicTextureNames[i], info.metallnessTexture);
					// The metallic multiplier goes in x and the shiny multiplier in y; z and w are
					// fixed at 1.
					_mainTerrain.materialTemplate.SetVector(_metallicMutltiplyerNames[i], new Vector4(info.metalicMultiplyer, info.shinyMultiplyer, 1.0f, 1.0f));
				}
			}
		}

		private void OnValidate()
		{
            RegenerateNameStrings();
		}
	}
}
