/*
 * Raises OnFluffyEnter or OnFluffyExit when a collider carrying a FluffyGameController enters or
 * leaves this object's trigger; colliders without one are ignored.
 */
using System;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    public class FluffyEventTrigger : MonoBehaviour
    {
        public event Action OnFluffyEnter;
        public event Action OnFluffyExit;

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<FluffyGameController>() )
            {
                OnFluffyEnter?.Invoke();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.GetComponent<FluffyGameController>())
            {
                OnFluffyExit?.Invoke();
            }
        }
    }
}
