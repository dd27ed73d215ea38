/*
 * Wraps Unity's Social local user to authenticate with a 15 second timeout. Authenticate runs the
 * timeout on a caller-supplied MonoBehaviour, and either the platform answer or the timeout
 * reports through the stored callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace telvivik.fluffyfall.user
{
    public class ApplicationUser
    {
        private Action<bool, string> callback;
        private MonoBehaviour parent;
        private Coroutine timeoutCoroutine;
        public bool IsAuthenticated { get { return Social.localUser.authenticated; } }
        public bool HasBeenAuthenticated { get; private set; }
        public ILocalUser SocialUser { get { return Social.localUser; } }

        public void Authenticate(MonoBehaviour parent, Action<bool, string> callback)
        {
            this.parent = parent;
            this.callback = callback;
            // Started before asking, since the platform may answer at once.
            timeoutCoroutine = parent.StartCoroutine(AuthenticationTimeout());
            Social.localUser.Authenticate(AuthenticateCallback);
        }

        private IEnumerator AuthenticationTimeout()
        {
            // A realtime wait, so a paused or slowed Time.timeScale does not stretch the timeout.
            yield return new WaitForSecondsRealtime(15);
            callback?.Invoke(false, "TIMED OUT");
        }

        void AuthenticateCallback(bool success, string message)
        {
            // HasBeenAuthenticated keeps only this answer, while the callback also reports true
            // when the local user is already authenticated despite a failed answer.
            HasBeenAuthenticated = success;
            parent.StopCoroutine(timeoutCoroutine);
            callback?.Invoke(success || Social.localUser.authenticated, message);
        }
    }
}
