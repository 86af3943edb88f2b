/*
 * Watches a trigger area for a box tagged "Movable". The switch has to be idle at one of its two
 * middle settings. While a box is in the area under those conditions, the box is locked in place:
 * kinematic, Movable disabled and collider off. The pool blockers are also switched to the variant
 * with the box. If the box leaves or the setting changes, ResetPuzzle unlocks the box. Only
 * _isDone is saved.
 */
namespace Game.Laundry
{
	using SaveGame;
	using UnityEngine;

	public class WaterPoolBoxArea : MonoBehaviour, ISaveble
	{
		public WaterPoolSwitch WaterPoolSwitch;
	
		private bool _hasBox;
		private bool _hasSetBox;
		private GameObject _box;
		private bool _isDone;

		private void Start()
		{
		}

		private void Update()
		{
			// Nothing is decided while the switch is moving.
			if (this.WaterPoolSwitch.IsChanging)
			{
				return;
			}

			if (this._hasBox)
			{
				if (this.WaterPoolSwitch.CurrentSetting == WaterPoolSwitch.WaterPoolSetting.MiddleOne ||
				    this.WaterPoolSwitch.CurrentSetting == WaterPoolSwitch.WaterPoolSetting.MiddleTwo)
				{
					if (!this._hasSetBox)
					{
						this.OnPuzzleDone();
					}
					// Already locked; stays as is.
					return;
				}
			}

			// Reached when there is no box or the setting is not a middle one.
			if (this._hasSetBox)
			{
				this.ResetPuzzle();
			}
		}

		private void ResetPuzzle()
		{
			this._box.GetComponent<Rigidbody>().isKinematic = false;
			this._box.GetComponent<Movable>().Disabled = false;
			this._box.GetComponent<Collider>().enabled = true;
			this._hasSetBox = false;
			this._isDone = false;
		}

		private void OnPuzzleDone()
		{
			Debug.Log("Box in place");
			this._hasSetBox = true;
			this._box.GetComponent<Rigidbody>().isKinematic = true;
			this._box.GetComponent<Movable>().Disabled = true;
			this._box.GetComponent<Collider>().enabled = false;
			this.WaterPoolSwitch.BlockerPoolLeftWithBox.SetActive(true);
			this.WaterPoolSwitch.BlockerPoolLeft.SetActive(false);
			this.WaterPoolSwitch.BlockerLedge.SetActive(false);
			this._isDone = true;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Movable"))
			{
				this._hasBox = true;
				// The last Movable to enter becomes the box, and any Movable leaving clears
				// _hasBox.
				this._box = other.gameObject;
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Movable"))
			{
				this._hasBox = false;
			}
		}

		public void Save(SaveData saveData)
		{
			saveData.Put("WaterPoolBoxArea_IsDone", this._isDone);
		}

		public void Load(SaveData saveData)
		{
			this._isDone = saveData.GetBool("WaterPoolBoxArea_IsDone", this._isDone);
		}
	}
}
