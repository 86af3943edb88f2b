/*
 * Tracks the pickupable objects that are inside a trigger volume, and Drawer moves them along with
 * its sliding part. Entries are added when a collider tagged "Pickupable" enters and removed when
 * it exits. When that object's Pickupable has UpdateParentPosition set, its parent object is
 * tracked instead.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace MireVia
{
    public class DrawerInside : MonoBehaviour
    {
        public List<GameObject> ObjectsInside { get; private set; }
        public GameObject ParentObject;

        public void OnEnable()
        {
            // Every enable starts a new, empty list and drops any earlier entries.
            ObjectsInside = new List<GameObject>();
        }

        void Start()
        {
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Pickupable"))
            {
                IPickupable removedPickupable = other.gameObject.GetComponent<IPickupable>();
                GameObject gameObjectToUse = other.gameObject;
                if (removedPickupable is Pickupable pickupable && pickupable.UpdateParentPosition)
                {
                    // The parent object is tracked, so moving it moves the pickupable with it.
                    gameObjectToUse = removedPickupable.Transform.parent.gameObject;
                }

                // The Contains check keeps an object listed only once, even when enter fires again
                // for it.
                if (!ObjectsInside.Contains(gameObjectToUse))
                {
                    ObjectsInside.Add(gameObjectToUse);
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Pickupable"))
            {
                Pickupable removedPickupable = other.gameObject.GetComponent<Pickupable>();
                // Must resolve to the same object chosen on entry (any IPickupable), otherwise
                // Remove finds nothing and the entry stays in the list.
                var gameObjectToRemove = removedPickupable != null && removedPickupable.UpdateParentPosition ? removedPickupable.transform.parent.gameObject : other.gameObject;
                ObjectsInside.Remove(gameObjectToRemove);
            }
        }
    }
}
