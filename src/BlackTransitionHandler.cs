/*
 * Relays an animation end call to OnInTransitionOver subscribers; with no subscribers, nothing
 * happens.
 */
using System;
using UnityEngine;

public class BlackTransitionHandler : MonoBehaviour
{
    public event Action OnInTransitionOver;
    
    public void TriggerAnimationEndEvent ()
    {
        if ( OnInTransitionOver != null )
        {
            OnInTransitionOver.Invoke ();
        }
    }
}
