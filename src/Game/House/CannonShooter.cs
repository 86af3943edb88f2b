/*
 * Drives a cannon that takes in a pickupable bottle, either when the bottle enters the trigger or
 * when the player's held pickupable is inside the box collider. Update then turns and slides the
 * bottle into firing position over several frames. Shoot fires only when the cannon is loaded and
 * off cooldown. Unless Unbreak or Load has already marked the first shot as done, the first shot
 * is a weak break-down shot. After that, shots only run IsBrokenEvent until SpringItem repairs the
 * cannon; once repaired, each shot throws the bottle at Force and plays the shoot animation and
 * then the reset animation. CellarCrane hides the whole cannon through SetHasBox, and the mode,
 * cooldown, placement and repair flags are saved.
 */
using System.Collections;
using Characters.Player;
using Director;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Game.House
{
	public class CannonShooter : MonoBehaviour, IInteractable, ISaveble
	{
		private const float MinRotationAngleSimilarity = 0.1f;
		/// <summary>
		/// The layer given back to the bottle when it is fired; while the bottle sits in the cannon
		/// it is on DefaultLayer.
		/// </summary>
		private const int PickupableLayer = 13;
		private const int DefaultLayer = 0;
		public Transform StandTransform;
		public Transform LanternPosition;
		public Animation Animation;
		public GameObject RepairedSpring;
		public GameObject BreakingSpring;
		public GameObject SpringNotBreak;
		public string BrokenAnimationName;
		public string ShootAnimationName;
		public string ResetAnimationName;
		public Vector3 ObjectRotationAngles;
		public string IsBrokenEvent;
		public string BreaksDownEvent;
		public string FixedEvent;
		public ItemData SpringItem;
		public SoundEvent LoadBottleSound;
		public SoundEvent ShootSound;
		public SoundEvent BreakSound;
		public SoundEvent RepairSound;


		public float ShootAnimationSpeed = 1f;
		public float ResetAnimationSpeed = 1f;
		public float Force = 1000f;
		public float BrokenForce = 300f;
		public float MoveSpeed = 2f;
		/// <summary>
		/// The value is negative, so the firing spot lies behind the cannon's origin along its
		/// right axis, which is also the throw direction; with -0.24 the spot is 0.24 units back.
		/// </summary>
		public float ShootPositionForwardAmount = -0.24f;
		public float MinIntervalBetweenShots = 1f;
		public float RotationSpeed = 300f;

		private IPickupable _objectInCannon;
		private Rigidbody _objectInCannonRigidbody;
		private Transform _transformToMove;
		private bool _isLoaded;
		private bool _canShoot = true;
		private BoxCollider _boxCollider;
		private Vector3 _originalParentRotation;
		private bool _rotated;
		private bool _moved;
		private bool _isBroken;
		private bool _doneFirstShoot;
		private bool _hasBox;
		public bool InShootMode { get; set; }

		private void Start()
		{
			_boxCollider = GetComponent<BoxCollider>();
			_originalParentRotation = transform.parent.localEulerAngles;
		}

		private Vector3 GetShootPosition()
		{
			return transform.position + transform.right * ShootPositionForwardAmount;
		}

		private void Update()
		{
			if (_objectInCannon != null && !_isLoaded)
			{
				Load();
			}
			else if (_objectInCannon == null)
			{
				var pickupable = PlayerCamera.Instance.Pickupable;
				if (pickupable == null)
				{
					return;
				}
				// Uses the world-space bounding box of the collider, so a held bottle is taken as
				// soon as its position enters that box, without needing the trigger.
				if (_boxCollider.bounds.Contains(PlayerCamera.Instance.Pickupable.Transform.position))
				{
					AddObject(PlayerCamera.Instance.Pickupable.Transform.gameObject);
					// Cleared so that Load runs both placement steps again for the new object.
					_rotated = false;
					_moved = false;
				}
			}
		}

		private void Load()
		{
			if (!_rotated)
			{
				Rotate();
			}

			if (!_moved)
			{
				Move();
			}

			// Rotate and Move advance in the same frame, a finished step is skipped, and loading
			// ends only once both steps are done. For example, turning 90 degrees at 300 degrees
			// per second takes about 0.3 s.
			_isLoaded = _rotated && _moved;
		}

		private void Move()
		{
			Vector3 target = GetShootPosition();

			_transformToMove.position = Vector3.MoveTowards(_transformToMove.position, target, Time.deltaTime * MoveSpeed);

			_moved = Vector3.Distance(_transformToMove.position, target) < 0.01f;
		}

		private void Rotate()
		{
			// This is a local rotation relative to the cannon, because AddObject parents the
			// object to the cannon.
			_transformToMove.localRotation = Quaternion.RotateTowards(_transformToMove.localRotation, Quaternion.Euler(ObjectRotationAngles), Time.deltaTime * RotationSpeed);
			float rotationAngleDifference = Quaternion.Angle(_transformToMove.localRotation, Quaternion.Euler(ObjectRotationAngles));
			_rotated = rotationAngleDifference < MinRotationAngleSimilarity;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (_objectInCannon == null && other.tag.Equals("Pickupable"))
			{
				AddObject(other.gameObject);
				_rotated = false;
				_moved = false;
			}
		}

		private void AddObject(GameObject otherGameObject)
		{
			_objectInCannon = otherGameObject.GetComponent<IPickupable>();
			_objectInCannon.ActivateRigidBody();
			_objectInCannonRigidbody = _objectInCannon.RigidBody;
			_transformToMove = _objectInCannon.Transform;
			_transformToMove.parent = transform;
			if (_objectInCannon.IsPickuped)
			{
				_objectInCannon.Drop(false);
			}

			// The rigidbody is made kinematic with gravity off and velocity zero, so physics does
			// not fight the per-frame moves made by Load.
			_objectInCannonRigidbody.velocity = Vector3.zero;
			_objectInCannonRigidbody.isKinematic = true;
			_objectInCannonRigidbody.useGravity = false;
			_objectInCannon.SetLayer(DefaultLayer);
			_isLoaded = false;
			
			AudioManager.QueueEvent(LoadBottleSound, gameObject:otherGameObject);
		}

		private void OnTriggerExit(Collider other)
		{
			// Forgets the object once it leaves the trigger, for example after it has been fired,
			// which lets Update and OnTriggerEnter accept a new object.
			if (_objectInCannon != null && other.transform == _objectInCannon.Transform)
			{
				RemoveObject();
			}
		}

		private void RemoveObject()
		{
			_objectInCannon = null;
			_objectInCannonRigidbody = null;
			_isLoaded = false;
		}

		public void Shoot()
		{
			if (IsLoaded())
			{
				// Until _doneFirstShoot is set, the shot breaks the cannon. After that, a broken
				// cannon leaves the bottle in place and only runs IsBrokenEvent.
				if (!_doneFirstShoot)
				{
					BreakDown();
				}
				else if (_isBroken)
				{
					Manuscriptor.RunEvent(IsBrokenEvent);
				}
				else
				{
					ShootBottle();
				}
			}
		}

		private void ShootBottle()
		{
			_objectInCannon.Transform.parent = _objectInCannon.Transform.GetComponent<BreakableBottle>().Dispenser.transform;
			_objectInCannon.ActivateRigidBody();
			_objectInCannon.Throw(transform.right * Force);
			_objectInCannon.SetLayer(PickupableLayer);
			StartCoroutine(WaitForShoot());
			// Arms the bottle 0.05 s after the throw; collisions before then do not break it,
			// because IsShot is still false.
			StartCoroutine(ActivateBreakableBottle(_objectInCannon));
			Animation.Play(ShootAnimationName);
			// The speed is set on the state that has just started, so it scales this playback.
			Animation[ShootAnimationName].speed = ShootAnimationSpeed;
			StartCoroutine(WaitToRunResetAnimation());
			AudioManager.QueueEvent(ShootSound, gameObject:gameObject);
		}

		private void BreakDown()
		{
			_objectInCannon.Transform.parent = _objectInCannon.Transform.GetComponent<BreakableBottle>().Dispenser.transform;
			_objectInCannon.ActivateRigidBody();
			// Thrown with BrokenForce and never armed through ActivateBreakableBottle, so this
			// bottle does not break on impact.
			_objectInCannon.Throw(transform.right * BrokenForce);
			_objectInCannon.SetLayer(PickupableLayer);
			StartCoroutine(WaitForShoot());
			_doneFirstShoot = true;
			_isBroken = true;
			Manuscriptor.RunEvent(BreaksDownEvent);
			AudioManager.QueueEvent(BreakSound, gameObject:gameObject);
			Animation.Play(BrokenAnimationName);
			StartCoroutine(WaitForBreakAnimation());
			AudioManager.QueueEvent(ShootSound, gameObject:gameObject);
		}

		public bool IsLoaded()
		{
			// _canShoot stays false for MinIntervalBetweenShots seconds after each shot, which is
			// 1 s by default.
			return _objectInCannon != null && _isLoaded && _canShoot;
		}
		
		private IEnumerator WaitForShoot()
		{
			_canShoot = false;
			yield return new WaitForSeconds(MinIntervalBetweenShots);
			_canShoot = true;
		}

		public bool CanInteract(ItemData item)
		{
			// Empty hands enter shoot mode. Holding an item is allowed only while the cannon is
			// broken, and UseItem then accepts only SpringItem and returns false for anything
			// else. When hidden behind the crate or already in shoot mode, nothing is allowed.
			return !InShootMode && !_hasBox && ((_isBroken && item != null) || (item == null));
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{

			if (pickedUpItem == null)
			{
				PlayerCamera.Instance.SetMovementState(Characters.Player.MovementState.PlayerMovementState.MovementState.Shoot, null);
				// Stays true until it is set through the property, CanInteract refuses in the
				// meantime, and the flag is saved.
				InShootMode = true;
				return true;
			}
			else if (_isBroken && pickedUpItem == SpringItem)
			{
				_isBroken = false;
				Manuscriptor.RunEvent(FixedEvent);
				AudioManager.QueueEvent(RepairSound, gameObject:gameObject);
				RepairedSpring.SetActive(true);
				SpringNotBreak.SetActive(false);
				return true;
			}

			return false;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		public void Unbreak()
		{
			_isBroken = false;
			// Leaves the cannon repaired with the first shot counted, so the next loaded Shoot
			// fires normally.
			_doneFirstShoot = true;
			BreakingSpring.SetActive(false);
			RepairedSpring.SetActive(true);
			SpringNotBreak.SetActive(false);
		}

		public void SetHasBox(bool hasBox)
		{
			// Deactivating the object stops Update, the triggers and any running coroutines on it.
			gameObject.SetActive(!hasBox);
			_hasBox = hasBox;
			if (hasBox)
			{
				// Reset rotation
				transform.parent.localEulerAngles = _originalParentRotation;
			}
		}
		
		private IEnumerator ActivateBreakableBottle(IPickupable objectInCannon)
		{
			yield return new WaitForSeconds(0.05f);
			BreakableBottle breakableBottle = objectInCannon.Transform.GetComponent<BreakableBottle>();
			breakableBottle.enabled = true;
			breakableBottle.IsShot = true;
		}

		private IEnumerator WaitToRunResetAnimation()
		{
			while (Animation.isPlaying)
			{
				yield return null;
			}
			Animation.Play(ResetAnimationName);
			Animation[ResetAnimationName].speed = ResetAnimationSpeed;
		}
		
		private IEnumerator WaitForBreakAnimation()
		{
			while (Animation.isPlaying)
			{
				yield return null;
			}
			BreakingSpring.SetActive(false);
		}

		/// <summary>
		/// Stores flags only; the loaded object itself is not part of the save.
		/// </summary>
		public void Save(SaveData saveData)
		{
			saveData.Put("CannonShooter_InShootMode", InShootMode);
			saveData.Put("CannonShooter_CanShoot", _canShoot);
			saveData.Put("CannonShooter_Rotated", _rotated);
			saveData.Put("CannonShooter_Moved", _moved);
			saveData.Put("CannonShooter_IsBroken", _isBroken);
			saveData.Put("CannonShooter_DoneFirstShoot", _doneFirstShoot);
			saveData.Put("CannonShooter_hasBox", _hasBox);
		}
		
		public void Load(SaveData saveData)
		{
			InShootMode = saveData.GetBool("CannonShooter_InShootMode", InShootMode);
			_canShoot = saveData.GetBool("CannonShooter_CanShoot", _canShoot);
			// A saved cooldown is restarted for a full interval if the object is active. An
			// inactive object cannot start coroutines, so in that case the cooldown is dropped
			// instead.
			if (!_canShoot)
			{
				if (isActiveAndEnabled)
				{
					StartCoroutine(WaitForShoot());
				}
				else
				{
					_canShoot = true;
				}
			}
			_rotated = saveData.GetBool("CannonShooter_Rotated", _rotated);
			_moved = saveData.GetBool("CannonShooter_Moved", _moved);
			_isBroken = saveData.GetBool("CannonShooter_IsBroken", _isBroken);
			_doneFirstShoot = saveData.GetBool("CannonShooter_DoneFirstShoot", _doneFirstShoot);
			_hasBox = saveData.GetBool("CannonShooter_hasBox", _hasBox);
		}
	}
}
