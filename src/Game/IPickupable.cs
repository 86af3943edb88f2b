using UnityEngine;

namespace Game
{
    /// <summary>
    /// An object the player can carry, drop and throw (Pickupable, PickupableDynamic, PickupableCandle).
    /// </summary>
    public interface IPickupable
    {
        Transform Transform { get; }
        bool IsPickuped { get; }
        bool PickUpOnStart { get; set; }
        Rigidbody RigidBody { get; }

        void Drop(bool ignoreRigidBody = false);
        void Throw(float seconds);
        void Throw(Vector3 force);
        bool IsThrowing();
        void FreezeBodyRotation(bool freeze);
        void ActivateRigidBody();
        void SetLayer(int layer);
        void SkipNextDropSound();
        void SleepPhysics();
    }
}
