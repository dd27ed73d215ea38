/*
 * When its animator state is entered, finds a GatchaMenuManager in the scene and calls GlassFull
 * on it.
 */
using UnityEngine;

namespace telvivik.fluffyfall.gatcha
{
    public class GatchaBeforeState : StateMachineBehaviour
    {
        public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
            var gmm = FindObjectOfType < GatchaMenuManager > ();
            gmm.GlassFull ();
        }
    }
}
