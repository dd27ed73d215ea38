/*
 * Runs a screen fade through a child Animator's Black bool. TransitionStart stores a callback and
 * raises the flag. When the child BlackTransitionHandler reports that the fade-in is over, the
 * callback runs, and TransitionEnd lowers the flag. The instance is found lazily by a scene
 * search, and Awake destroys any duplicate object.
 */
using UnityEngine;
using DG.Tweening;

namespace telvivik.fluffyfall.ui
{
    public class TransitionPanelManager : MonoBehaviour
    {
        static string BLACK = "Black";

        // singleton
        static TransitionPanelManager instance;
        public static TransitionPanelManager Instance
        {
            get
            {
                // Falls back to a scene search when Awake has not yet registered an instance; a
                // warning is logged and null is returned if none exists.
                if (!instance)
                {
                    instance = FindObjectOfType<TransitionPanelManager>();
                    if (!instance)
                    {
                        Kilogger.Warn("There is no TransitionPanelManager but one script is trying to access it");
                    }
                }

                return instance;
            }
        }

        Animator anim;

        /// <summary>
        /// Each TransitionStart overwrites this and nothing clears it, so the latest callback runs
        /// again whenever another in-transition ends.
        /// </summary>
        System.Action _callback;

        BlackTransitionHandler transitionHandler;

        void Awake()
        {
            if (instance != null)
            {
                if (instance != this)
                    Destroy(gameObject);
            }
            else
            {
                instance = this;
            }
        }

        void Start()
        {
            anim = GetComponentInChildren<Animator>();
            transitionHandler = GetComponentInChildren<BlackTransitionHandler>();

            // Without a BlackTransitionHandler child nothing subscribes, and stored callbacks
            // never run.
            if (transitionHandler != null)
            {
                transitionHandler.OnInTransitionOver += OnTransitionInOver;
            }
        }

        public void TransitionStart(System.Action callback)
        {
            _callback = callback;
            anim.SetBool(BLACK, true);
        }

        public void TransitionEnd()
        {
            anim.SetBool(BLACK, false);
        }

        public void OnTransitionInOver()
        {
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
