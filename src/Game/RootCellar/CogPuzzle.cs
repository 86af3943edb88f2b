/*
 * Controls a gear-chain puzzle. The player investigates it to enter a cog-placing view, then moves
 * cogs between CogConnection sockets, whose colliders are enabled only while a cog is held.
 * IsPuzzleFinished walks the meshing cogs out from FirstCog, starting each one turning in the
 * direction opposite to the cog that drives it, and reports whether LastCog was reached.
 * PuzzleIsDone is set by that walk and is saved and loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Characters.Player.MovementState;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.RootCellar
{
    public class CogPuzzle : MonoBehaviour, IInteractable, ISaveble
    {
        public CogWheel FirstCog;
        public CogWheel LastCog;
        public Transform PlayerTarget;
        public Transform LanternPosition;
        /// <summary>
        /// Active whenever the player is not inside the puzzle view.
        /// </summary>
        public GameObject PlayerBlocker;
        public GameObject Cogs;
        public GameObject Connections;
        public GameObject CogBackground;
        public GameObject BigCogSoundSource;
        public string OnCompleteEvent;
        public string OnNotCompleteEvent;

        public SoundEvent PlacedCogSound;
        public SoundEvent RotatingCogsSound;
        public SoundEvent RotatingBigCogsSound;
        public SoundEvent FallSound;

        public float ConnectionForwardOffset = 0.1f;

        // Private, not saved
        private List<CogWheel> _checkedCogs;
        private List<CogConnection> _connections;

        private const float ConnectedRadiusMultiplier = 1.2f; 

        public bool PuzzleIsDone { get; private set; }
        public List<CogWheel> AllCogWheels { get; private set; }
        
        private void Start()
        {
            // Sets up the back reference from each cog and turns off every socket collider,
            // because nothing is held at the start.
            PlayerBlocker.SetActive(true);
            AllCogWheels = Cogs.GetComponentsInChildren<CogWheel>().ToList();
            _checkedCogs = new List<CogWheel>(10);
            foreach (CogWheel cogWheel in AllCogWheels)
            {
                cogWheel.CogPuzzle = this;
            }
            
            _connections = Connections.GetComponentsInChildren<CogConnection>().ToList();
            DroppedCog();
        }

        public bool CanInteract(ItemData item)
        {
            return false;
        }

        public bool CanInvestigate(ItemData item)
        {
            return item == null && !PuzzleIsDone;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem == null)
            {
                PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.PlaceCog, this);
                return true;
            }

            return false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public void StopRotatingCogs()
        {
            foreach (CogWheel cogWheel in AllCogWheels)
            {
                cogWheel.StopRotating();
            }
        }
        
        /// <summary>
        /// Returns to first-person movement only if the player is still in the cog-placing state.
        /// </summary>
        public void FinishPuzzle()
        {
            if (PlayerCamera.Instance.CurrentMovementState == PlayerMovementState.MovementState.PlaceCog)
            {
                PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.FPS, null);
            }
        }

        /// <summary>
        /// The puzzle object reappears for a new investigation only while it is unsolved.
        /// </summary>
        public void OnExitPuzzle()
        {
            if (!PuzzleIsDone)
            {
                gameObject.SetActive(true);
            }

            PlayerBlocker.SetActive(true);
            
        }

        public void OnEnterPuzzle()
        {
            gameObject.SetActive(false);
            PlayerBlocker.SetActive(false);
        }

        /// <summary>
        /// Rejects a placement if it overlaps any other cog that reports HasConnection; the cog
        /// being placed is skipped so it is not compared with itself.
        /// </summary>
        public bool CanPlaceCog(CogWheel cogWheelToPlace)
        {
            foreach (CogWheel cogWheel in AllCogWheels)
            {
                if (cogWheel.HasConnection && cogWheel != cogWheelToPlace &&
                    IsTooClose(cogWheelToPlace, cogWheel))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Overlap means the distance between centers is at most the sum of the radii. For two cogs
        /// of radius 0.5, any distance up to 1.0 is too close.
        /// </summary>
        private static bool IsTooClose(CogWheel cogWheelToPlace, CogWheel cogWheel)
        {
            return Vector3.Distance(cogWheelToPlace.transform.position, cogWheel.transform.position) <=
                          cogWheelToPlace.Radius + cogWheel.Radius;
        }
        
        /// <summary>
        /// Meshing uses radii enlarged by 1.2. Two cogs of radius 0.5 mesh up to a distance of 1.2,
        /// so the valid gap lies between 1.0 and 1.2.
        /// </summary>
        public static bool IsConnected(CogWheel cogWheelToPlace, CogWheel cogWheel)
        {
            return Vector3.Distance(cogWheelToPlace.transform.position, cogWheel.transform.position) <=
                                   cogWheelToPlace.Radius * ConnectedRadiusMultiplier + cogWheel.Radius * ConnectedRadiusMultiplier;
        }

        /// <summary>
        /// Also starts every reached cog rotating as a side effect, and overwrites PuzzleIsDone
        /// with the result.
        /// </summary>
        public bool IsPuzzleFinished()
        {
            bool foundLast = false;
            _checkedCogs.Clear();
            
            CheckConnections(FirstCog, null, 1, ref foundLast);
            
            PuzzleIsDone = foundLast;
            return foundLast;
        }
        
        private void CheckConnections(CogWheel currentCog, CogWheel previousCog, int direction, ref bool foundLast)
        {
            // _checkedCogs stops loops in the chain from recursing forever, so each cog gets only
            // its first-reached direction.
            if (_checkedCogs.Contains(currentCog)) return;

            // Each cog turns opposite to the one that drives it.
            currentCog.StartRotating(direction);
            _checkedCogs.Add(currentCog);
            foreach (CogWheel connectedWheel in currentCog.ConnectedCogs)
            {
                // Skipping the cog that was just visited stops the walk from immediately stepping
                // back along the edge it came in on. Directions alternate along the chain:
                // FirstCog 1, its neighbours -1, their neighbours 1.
                if (connectedWheel != previousCog)
                {
                    if (connectedWheel == LastCog)
                    {
                        foundLast = true;
                    }

                    CheckConnections(connectedWheel, currentCog, -direction, ref foundLast);
                }
            }
        }

        /// <summary>
        /// Socket colliders can be targeted only while a cog is being carried.
        /// </summary>
        public void PickupCog()
        {
            foreach (CogConnection cogConnection in _connections)
            {
                cogConnection.GetComponent<Collider>().enabled = true;
            }
        }

        public void DroppedCog()
        {
            foreach (CogConnection cogConnection in _connections)
            {
                cogConnection.GetComponent<Collider>().enabled = false;
            }
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("CogPuzzle_PuzzleIsDone", PuzzleIsDone);
        }

        public void Load(SaveData saveData)
        {
            // If the key is absent, the current value is kept.
            PuzzleIsDone = saveData.GetBool("CogPuzzle_PuzzleIsDone", PuzzleIsDone);
        }
    }
}
