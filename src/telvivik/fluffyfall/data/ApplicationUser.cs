/*
 * Wraps Unity's Social local-user sign-in with a time limit. Authenticate stores the caller's
 * MonoBehaviour and callback, starts a 15-second countdown on that MonoBehaviour, then asks the
 * platform to sign in. When the platform answers, the countdown is stopped and its result is
 * forwarded. If the countdown ends first, the callback gets a timeout failure.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SocialPlatforms;

namespace telvivik.fluffyfall.data
{
    public class ApplicationUser
    {
        #region private cache variables
        private Action<bool, string> callback;
        private MonoBehaviour parent;
        private Coroutine timeoutCoroutine;
        #endregion

        #region public getters

        /// <summary>
        /// Reads the platform's live sign-in state.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return Social.localUser.authenticated;
            }
        }

        /// <summary>
        /// Holds only the success flag of the last platform answer, so it stays false after a
        /// timeout.
        /// </summary>
        public bool HasBeenAuthenticated
        {
            get;
            private set;
        }

        public ILocalUser SocialUser
        {
            get
            {
                return Social.localUser;
            }
        }

        #endregion

        #region public methods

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
            // Real-time wait, so pausing through Time.timeScale does not stretch the limit.
            yield return new WaitForSecondsRealtime(15f);

            if (callback != null)
                callback(false, "TIMED OUT");
        }

        private void AuthenticateCallback(bool success, string message)
        {
            HasBeenAuthenticated = success;
            // Needs the same MonoBehaviour that started the countdown, so Authenticate must have
            // run first.
            parent.StopCoroutine(timeoutCoroutine);

            if (callback != null)
                callback(success || Social.localUser.authenticated, message);
        }

        #endregion
    }
}
