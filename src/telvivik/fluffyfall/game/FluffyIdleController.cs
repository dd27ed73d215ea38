/*
 * Eases the fluffy to rest while it idles, which FluffyManager enables in its Idle state. Each
 * physics step smooth-damps the body and every bone velocity toward zero. On enable it either
 * applies idleDrag or, if StopFluffy was called beforehand, freezes the body as kinematic and
 * zeroes all velocities.
 */
using System.Collections.Generic;
using quarefen.tools.editortools;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    [RequireComponent(typeof(Rigidbody))]
    public class FluffyIdleController : MonoBehaviour
    {
        #region Cache

        Rigidbody fluffyRgbd;
        Vector3 acceleration;
        /// <summary>
        /// Sized once in Awake, one smoothing state per bone, so bones must keep that count.
        /// </summary>
        Vector3[] bonesAcceleration;
        [SerializeField]
        float timeToIdle;
        [SerializeField]
        List<Rigidbody> bones;

        [SerializeField, Range(0, 10)]
        public float idleDrag;


        /// <summary>
        /// One-shot flag; FluffyManager calls StopFluffy before switching to Idle so it is seen
        /// here.
        /// </summary>
        bool willStop;

        #endregion

        private void Awake()
        {
            fluffyRgbd = GetComponent<Rigidbody>();
            bonesAcceleration = new Vector3[bones.Count];
        }

        void OnEnable()
        {
            if (willStop)
            {
                fluffyRgbd.isKinematic = true;
                fluffyRgbd.velocity = Vector3.zero;
                fluffyRgbd.angularVelocity = Vector3.zero;
                foreach (var bone in bones)
                {
                    bone.velocity = Vector3.zero;
                    bone.angularVelocity = Vector3.zero;
                }
                willStop = false;
            }
            else
            {
                fluffyRgbd.drag = idleDrag;
                bones.ForEach(b =>
                {
                    b.drag = idleDrag;
                });
            }
        }
        void OnDisable()
        {


        }

        void FixedUpdate()
        {
            // timeToIdle is the SmoothDamp time in seconds to reach zero velocity.
            fluffyRgbd.velocity = Vector3.SmoothDamp(fluffyRgbd.velocity, Vector3.zero, ref acceleration, timeToIdle);
            
            int idx = 0;
            foreach (var bone in bones)
            {
                // Each bone eases out with its own acceleration ref, apart from the body's.
                bone.velocity = Vector3.SmoothDamp(bone.velocity, Vector3.zero, ref bonesAcceleration[idx], timeToIdle);
                ++idx;
            }
        }

        public void StopFluffy()
        {
            willStop = true;
        }
    }
}
