/*
 * Spins the object around its Z axis every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class RotateImage : MonoBehaviour
    {

        [SerializeField]
        [Range(-100, 100)]
        private float speed = 5;

        void Update()
        {
            // speed is in degrees per second, and a negative value turns the other way; at 5 a
            // full turn takes 72 seconds.
            transform.Rotate(Vector3.forward,speed* Time.deltaTime);
        }
    }
}
