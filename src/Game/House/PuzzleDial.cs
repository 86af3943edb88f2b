/*
 * Runs a dial puzzle. Using the panel with an empty hand puts the player camera into the
 * PuzzleDial movement state with this panel. OnPuzzleStart and OnPuzzleExit switch between the
 * panel's own collider and the colliders of the PuzzleDialDisc list, so only one of them takes
 * clicks at a time. OnDiscRotated checks every disc, and once all are correct it plays the
 * completion animation, runs the completion event and sound and locks the discs. IsDone is saved,
 * and loading a solved puzzle leaves both the panel and the discs unusable.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using Sound;
using SaveGame;

namespace Game.House
{
    public class PuzzleDial : UnityEngine.MonoBehaviour, IInteractable, ISaveble
    {
        public enum DialSetting
        {
            Sigma,
            Pi,
            Theta,
            Delta,
            Psi
        }

        public UnityEngine.Transform PlayerTarget;
        public UnityEngine.Transform LanternPosition;
        public System.Collections.Generic.List<PuzzleDialDisc> PuzzleDials;
        public string CompletionEvent;
        public UnityEngine.Animation CompletionAnimation;
        public SoundEvent DialRotateSound;
        public SoundEvent CompleteSound;
        public bool IsDone { get; set; }

        private UnityEngine.Collider _collider;

        void OnEnable()
        {
            // The collider is cached for the methods below; the dials start locked and unclickable
            // until OnPuzzleStart.
            _collider = GetComponent<UnityEngine.Collider>();
            foreach (var dial in PuzzleDials)
            {
                dial.CanUse = false;
                dial.GetComponent<UnityEngine.Collider>().enabled = false;
            }
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && !IsDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                PlayerCamera.Instance.SetMovementState(Characters.Player.MovementState.PlayerMovementState.MovementState.PuzzleDial, this);

                return true;
            }

            return pickedUpItem == null;
        }

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }

        public void OnPuzzleStart()
        {
            _collider.enabled = false;

            foreach (var dial in PuzzleDials)
            {
                dial.CanUse = true;
                dial.GetComponent<UnityEngine.Collider>().enabled = true;
            }
        }

        public void OnPuzzleExit()
        {
            // After the puzzle is solved the panel stays unclickable, so it can't be entered
            // again.
            _collider.enabled = !IsDone;

            foreach (var dial in PuzzleDials)
            {
                dial.CanUse = false;
                dial.GetComponent<UnityEngine.Collider>().enabled = false;
            }
        }

        public void OnDiscRotated()
        {
            // Every disc must be correct, and the first wrong one ends the check; an empty list
            // counts as solved.
            bool isDone = true;

            foreach (var dial in PuzzleDials)
            {
                if (!dial.IsCorrect())
                {
                    isDone = false;
                    break;
                }
            }

            // Written on every rotation, so it always holds the result of the latest check.
            IsDone = isDone;

            if (IsDone)
            {
                CompletionAnimation.Play();

                Manuscriptor.RunEvent(CompletionEvent);
                AudioManager.QueueEvent(CompleteSound, gameObject: gameObject);


                // The discs are locked at once; the panel collider is left to OnPuzzleExit, which
                // keeps it off now that IsDone is set.
                DisablePuzzleDialsOnFinish();
            }
        }

        private void DisablePuzzleDialsOnFinish()
        {
            foreach (var dial in PuzzleDials)
            {
                dial.CanUse = false;
                dial.GetComponent<UnityEngine.Collider>().enabled = false;
            }
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("PuzzleDial_IsDone", IsDone);
        }

        public void Load(SaveData saveData)
        {
            IsDone = saveData.GetBool("PuzzleDial_IsDone", IsDone);
            // _collider is set in OnEnable, so Load needs the component to have been enabled
            // first.
            _collider.enabled = !IsDone;

            if (IsDone)
            {
                DisablePuzzleDialsOnFinish();
            }
        }
    }
}
