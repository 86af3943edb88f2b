/*
 * On each enable, attaches fresh volumetric fog, sun shafts and post-processing components to this
 * GameObject and applies the current weather's profiles to them. Existing copies are removed
 * first, and the fog-after-transparent component is linked back to the fog. WeatherUpdate sets the
 * post-processing profile directly, and sets the fog profile either at once or through a timed
 * transition.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityStandardAssets.ImageEffects;
using VolumetricFogAndMist;
using Object = UnityEngine.Object;

namespace Rendering
{
	[ExecuteInEditMode]
	public class ImageEffectActivator : MonoBehaviour
	{
		private PostProcessingBehaviour _postEffectStack;
		private VolumetricFog _volumetricFog;
		private VolumetricFogPosT _volumetricFogPosT;
		private SunShafts _sunShaft;

		public Shader SunShaftsShader;
		public Shader SunShaftsClearShader;

		public void OnEnable()
		{
			RemoveHiddenComponent<VolumetricFogPreT>();
			RemoveHiddenComponent<VolumetricFogPosT>();

			_volumetricFog = CreateHiddenComponent<VolumetricFog>();
			_volumetricFog.useFogVolumes = true;
			_volumetricFog.renderBeforeTransparent = true;

			_volumetricFogPosT = CreateHiddenComponent<VolumetricFogPosT>();

			_volumetricFog.UpdateRenderComponents();

			_sunShaft = CreateHiddenComponent<SunShafts>();
			_sunShaft.simpleClearShader = SunShaftsClearShader;
			_sunShaft.sunShaftsShader = SunShaftsShader;
			_sunShaft.resolution = SunShafts.SunShaftsResolution.Normal;
			_sunShaft.screenBlendMode = SunShafts.ShaftsScreenBlendMode.Screen;
			_sunShaft.radialBlurIterations = 2;
			_sunShaft.sunThreshold = new Color(1f, 0.627f, 0.369f);
			_sunShaft.sunShaftBlurRadius = 2.5f;
			_sunShaft.sunShaftIntensity = 2f;
			_sunShaft.maxRadius = 0.75f;
			_sunShaft.useDepthTexture = true;

			_postEffectStack = CreateHiddenComponent<PostProcessingBehaviour>();

			WeatherUpdate(Director.Manuscriptor.GetCurrentWeather(), 0);

			_volumetricFogPosT.fog = _volumetricFog;
		}

		private T CreateHiddenComponent<T>(bool removeOld = true) where T : Component
		{
			if (removeOld)
				RemoveHiddenComponent<T>();

			T comp = gameObject.AddComponent<T>();
			return comp;
		}

		/// <summary>
		/// In play mode Destroy is deferred to the end of the frame, so removed and newly added
		/// components can exist together briefly; edit mode uses DestroyImmediate because Destroy
		/// may not be called there.
		/// </summary>
		private void RemoveHiddenComponent<T>() where T : Component
		{
			T[] components = GetComponents<T>();

			foreach (T comp in components)
			{
				if (Application.isPlaying)
					Destroy(comp);
				else
					DestroyImmediate(comp);
			}
		}

		public void Start()
		{
			// Repeats the zero-time weather update from OnEnable.
			WeatherUpdate(Director.Manuscriptor.GetCurrentWeather(), 0);
		}

		/// <summary>
		/// A null weather or a null profile leaves the current setting unchanged; any transition
		/// time under 0.01 sets the fog profile at once instead of blending.
		/// </summary>
		public void WeatherUpdate(World.WeatherTime weather, float transitionTime)
		{
			if (weather != null)
			{
				if (_postEffectStack != null && weather.PostProcessingProfile != null)
					_postEffectStack.profile = weather.PostProcessingProfile;

				if (_volumetricFog != null && weather.FogProfile != null)
				{
					if (transitionTime < 0.01f)
					{
						_volumetricFog.profile = weather.FogProfile;
					}
					else
					{
						_volumetricFog.SetTargetProfile(weather.FogProfile, transitionTime);
					}
				}
			}
		}
	}
}
