/*
 * When popped and the current gameplay enables tube rotation, spins the tube about its local up
 * axis every frame. The direction is random, and the speed is the gameplay speed scaled by a
 * random factor between 0.8 and 1.2. Depopping stops the spin.
 */
using System.Collections;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    public class RotateTube : TubeElement
    {
        public override void OnPop()
        {
            if(GameManager.Instance.CurrentGameplay.rotateTubes)
            {
                var direction = Random.value > 0.5 ? 1 : -1;
                var speed = GameManager.Instance.CurrentGameplay.tubesRotationSpeed;
                speed = Random.Range(speed * 0.8f, speed * 1.2f);
                StartCoroutine(RotateCoroutine(speed * direction));
            }
            
        }

        IEnumerator RotateCoroutine(float rotationSpeed)
        {
            while(true)
            {
                transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime, Space.Self);
                yield return true;
            }
        }

        public override void OnDepop()
        {
            StopAllCoroutines();
        }
    }
}
