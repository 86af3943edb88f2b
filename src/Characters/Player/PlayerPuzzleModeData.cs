/*
 * Inspector-tuned speeds for player position and rotation, mouse movement and controller cursor.
 */
using System;
using UnityEngine;

namespace Characters.Player
{
    [Serializable]
    public class PlayerPuzzleModeData
    {
        public float PlayerPositionSpeed = 2f;
        public float PlayerRotationSpeed = 500f;
        public float MouseMovementSpeed = 800f;
        public float ControllerCursorPuzzleSpeed = .5f;
    }
}
