/*
 * Holds how much effect a coal piece adds to the furnace, and saves and restores that value.
 */
using SaveGame;
using UnityEngine;

namespace Game.Laundry
{
	public class Coal : MonoBehaviour, ISaveble
	{
		public int EffectValue = 10;

		public void Save(SaveData saveData)
		{
			saveData.Put("Coal_Effect", EffectValue);
		}

		public void Load(SaveData saveData)
		{
			EffectValue = saveData.GetInt("Coal_Effect", EffectValue);
		}
	}
}
