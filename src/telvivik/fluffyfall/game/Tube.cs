/*
 * A pooled tube segment whose children stay inactive until Use shows them and calls OnPop on every
 * TubeElement. Release undoes this: it calls OnDepop, hides the children, returns each gold it
 * placed to the gold pool, then fires OnReleased once and clears it. PopGold requests a gold for
 * each placeholder and records those it received for Release. Size and nextTubePosition let the
 * pool chain tubes end to end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    public class Tube : MonoBehaviour
    {
        public Transform nextTubePosition;

        [SerializeField] private FluffyEventTrigger nextTubeTrigger;

        [SerializeField] private float size;

        [Header("Gold settings")] [SerializeField]
        private List<Transform> coinPlaceholders;

        public float Size => size;

        private bool used;
        public Action OnReleased;

        List<GoldCollider> popedGolds = new List<GoldCollider>();


        void Awake()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
        }

        public void Use()
        {
            used = true;
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }

            // Collected after activation, because GetComponentsInChildren skips inactive objects
            // by default.
            var elements = GetComponentsInChildren<TubeElement>();
            foreach (var element in elements)
            {
                element.OnPop();
            }
        }

        public void Release()
        {
            used = false;
            // Collected before the children are hidden, so OnDepop still reaches active elements.
            var elements = GetComponentsInChildren<TubeElement>();
            foreach (var element in elements)
            {
                element.OnDepop();
            }

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }

            foreach (var gold in popedGolds)
            {
                GameManager.Instance.GoldPooling.ReleaseGold(gold);
            }

            popedGolds.Clear();


            if (OnReleased != null)
            {
                OnReleased.Invoke();
            }

            // Cleared so a callback set by the pool fires only once per use.
            OnReleased = null;
        }

        void OnDrawGizmos()
        {
            if (used)
            {
                Gizmos.color = Color.red;
            }
            else
            {
                Gizmos.color = Color.blue;
            }

            Gizmos.DrawSphere(transform.position, 3);
        }

        public void PopGold(bool forceGold)
        {
            foreach (var item in coinPlaceholders)
            {
                var gold = GameManager.Instance.GoldPooling.RequestGold(forceGold);
                // The gold pool may return nothing, and then this placeholder stays empty.
                if (gold)
                {
                    popedGolds.Add(gold);
                    gold.transform.position = item.position;
                    gold.Pop();
                }
            }
        }
    }
}
