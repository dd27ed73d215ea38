/*
 * Base for UI panels that hide by switching off their CanvasGroup's interaction and raycasts. When
 * a Canvas is present and disableCanvasOnHide is set, it also disables that Canvas, either at once
 * or after disableDelay seconds of unscaled time. Panels start hidden in Awake. Show and Hide act
 * only when the state changes, and they call the subclass's DoShow or DoHide.
 */
using quarefen.tools.editortools;
using System.Collections;
using UnityEngine;

namespace telvivik.fluffyfall.ui
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class HideableUI : MonoBehaviour
    {
        public bool Hidden { get; protected set; }
        protected CanvasGroup group;
        protected Canvas canvas;
        [SerializeField]
        protected bool disableCanvasOnHide = true;
        [SerializeField]
        protected bool interactable = true;
        [SerializeField, ActivatedBy("disableCanvasOnHide")]
        protected float disableDelay = 0;

        /// <summary>
        /// Subclasses that override Awake must call this one, or group stays null and Show and Hide
        /// throw.
        /// </summary>
        public virtual void Awake()
        {
            Hidden = true;
            Hidden = true;
            group = GetComponent<CanvasGroup>();
            canvas = GetComponent<Canvas>();
            group.interactable = false;
            group.blocksRaycasts = false;
            if (canvas && disableCanvasOnHide) canvas.enabled = false;
        }

        public void Show()
        {
            if (Hidden)
            {
                Hidden = false;
                // Stops a pending DisableOnDelay, so a quick Hide then Show does not turn the
                // canvas off after showing; it also stops any coroutine a subclass started on this
                // component.
                StopAllCoroutines();
                group.interactable = interactable;
                group.blocksRaycasts = interactable;
                DoShow();
                if (canvas && disableCanvasOnHide) canvas.enabled = true;
            }
        }

        public void Hide()
        {
            if (!Hidden)
            {
                Hidden = true;
                group.interactable = false;
                group.blocksRaycasts = false;
                DoHide();
                if (canvas && disableCanvasOnHide)
                {
                    if (disableDelay == 0f)
                    {
                        canvas.enabled = false;
                    }
                    else
                    {
                        StartCoroutine(DisableOnDelay());
                    }
                }
            }
        }

        IEnumerator DisableOnDelay()
        {
            yield return new WaitForSecondsRealtime(disableDelay);
            canvas.enabled = false;
        }

        protected abstract void DoShow();
        protected abstract void DoHide();
    }
}
