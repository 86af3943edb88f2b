using UnityEngine;
using System.Collections.Generic;
using Characters.Player;

namespace MireVia
{
	/// <summary>
	/// This script is responsible for handling the candles that you can light up with a lighter.
	/// It will make sure that all candles attached to it will be lit as well. It also handles the turning off of all the candles.
	/// </summary>
	public class CandleLighter : MonoBehaviour, Game.IInteractable
	{
		public List<Candle> Candles;

		private Candle _firstCandle;

		/// <summary>
		/// Start is called before the first frame update
		/// </summary>
		private void Start()
		{
			// An empty list leaves _firstCandle null, so CanInteract will throw when it reads
			// IsChanging.
			if(Candles.Count > 0)
			{
				_firstCandle = Candles[0];
			}
			else
			{
				Debug.LogWarning("CandleLighter script in " + name + " has no candles!");
			}
		}

		public bool CanInteract(Director.Inventory.ItemData item)
		{
			// Only the first candle is checked; the others are taken to change in step with it.
			return item == null && !_firstCandle.IsChanging;
		}

		public bool CanInvestigate(Director.Inventory.ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if(_firstCandle != null)
			{
				// The first candle's state decides the whole group, so candles that differ from it
				// are forced into line.
				if(_firstCandle.IsOn)
				{
					foreach (Candle candle in Candles)
					{
						candle.Deactivate();
					}
				}
				else
				{
					foreach (Candle candle in Candles)
					{
						candle.Activate();
					}
				}
			}

			// The use counts as handled even when there are no candles.
			return true;
		}

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
			return PlayerCrosshair.InteractSymbol.Light;
        }
    }
}
