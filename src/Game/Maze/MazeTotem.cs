/*
 * Runs one rotating totem of the maze puzzle. The player puts one of six pebbles into its top and
 * turns the totem in 45-degree steps. The totem counts as unlocked when it rests at its lock angle
 * holding its correct pebble. Clicks change only a target rotation; Update turns the model toward
 * it and, once at rest, starts the pebble's symbol particles and sends the deferred report to
 * MazeSeal.TotemIsUnlocked. Adding or removing a pebble, which MazeTotemTop calls, reports at
 * once. MazeSeal and MazeTotemTop register themselves through the public properties and must be
 * set before pebbles or turns are used. Save and Load restore rotation, pebble, started and
 * enabled state, then replay the pebble insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Director.Inventory;
using Fabric;
using Sound;
using UnityEngine;
using Event = Fabric.Event;

namespace Game.Maze
{
    public class MazeTotem : MonoBehaviour, IInteractable, SaveGame.ISaveble
    {
        public enum MazeTotemLockDirection
        {
            North,
            NorthEast,
            East, 
            SouthEast,
            South,
            SouthWest,
            West,
            NorthWest
        }

        /// <summary>
        /// Saved as its int value, so reordering members changes what old saves load as; None means
        /// an empty socket.
        /// </summary>
        public enum MazeTotemPebble
        {
            Middle,
            Water,
            Mountain,
            Vines, 
            Extra1,
            Extra2,
            None
        }

        /// <summary>
        /// Direction the totem must face to count as unlocked; GetUnlockAngle turns it into a yaw.
        /// </summary>
        public MazeTotemLockDirection LockDegrees;
        
        public string EventOnUse;
        public string TopSpinSoundEvent = "TotemTopSpin";
        
        /// <summary>
        /// Trail and wisp effects stay hidden until StartTrail.
        /// </summary>
        public GameObject TrailParticleObject;
        public GameObject WispSpawnParticleObject;

        public SoundEvent SymbolStartSound;
        public SoundEvent SymbolSound;
        public SoundEvent AddPebbleSound;
        
        public GameObject TrailWisp;

        public MazeSeal MazeSeal { get; set; }
        public ParticleSystem ParticleMiddle;
        public ParticleSystem ParticleWater;
        public ParticleSystem ParticleMountain;
        public ParticleSystem ParticleVines;
        public ParticleSystem ParticleExtra1;
        public ParticleSystem ParticleExtra2;
        
        public GameObject PebbleMiddle,PebbleWater,PebbleMountain,PebbleVines, PebbleExtra1, PebbleExtra2;

        public ItemData PebbleItemMiddle,PebbleItemWater,PebbleItemMountain,PebbleItemVines,PebbleItemExtra1, PebbleItemExtra2;
        public ParticleSystem BackgroundParticle;
        
        /// <summary>
        /// Pebble that, together with the lock angle, unlocks this totem.
        /// </summary>
        public MazeTotemPebble CorrectPebble;

        public MazeTotemPebble CurrentPebble { get; private set; }

        /// <summary>
        /// Yaw the totem is turning to or resting at; clicks change this and Update moves the
        /// transform after it.
        /// </summary>
        private Quaternion _targetRotation;
        /// <summary>
        /// The totem's own collider is enabled only while a pebble is in, the same moment the top's
        /// box collider shrinks back to its original size.
        /// </summary>
        private Collider _collider;
        
        private bool _hasStone;
        private bool _hasCorrectStone;
        /// <summary>
        /// _started means the totem has been turned at least once and is saved, and symbols never
        /// show before it. _skipTrail is set on load for a totem saved disabled. _pendingSealReport
        /// marks a turn whose report waits until it comes to rest.
        /// </summary>
        private bool _started;
        private bool _hasInvestigated;
        private bool _skipTrail;
        private bool _pendingSealReport;

        /// <summary>
        /// Particle systems under the current pebble's symbol, rebuilt by SwitchParticles;
        /// CanStartParticles reads its first entry.
        /// </summary>
        private List<ParticleSystem> _currentSymbolParticles = new List<ParticleSystem>();

        private void OnEnable()
        {
            // Taking the present rotation as target means nothing turns on enable. This runs on
            // every enable and also resets CurrentPebble to None.
            _targetRotation = transform.localRotation;
            TrailParticleObject.SetActive(false);
            WispSpawnParticleObject.SetActive(false);
            CurrentPebble = MazeTotemPebble.None;
            _collider = GetComponent<Collider>();
            _collider.enabled = false;
        }

        /// <summary>
        /// All three conditions must hold: not mid-turn, target yaw within 1 degree of the lock
        /// angle, and the correct pebble.
        /// </summary>
        public bool Unlocked
        {
            get
            {
                // eulerAngles.y is in 0 to 360, so the difference is wrapped so a yaw reported
                // near 360 still matches a North lock.
                if (_targetRotation == transform.localRotation && Mathf.Abs(Mathf.DeltaAngle(_targetRotation.eulerAngles.y, GetUnlockAngle())) < 1f && _hasCorrectStone) return true;
                return false;
            }
        }

        /// <summary>
        /// Set by MazeTotemTop.OnEnable; OnMazeUnlocked and Load enable or disable the top through
        /// it.
        /// </summary>
        public MazeTotemTop MazeTotemTop { get; set; }

        private float GetUnlockAngle()
        {
            // NorthEast has no arm and falls to the default of 315, as would any other value. A
            // South lock needs yaw 180, where CanStartParticles shows no symbols.
            return LockDegrees switch
            {
                MazeTotemLockDirection.North => 0f,
                MazeTotemLockDirection.NorthWest => 45f,
                MazeTotemLockDirection.West => 90f,
                MazeTotemLockDirection.SouthWest => 135f,
                MazeTotemLockDirection.South => 180f,
                MazeTotemLockDirection.SouthEast => 225f,
                MazeTotemLockDirection.East => 270f,
                _ => 315f
            };
        }

        private void OnDisable()
        {
            // Stops the looping symbol sound that StartParticleSystems began when the totem is
            // disabled, as happens when the seal opens.
            AudioManager.QueueEvent(SymbolSound, EventAction.StopSound, BackgroundParticle.gameObject);
        }
        
        private void StopParticleSystems()
        {
            // Also runs before every turn, so symbols and sound go dark while the totem moves.
            AudioManager.QueueEvent(SymbolSound, EventAction.StopSound, BackgroundParticle.gameObject);
            ParticleMiddle.gameObject.SetActive(false);
            ParticleMountain.gameObject.SetActive(false);
            ParticleWater.gameObject.SetActive(false);
            ParticleVines.gameObject.SetActive(false);
            ParticleExtra1.gameObject.SetActive(false);
            ParticleExtra2.gameObject.SetActive(false);
            BackgroundParticle.gameObject.SetActive(false);
        }
        
        private void StartParticleSystems()
        {
            // Plays both the looping symbol sound and the one-shot start sound.
            AudioManager.QueueEvent(SymbolSound, EventAction.PlaySound, BackgroundParticle.gameObject);
            AudioManager.QueueEvent(SymbolStartSound, EventAction.PlaySound, BackgroundParticle.gameObject);

            foreach (var symbol in _currentSymbolParticles)
            {
                symbol.gameObject.SetActive(true);
                symbol.Play();
            }
            
            BackgroundParticle.gameObject.SetActive(true);
            BackgroundParticle.Play();
        }

        private void Update()
        {
            if (_targetRotation != transform.localRotation)
            {
                // Turn speed grows with the remaining angle: 45 degrees per second plus 30 for
                // each 45 degrees left. From 90 degrees away it turns at 105 per second, and from
                // 10 degrees away at about 51.7.
                var differenceAngle = Mathf.Abs(Quaternion.Angle(transform.localRotation, _targetRotation));
                var bonusSpeed = differenceAngle / 45 * 30;

                // Within 0.1 degrees the rotation is snapped onto the target, so the equality
                // check above ends the turn.
                if (Mathf.Abs(differenceAngle) < 0.1f)
                {
                    transform.localRotation = _targetRotation;
                }
                else
                {
                    transform.localRotation = Quaternion.RotateTowards(transform.localRotation, _targetRotation, (45 + bonusSpeed) * Time.deltaTime);
                }
            }
            else
            {
                // At rest, symbols restart and MagicIsReal runs each time CanStartParticles
                // allows, which is after a turn or pebble change left them stopped.
                if (CanStartParticles())
                {
                    StartParticleSystems();
                    Director.Manuscriptor.RunEvent("MagicIsReal");
                }
                // The report waits for the turn to finish, because Unlocked is false while the
                // rotation differs from the target. Several clicks during one turn give one
                // report.
                if (_pendingSealReport)
                {
                    _pendingSealReport = false;
                    MazeSeal.TotemIsUnlocked(this, Unlocked);
                }
            }
        }

        private bool CanStartParticles()
        {
            // Returns false before the first turn or without a pebble. The isPlaying check stops a
            // restart every frame and needs a non-empty symbol list, which SwitchParticles fills
            // when a pebble goes in. A target yaw within 2 degrees of 180, such as 179, shows no
            // symbols; 135 does.
            if (!_started || !_hasStone) return false;
            if (_currentSymbolParticles[0].isPlaying) return false;
            return Mathf.Abs(_targetRotation.eulerAngles.y - 180) > 2f;
        }

        public bool CanInteract(ItemData item)
        {
            // Only turning goes through here: an empty hand, a pebble in, and the totem still
            // enabled.
            return enabled && item == null && _hasStone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public void AddPebble(ItemData pebble)
        {
            // An item that is none of the six stays None and makes ActivatePebble throw before the
            // sound plays; MazeTotemTop passes only the six pebble items.
            var pebbleSort = MazeTotemPebble.None;
            if (pebble == PebbleItemMiddle)
            {
                pebbleSort = MazeTotemPebble.Middle;
            }
            else if (pebble == PebbleItemWater)
            {
                pebbleSort = MazeTotemPebble.Water;
            }
            else if (pebble == PebbleItemMountain)
            {
                pebbleSort = MazeTotemPebble.Mountain;
            }
            else if (pebble == PebbleItemVines)
            {
                pebbleSort = MazeTotemPebble.Vines;
            }
            else if (pebble == PebbleItemExtra1)
            {
                pebbleSort = MazeTotemPebble.Extra1;
            }
            else if (pebble == PebbleItemExtra2)
            {
                pebbleSort = MazeTotemPebble.Extra2;
            }
            
            ActivatePebble(pebbleSort);
            AudioManager.QueueEvent(AddPebbleSound, EventAction.PlaySound, gameObject);
        }

        private void ActivatePebble(MazeTotemPebble pebbleSort)
        {
            // Shows the pebble model but hides no other one; MazeTotemTop only adds to an empty
            // socket.
            switch (pebbleSort)
            {
                case MazeTotemPebble.Middle:
                    PebbleMiddle.SetActive(true);
                    SwitchParticles(ParticleMiddle);
                    break;
                case MazeTotemPebble.Water:
                    PebbleWater.SetActive(true);
                    SwitchParticles(ParticleWater);
                    break;
                case MazeTotemPebble.Mountain:
                    PebbleMountain.SetActive(true);
                    SwitchParticles(ParticleMountain);
                    break;
                case MazeTotemPebble.Vines:
                    PebbleVines.SetActive(true);
                    SwitchParticles(ParticleVines);
                    break;
                case MazeTotemPebble.Extra1:
                    PebbleExtra1.SetActive(true);
                    SwitchParticles(ParticleExtra1);
                    break;
                case MazeTotemPebble.Extra2:
                    PebbleExtra2.SetActive(true);
                    SwitchParticles(ParticleExtra2);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // State is set before the report so Unlocked sees the new pebble. The report is
            // immediate because no turn is involved.
            CurrentPebble = pebbleSort;
            _hasStone = true;
            _hasCorrectStone = pebbleSort == CorrectPebble;
            MazeSeal.TotemIsUnlocked(this, Unlocked);
            _collider.enabled = true;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon)
        {
            // Turning needs the interact crosshair; with any other icon nothing happens.
            if (CanInteract(pickedUpItem))
            {
                if (icon == PlayerCrosshair.CrosshairType.Interact)
                {
                    RotateTotem(playerInteractData);
                    if (TopSpinSoundEvent.Length > 0)
                    {
                        AudioManager.QueueEvent(TopSpinSoundEvent, EventAction.PlaySound, gameObject);   
                    }
                    
                    // EventOnUse runs on the first turn only; Save doesn't store this flag.
                    if (!_hasInvestigated)
                    {
                        _hasInvestigated = true;
                        Director.Manuscriptor.RunEvent(EventOnUse);   
                    }
                }
            }
            
            // True for an empty hand even when nothing happened.
            return pickedUpItem == null;
        }

        private void RotateTotem(PlayerCamera.PlayerInteractData playerInteractData)
        {
            // Particles go off for the turn and come back in Update once it ends, unless the new
            // yaw is near 180.
            StopParticleSystems();
            _started = true;
            _pendingSealReport = true;
            // Steps from the target, not the live rotation, so two clicks during one turn add up
            // to 90 degrees. From yaw 0 a left click gives -45, which reads back as 315.
            var rotatingLeft = IsRotatingLeft(playerInteractData.rayStart, playerInteractData.hit.point);
            var rotation = _targetRotation.eulerAngles;
            rotation.y += rotatingLeft ? -45 : 45;
            _targetRotation = Quaternion.Euler(rotation);
        }

        private bool IsRotatingLeft(Vector3 rayStartPoint, Vector3 intersectPoint)
        {
            // Both directions are flattened to the horizontal plane. The cross product's y is
            // positive when the totem's centre lies to the right of the aimed point as seen from
            // above, meaning its left half was clicked. For example, ray (0,0,1) with centre
            // direction (1,0,0) gives y = 1 and a -45 degree step.
            var rayDirection = Vector3.Normalize(intersectPoint - rayStartPoint);
            var flatRayDirection = Vector3.ProjectOnPlane(rayDirection, Vector3.up).normalized;
            var camDirection = Vector3.Normalize(transform.position - rayStartPoint);
            var flatCamDirection = Vector3.ProjectOnPlane(camDirection, Vector3.up).normalized;
            var rightSide = Vector3.Cross(flatRayDirection, flatCamDirection);
            return rightSide.y > 0;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return IsRotatingLeft(rayStartPosition, intersectPosition)
                ? PlayerCrosshair.InteractSymbol.RotationLeft
                : PlayerCrosshair.InteractSymbol.RotationRight;
        }

        public void OnMazeUnlocked()
        {
            // Disabling the top locks the pebble in, since MazeTotemTop.CanInteract then refuses.
            StopParticleSystems();
            MazeTotemTop.enabled = false;
        }

        public void StartTrail()
        {
            // Load sets _skipTrail for a totem saved disabled, so an already opened puzzle doesn't
            // replay the trail.
            if (_skipTrail) return;
            WispSpawnParticleObject.SetActive(true);
            TrailParticleObject.SetActive(true);
        }

        private void SwitchParticles(ParticleSystem newParticleSystem)
        {
            // All six symbols go dark first, so only the new pebble's symbol can show.
            ParticleMiddle.gameObject.SetActive(false);
            ParticleMountain.gameObject.SetActive(false);
            ParticleWater.gameObject.SetActive(false);
            ParticleVines.gameObject.SetActive(false);
            ParticleExtra1.gameObject.SetActive(false);
            ParticleExtra2.gameObject.SetActive(false);
            
            _currentSymbolParticles.Clear();
            _currentSymbolParticles = newParticleSystem.GetComponentsInChildren<ParticleSystem>().ToList();
            
            // Before the first turn, or with the target near 180, the symbols stay off here and
            // Update decides later. Playing them here means Update finds the first one playing and
            // doesn't start them again.
            if (_started)
            {
                if (Mathf.Abs(_targetRotation.eulerAngles.y-180) > 2f)
                {
                    newParticleSystem.gameObject.SetActive(true);
                    foreach (var newParticle in _currentSymbolParticles)
                    {
                        newParticle.gameObject.SetActive(true);
                        newParticle.Play();
                    }
                    BackgroundParticle.gameObject.SetActive(true);
                    BackgroundParticle.Play();
                    
                    // A totem loaded disabled gets no start sound, and Load then stops its
                    // particles.
                    if (this.enabled)
                        AudioManager.QueueEvent(SymbolStartSound, EventAction.PlaySound, BackgroundParticle.gameObject);
                }
            }
        }

        public void RemovePebble()
        {
            // Gives the pebble back through the Inventory on the root object named Director.
            var inventory = GameObject.Find("/Director").GetComponent<Inventory>();

            // With CurrentPebble None this throws before anything changes; MazeTotemTop calls it
            // only with a pebble in.
            switch (CurrentPebble)
            {
                case MazeTotemPebble.Middle:
                    PebbleMiddle.SetActive(false);
                    inventory.PickupItem(PebbleItemMiddle);
                    break;
                case MazeTotemPebble.Water:
                    PebbleWater.SetActive(false);
                    inventory.PickupItem(PebbleItemWater);
                    break;
                case MazeTotemPebble.Mountain:
                    PebbleMountain.SetActive(false);
                    inventory.PickupItem(PebbleItemMountain);
                    break;
                case MazeTotemPebble.Vines:
                    PebbleVines.SetActive(false);
                    inventory.PickupItem(PebbleItemVines);
                    break;
                case MazeTotemPebble.Extra1:
                    PebbleExtra1.SetActive(false);
                    inventory.PickupItem(PebbleItemExtra1);
                    break;
                case MazeTotemPebble.Extra2:
                    PebbleExtra2.SetActive(false);
                    inventory.PickupItem(PebbleItemExtra2);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            StopParticleSystems();

            // With no pebble Unlocked is false, so the report clears this totem's flag at the
            // seal.
            CurrentPebble = MazeTotemPebble.None;
            _hasStone = false;
            _hasCorrectStone = false;
            MazeSeal.TotemIsUnlocked(this, Unlocked);
            _collider.enabled = false;
        }

        public void Save(SaveGame.SaveData saveData)
        {
            // The target, not the live rotation, is saved, so a save made mid-turn loads at the
            // end of that turn.
            saveData.Put("MazeTotem_TargetRotation", _targetRotation);
            saveData.Put("MazeTotem_CurrentPebble", (int) CurrentPebble);
            saveData.Put("MazeTotem_Enabled", enabled);
            saveData.Put("MazeTotem_Started", _started);
        }

        public void Load(SaveGame.SaveData saveData)
        {
            // _started is read first so the replayed insert can show symbols at once. Transform
            // and target are then set equal so the totem loads at rest.
            _started = saveData.GetBool("MazeTotem_Started", _started);
            _targetRotation = saveData.GetQuaternion("MazeTotem_TargetRotation", _targetRotation);
            transform.localRotation = _targetRotation;
            CurrentPebble = (MazeTotemPebble)saveData.GetInt("MazeTotem_CurrentPebble", (int)CurrentPebble);
            enabled = saveData.GetBool("MazeTotem_Enabled", enabled);
            // Only a totem saved disabled skips its trail.
            _skipTrail = !enabled;
            // Replaying the insert restores the pebble model, collider and particles and reports
            // to MazeSeal, so MazeSeal must already be set.
            if (CurrentPebble != MazeTotemPebble.None) ActivatePebble(CurrentPebble);
            MazeTotemTop.enabled = enabled;
            // The replay may have started a disabled totem's particles, so they are stopped again.
            if (!enabled)
            {
                StopParticleSystems();
            }
        }
    }
}
