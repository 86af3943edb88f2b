/*
 * Turns a dial needle to show the furnace effect as a fraction of MaxEffect, interpolated between
 * MinAngles and MaxAngles. Each Update moves the displayed fraction toward the target. While
 * burning it uses RotationSpeed; otherwise it returns toward 0 at RotationOverheatSpeed. It sets
 * IsUpdatedEffect once the needle is within 0.01, which CoalFurnace waits on before shutting down
 * after an overheat.
 */
namespace Game.Laundry
{
	using SaveGame;
	using UnityEngine;

	public class CoalFurnaceDial : MonoBehaviour, ISaveble
	{
		public CoalFurnace CoalFurnace;
		public Vector3 MinAngles;
		public Vector3 MaxAngles;

		private float _currentPercentage;

		public float RotationSpeed = 20f;
		public float RotationOverheatSpeed = 50f;

		public bool IsUpdatedEffect { get; private set; }

		private void OnEnable()
		{
			this.IsUpdatedEffect = false;
			// Snaps to the current value on enable.
			this._currentPercentage = (float)this.CoalFurnace.CurrentEffectAmount / (float)this.CoalFurnace.MaxEffect;
		}

		private void Update()
		{
			// Speeds are in fraction per second: 20 at 60 fps moves about 0.33 per frame.
			this.UpdateCurrentPercentage(this.CoalFurnace.IsBurning ? this.RotationSpeed : this.RotationOverheatSpeed);
			this.transform.localRotation = Quaternion.Euler(this.CalculateAngleEuler(this._currentPercentage));
		}

		private void UpdateCurrentPercentage(float maxSpeed)
		{
			var actualPercentage = (float)this.CoalFurnace.CurrentEffectAmount / (float)this.CoalFurnace.MaxEffect;
			// When the fire is out, the needle returns to 0.
			var percentage = this.CoalFurnace.IsBurning ? actualPercentage : 0;
			this._currentPercentage = Mathf.MoveTowards(this._currentPercentage, percentage, maxSpeed * Time.deltaTime);
			this.IsUpdatedEffect = Mathf.Abs(percentage - this._currentPercentage) < 0.01f;
		}

		private Vector3 CalculateAngleEuler(float percentage)
		{
			// Vector3.Lerp clamps percentage to [0,1] and blends each Euler component, so 0.75
			// between 0 and 180 gives 135.
			return Vector3.Lerp(this.MinAngles, this.MaxAngles, percentage);
		}

		public void Save(SaveData saveData)
		{
			saveData.Put("CoalFurnaceDial_CurrentPercentage", this._currentPercentage);
		}

		public void Load(SaveData saveData)
		{
			this._currentPercentage = saveData.GetFloat("CoalFurnaceDial_CurrentPercentage", this._currentPercentage);
		}
	}
}
