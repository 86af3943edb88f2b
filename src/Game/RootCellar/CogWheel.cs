/*
 * Implements a puzzle cog that the player lifts with an empty hand, slides across the puzzle
 * background under the crosshair and sets down again, while the owning CogPuzzle judges placement
 * and links. UseItem starts UpdatePosition, which calls Pickup, follows a crosshair raycast each
 * frame, and calls Drop once Back is pressed after WaitToDrop's 0.2 second delay. Drop either lets
 * an unconnected cog fall back to its resting height or plays the placed sound, and then notifies
 * the puzzle. CheckConnections and RemoveConnectedCogs add and remove ConnectedCogs links on both
 * cogs together, and rotation runs until StopRotating, then eases back to the start angle. Start
 * must run before any pickup, since it creates ConnectedCogs and records the resting pose.
 */
using System.Collections;
using Characters.Player;
using Sound;
using UI;
using UnityEngine;

namespace Game.RootCellar
{
    public class CogWheel : MonoBehaviour, IInteractable
    {
        public CogPuzzle CogPuzzle { get; set; }
        public CogConnection Connection { get; set; }
        public bool CanPickUp = true;
        public float Radius = 0.3f;
        public float MinFallDistance = 0.1f;

        /// <summary>
        /// True when the cog sits on a connection or is a fixed cog that cannot be picked up, so
        /// fixed cogs always count as connected in CheckConnections.
        /// </summary>
        public bool HasConnection => this.Connection != null || !this.CanPickUp;

        public bool IsPickepUp { get; private set; }

        public System.Collections.Generic.List<CogWheel> ConnectedCogs { get; set; }

        public bool IsRotating { get; private set; }

        /// <summary>
        /// Set only after WaitToDrop's 0.2 second delay, so a Back press in the first frames after
        /// pickup is ignored.
        /// </summary>
        private bool _canDrop;

        private const float PipeDistance = 0.03f;

        private Vector3 _originalPosition;
        private Quaternion _originalRotation;

        private const float RotationSpeed = 200f;

        private const float DropSpeed = 2f;
        /// <summary>
        /// Scales the 180 degree target used by RotateWheel and ResetRotation; its sign picks the
        /// spin direction.
        /// </summary>
        private int _rotateMultiplier = 1;

        // Uses Background mask, plus PlayerInteract triggers (but not their PhysicsBox occluders).
        const int ignoreRaycastLayer = 2;
        const int playerInteractLayer = 8;
        const int playerInteractPhysicsLayer = 9;
        const int playerTriggerLayer = 11;
        const int nonPlayerPhysicsLayer = 15;
        const int nonPlayerTriggerLayer = 16;
        /// <summary>
        /// Excludes layers 2, 8, 9, 11, 15 and 16. Pickup moves the held cog to layer 15, so the
        /// placement ray never hits the cog itself.
        /// </summary>
        const int mask = ~((1 << ignoreRaycastLayer) | (1 << playerInteractLayer) | (1 << playerInteractPhysicsLayer) | (1 << playerTriggerLayer) |
            (1 << nonPlayerPhysicsLayer) | (1 << nonPlayerTriggerLayer));

        private void Start()
        {
            this.IsPickepUp = false;
            this.ConnectedCogs = new System.Collections.Generic.List<CogWheel>(2);
            this._originalPosition = this.transform.localPosition;
            this._originalRotation = this.transform.localRotation;
        }

        // -- IInteractable interface

        public bool CanInteract(Director.Inventory.ItemData item)
        {
            // Only an empty hand can lift a movable cog, and only while no other cog is held.
            return item == null && this.CanPickUp &&
                PlayerCamera.Instance.PickedUpCog == null;
        }

        public bool CanInvestigate(Director.Inventory.ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (this.CanInteract(pickedUpItem))
            {
                // Halts any fall or rotation coroutine on this cog so it cannot move the transform
                // while the cog is being dragged.
                this.StopAllCoroutines();
                this._canDrop = false;
                this.IsPickepUp = true;
                StartCoroutine(WaitToDrop());
                StartCoroutine(UpdatePosition());
            }
            // Reports success whenever the hand is empty, even when CanInteract refused the
            // pickup.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        // -- Movement/rotation

        private IEnumerator UpdatePosition()
        {
            this.Pickup();

            while (true)
            {
                // When the ray misses the background, the cog stays where it was on the last
                // frame.
                if (RaycastPosition(out var hit))
                {
                    // Example: a hit at (1, 2, 0) with normal (0, 0, -1) places the cog at (1, 2,
                    // -0.03).
                    this.transform.position = hit.point + hit.normal * PipeDistance;
                }

                if (_canDrop && LRInput.GetButtonDown("Back"))
                {
                    break;
                }

                yield return null;
            }
            this.Drop();
        }

        private bool RaycastPosition(out RaycastHit hit)
        {
            var ray = PlayerCamera.Instance.Camera.GetComponent<Camera>().ScreenPointToRay(PlayerCamera.Instance.Crosshair.RaycastPosition);
            var raycastSuccess = Physics.Raycast(ray, out hit, PlayerCamera.Instance.MovableData.MaxDistance, mask, QueryTriggerInteraction.Ignore);
            // Because && binds tighter than ?:, this returns true only when the ray hits the
            // CogBackground object; a miss or a hit on any other collider gives false.
            return raycastSuccess && hit.collider.gameObject != this.CogPuzzle.CogBackground ? false : raycastSuccess;
        }

        private void Pickup()
        {
            // Lifting breaks every mesh link, on both sides, before the cog moves.
            this.RemoveConnectedCogs();

            PlayerCamera.Instance.PickedUpCog = this;

            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.CogPuzzle, false);
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.CogPlace, true);

