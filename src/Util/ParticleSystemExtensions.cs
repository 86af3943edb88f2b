using UnityEngine;

namespace Util
{
	/// <summary>
	/// Extension helpers for particle systems.
	/// </summary>
	public static class ParticleSystemExtensions
	{
		/// <summary>
		/// Set emissionrate and not nessesary max-data
		/// </summary>
		/// <param name="particleSystem"></param>
		/// <param name="emissionRate"></param>
		public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
		{
			ParticleSystem.EmissionModule emissionModule = particleSystem.emission;
			ParticleSystem.MinMaxCurve rate = emissionModule.rateOverTime;
			// Only the upper bound of the rate curve is changed; other curve data stays as it was.
			rate.constantMax = emissionRate;
			// The module is a struct copy, so the changed curve must be assigned back to take
			// effect.
			emissionModule.rateOverTime = rate;
		}
	}
}
