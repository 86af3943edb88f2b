/*
 * Thin MonoBehaviour that owns a PlayerCamera instance and forwards Unity's lifecycle calls to it.
 * OnEnable registers the instance and hands it this object's rigidbody, camera, collider,
 * crosshair and transform, after which Update and FixedUpdate pass their delta times through. It
 * also saves and restores position and camera rotation, and can pause the camera's input for a set
 * time.
 */
using JetBrains.Annotations;
using SaveGame;
using UnityEngine;

namespace Characters.Player
{
    [RequireComponent(typeof(CapsuleCollider))]
    public class PlayerMovement : MonoBehaviour, ISaveble
    {
        public PlayerCamera _playerCamera;

        private void OnEnable()
        {
            // Registered before Init, so PlayerCamera.Instance is available to the crosshair and
            // PauseInputFor.
            _playerCamera.SetInstance();
            _playerCamera.Init(GetComponent<Rigidbody>(),
                GetComponentInChildren<Camera>(),
                GetComponent<CapsuleCollider>(),
                GetComponent<PlayerCrosshair>(),
                transform);
        }

        private void FixedUpdate()
        {
            _playerCamera.FixedUpdate(Time.fixedDeltaTime);
        }

        private void Update()
        {
            _playerCamera.Update(Time.deltaTime);
        }

        [UsedImplicitly]
        private void Teleport(Transform destination)
        {
            _playerCamera.Teleport(destination);
        }

        public void Save(SaveData saveData)
        {
            // These keys must match the ones read in Load.
            saveData.Put("PlayerMovement_PlayerPosition", transform.position);
            saveData.Put("PlayerMovement_PlayerRotation", _playerCamera.CameraRotation);
        }

        public void Load(SaveData saveData)
        {
            Debug.Log("PlayerMovement Load");
            // Current values serve as defaults, so a save missing these keys leaves the player
            // where they are.
            var playerPosition = saveData.GetVector3("PlayerMovement_PlayerPosition", transform.position);
            var playerRotation = saveData.GetQuaternion("PlayerMovement_PlayerRotation", _playerCamera.CameraRotation);

            _playerCamera.Teleport(playerPosition, playerRotation);
        }

        private void OnValidate()
        {
            // OnValidate also runs in edit mode, so it is forwarded only during play and only once
            // the camera object exists.
            if (Application.isPlaying && _playerCamera != null)
            {
                _playerCamera.OnValidate();
            }
        }

        [UsedImplicitly]
        private void SetRotation(Quaternion rotation)
        {
            _playerCamera.SetRotation(ref rotation);
        }

        public void BreakTree()
        {
            _playerCamera.PlayerBalanceMovement.BreakTree();
        }

        System.Collections.IEnumerator PauseInput(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            PlayerCamera.Instance.PauseInput = false;
        }

        /// <summary>
        /// StopAllCoroutines cancels an earlier pending unpause, so the latest call decides the
        /// end. For example, calling with 2 and then with 0.5 one second later resumes input at 1.5
        /// s.
        /// </summary>
        public void PauseInputFor(float seconds)
        {
            PlayerCamera.Instance.PauseInput = true;
            StopAllCoroutines();
            StartCoroutine(PauseInput(seconds));
        }
    }
}
