/*
 * When the animator leaves the state this behaviour is attached to, it finds the scene's
 * IntroController and signals the intro's end.
 */
using quarefen.talvetia.commons;
using UnityEngine;

namespace telvivik.fluffyfall.intro
{
    public class EndIntroBehavior : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            GameObject.FindObjectOfType<IntroController>().TriggerIntroEnd();
        }
    }
}
