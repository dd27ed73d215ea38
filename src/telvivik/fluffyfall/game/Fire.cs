/*
 * Switches a fire hazard on and off by the player's distance while its tube element is popped.
 * Start collects and pauses the child particle systems. While popped, a coroutine checks the
 * distance each frame. On entering the gameplay threshold it enables the box collider and plays
 * the particles; on leaving it disables the collider and stops them. The triggered flag makes each
 * switch happen once per crossing rather than on every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    public class Fire : TubeElement
    {
        private float activationDistance;

        private List<ParticleSystem> particles;

        private FluffyManager fluffy;
        private Collider boxCollider;
        /// <summary>
        /// Starts false, so the first check in range turns the fire on.
        /// </summary>
        private bool triggered;

        private void Start()
        {
            particles = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
            boxCollider = GetComponent<BoxCollider>();
            particles.ForEach(p => p.Pause());
        }

        public override void OnPop()
        {
            activationDistance = GameManager.Instance.CurrentGameplay.fireOnDistance;
            fluffy = GameManager.Instance.Fluffy;
            StartCoroutine(PopedUpdate());
        }

        public override void OnDepop()
        {
            StopAllCoroutines();
        }

        IEnumerator PopedUpdate()
        {
            while (true)
            {
                if ((transform.position - fluffy.transform.position).magnitude < activationDistance)
                {
                    if (!triggered)
                    {
                        triggered = true;
                        boxCollider.enabled = true;
                        particles.ForEach(p => p.Play());
                    }
                }
                else
                {
                    if (triggered)
                    {
                        triggered = false;
                        boxCollider.enabled = false;
                        particles.ForEach(p => p.Stop());
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