            this.gameObject.layer = nonPlayerPhysicsLayer;

            if (this.Connection != null)
            {
                // Frees the connection point the cog was resting on before the puzzle is told of
                // the pickup.
                this.Connection.RemoveCog();
            }

            this.CogPuzzle.PickupCog();
        }

        public void Drop()
        {
            // Needed when Drop is called from CheckCollision, where UpdatePosition would otherwise
            // keep dragging the cog.
            this.StopAllCoroutines();
            this.RemoveConnectedCogs();

            this.IsPickepUp = false;

            PlayerCamera.Instance.PickedUpCog = null;

            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.CogPlace, false);
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.CogPuzzle, true);

            this.gameObject.layer = playerInteractLayer;

            // A cog without a connection point falls back to its resting height; a connected one
            // stays put.
            if (this.Connection == null)
            {
                StartCoroutine(DropToGround());
            }
            else
            {
                AudioManager.QueueEvent(this.CogPuzzle.PlacedCogSound, Fabric.EventAction.PlaySound, this.gameObject);
            }
            this.CogPuzzle.DroppedCog();
        }

        private IEnumerator WaitToDrop()
        {
            _canDrop = false;
            yield return new WaitForSeconds(0.2f);
            _canDrop = true;
        }

        private IEnumerator DropToGround()
        {
            // Keeps the local x where the cog was let go and restores the original y and z.
            // Example: released at local y 0.5 over an original y of 0.2 gives yDistance 0.3,
            // above the default MinFallDistance of 0.1, so the fall sound plays; a cog below its
            // start height gets a negative distance and no sound.
            var targetPosition = new Vector3(this.transform.localPosition.x, this._originalPosition.y, this._originalPosition.z);
            var yDistance = this.transform.localPosition.y - targetPosition.y;

            // MoveTowards lands exactly on the target, so this loop ends; at DropSpeed 2 a 0.3
            // unit fall takes about 0.15 seconds.
            while (this.transform.localPosition != targetPosition)
            {
                this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, targetPosition, Time.deltaTime * DropSpeed);
                yield return null;
            }

            if (yDistance > this.MinFallDistance)
            {
                AudioManager.QueueEvent(this.CogPuzzle.FallSound, Fabric.EventAction.PlaySound, this.gameObject);
            }

            this.transform.localPosition = targetPosition;
        }

        public void StartRotating(int multiplier)
        {
            // A call while the cog is already spinning is ignored, so the multiplier only changes
            // on a fresh start.
            if (!IsRotating)
            {
                IsRotating = true;
                this._rotateMultiplier = multiplier;
                StartCoroutine(RotateWheel());
            }
        }

        public void StopRotating()
        {
            // Only clears the flag; RotateWheel sees it on the next frame and hands over to
            // ResetRotation.
            IsRotating = false;
        }

        private IEnumerator RotateWheel()
        {
            while (IsRotating)
            {
                // The target is always 180 times the multiplier degrees ahead, so it is never
                // reached and the cog turns at up to 200 degrees per second, about 3.3 degrees per
                // frame at 60 frames per second.
                this.transform.localRotation = Quaternion.RotateTowards(this.transform.localRotation,
                    this.transform.localRotation * Quaternion.Euler(0, 0, 180 * this._rotateMultiplier), Time.deltaTime * RotationSpeed);

                yield return null;
            }

            StartCoroutine(ResetRotation());
        }

        private IEnumerator ResetRotation()
        {
            // Keeps turning in the same direction until within 2 degrees of the start angle, then
            // snaps exactly onto it.
            while (Quaternion.Angle(this.transform.localRotation, this._originalRotation) > 2)
            {
                this.transform.localRotation = Quaternion.RotateTowards(this.transform.localRotation,
                    this.transform.localRotation * Quaternion.Euler(0, 0, 180 * this._rotateMultiplier), Time.deltaTime * RotationSpeed);

                yield return null;
            }

            this.transform.localRotation = this._originalRotation;
            AudioManager.QueueEvent(this.CogPuzzle.RotatingCogsSound, Fabric.EventAction.StopSound, this.CogPuzzle.gameObject);
        }

        /// <summary>
        /// Checks if the cog is colliding with the background or with any other cogs
        /// If colliding cog gets dropped
        /// </summary>
        public void CheckCollision()
        {
            if (!this.CogPuzzle.CanPlaceCog(this))
            {
                if (this.Connection != null)
                {
                    this.Connection.RemoveCog();
                }
                this.Drop();

                return;
            }

            // Links are formed only once the puzzle accepts the placement.
            this.CheckConnections();
        }

        /// <summary>
        /// Loops through all the other cogs' connections and adds itself in rotate/move if represented connection point is the same as this cogs connection point
        /// </summary>
        private void CheckConnections()
        {
            foreach (var otherCog in this.CogPuzzle.AllCogWheels)
            {
                if (!otherCog.HasConnection || otherCog == this || !CogPuzzle.IsConnected(this, otherCog))
                {
                    continue;
                }

                this.AddCogConnection(otherCog);
                // Links are recorded on both cogs; AddCogConnection ignores duplicates, so
                // repeated checks add nothing.
                otherCog.AddCogConnection(this);
            }
        }

        public void AddCogConnection(CogWheel cog)
        {
            if (ConnectedCogs.Find(c => c == cog) == null)
            {
                ConnectedCogs.Add(cog);
            }
        }

        private void RemoveConnectedCogs()
        {
            foreach (var connectionCog in this.ConnectedCogs)
            {
                // Removes this cog from each neighbour's list first, so no neighbour keeps a
                // one-sided link after the clear.
                connectionCog.ConnectedCogs.Remove(this);
            }

            this.ConnectedCogs.Clear();
        }
    }
}
