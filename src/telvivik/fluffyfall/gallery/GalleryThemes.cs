/*
 * Runs a horizontal carousel of theme panels that settles on one panel after a drag or a side tap,
 * and reports the chosen theme through OnThemeChanged. Init rebuilds the panels from the enabled
 * theme sheets and fills two inverse maps between ThemeId and panel index. Stepping, SetTheme and
 * snapping all rely on those maps and on themePanels being in the same order. Drag events are
 * passed to the ScrollRect; when a drag ends, ScrollSnapCoroutine waits for the scroll to slow
 * down, picks a panel and SmoothDamps the normalized position onto it. Init must run before any
 * other call, because the maps are only created there.
 */
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.themes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace telvivik.fluffyfall.gallery
{
	
	/// <summary>
	/// Derives from Graphic so that its own rect receives pointer events, which it then passes to
	/// scrollRect by hand.
	/// </summary>
	public class GalleryThemes : Graphic, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
	{

        #region SERIALIZABLE_FIELDS
		[Header("Data")]
        [SerializeField]
        private Themes themesAsset;

        [Header("Templates")]
        [SerializeField]
        private ThemePanel themeTemplate;

        [Header("Hierarchy")]
        [SerializeField]
        private Transform themesParent;

        [SerializeField]
        private ScrollRect scrollRect;

        [Header("Snap")]
        [SerializeField]
        private float floorVelocity = 1;

        [SerializeField]
        private float snapSmoothTime = 0.3f;
        #endregion

        private ThemeId currentThemeId;

        /// <summary>
        /// Key is the position among enabled themes in asset order (0, 1, 2, ...), so indexes stay
        /// contiguous even when some sheets are disabled.
        /// </summary>
        private Dictionary<int, ThemeId> activatedThemesByIndex;
        /// <summary>
        /// Inverse of activatedThemesByIndex; lookups throw if currentThemeId or a requested theme
        /// was not enabled in Init.
        /// </summary>
        private Dictionary<ThemeId, int> activatedThemesByValue;
        private List<ThemePanel> themePanels = new List<ThemePanel>();

        private Coroutine scrollWatcherCoroutine;
        private Coroutine scrollSnapCoroutine;

        /// <summary>
        /// True once OnDrag has fired since the last potential-drag start, so the click that ends a
        /// drag does not also step the theme.
        /// </summary>
        private bool dragging;

        #region ACCESSORS
        public ThemeId CurrentTheme { get { return currentThemeId; } }

        /// <summary>
        /// Returns null at the last index. Example: with 3 enabled themes and the current one at
        /// index 2, value becomes 3, which is not below 3, so the result is null.
        /// </summary>
        private ThemeId? NextTheme
        {
            get
            {
                int value = activatedThemesByValue[currentThemeId];
                value++;
                if (value >= activatedThemesByValue.Count)
                {
                    return null;
                }

                return activatedThemesByIndex[value];
            }
        }

        /// <summary>
        /// Returns null when the current theme sits at index 0.
        /// </summary>
        private ThemeId? PreviousTheme
        {
            get
            {
                int value = activatedThemesByValue[currentThemeId];
                value--;
                if (value < 0)
                {
                    return null;
                }
                return activatedThemesByIndex[value];
            }
        }
        #endregion

        #region EVENTS
        public event System.Action<ThemeId> OnThemeChanged;
        #endregion

        #region PUBLIC_METHODS
        /// <summary>
        /// Removes the old panels before rebuilding; the gallery's own transform is skipped because
        /// it may be a child of themesParent. Unity's Destroy is deferred, so old objects still
        /// exist until the end of the frame.
        /// </summary>
        public void Init()
        {
            foreach (Transform t in themesParent)
            {
                if (t == this.transform) continue;
                Destroy(t.gameObject);
            }
            themePanels.Clear();

            int counter = 0;
            activatedThemesByValue = new Dictionary<ThemeId, int>();
            activatedThemesByIndex = new Dictionary<int, ThemeId>();

            foreach (ThemeSheet theme in themesAsset.themes)
            {
                if (!theme.isEnabled) continue;
                InstanciateTheme(theme);
                activatedThemesByIndex[counter] = theme.themeId;
                activatedThemesByValue[theme.themeId] = counter;
                counter++;
            }

            // Resets the strip to the first panel and the current theme to Color without raising
            // OnThemeChanged.
            scrollRect.horizontalNormalizedPosition = 0;
            currentThemeId = ThemeId.Color;
        }

        private void InstanciateTheme(ThemeSheet theme)
        {
            ThemePanel panel = Instantiate(themeTemplate, themesParent, false);
            panel.Init(theme);
            themePanels.Add(panel);
        }

        public void UpdateThemeCounts()
        {
            foreach (ThemePanel t in themePanels)
            {
                t.UpdateThemeDisplay();
            }
        }

        public void SetTheme(ThemeId themeId)
        {
            currentThemeId = themeId;
            // Jumps straight to the panel without animating and without raising the event.
            // Example: 5 panels with the theme at index 2 gives 2 / 4 = 0.5.
            scrollRect.horizontalNormalizedPosition = activatedThemesByValue[themeId] / (themePanels.Count - 1f);
        }
        #endregion

        #region EVENT_DATA
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!dragging)
            {
                Vector2 localClick;
                // A null camera maps the point as for a screen-space overlay canvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, null, out localClick);

                Rect rect = rectTransform.rect;
                // Splits the width so a central strip 420 units wide ignores taps. Example: width
                // 1080 gives offset 330, so taps in the left 330 units go back and taps in the
                // right 330 go forward.
                float offset = (rect.width - 420) / 2f;
                if (localClick.x < rect.x + offset)
                {
                    if (PreviousTheme != null)
                    {
                        UpdateTheme(PreviousTheme.Value);
                    }
                }

                if (localClick.x > rect.xMax - offset)
                {
                    if (NextTheme != null)
                    {
                        UpdateTheme(NextTheme.Value);
                    }
                }
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // A new touch cancels any snap in progress, so the user takes over from the animation.
            if (scrollSnapCoroutine != null)
            {
                this.StopCoroutine(scrollSnapCoroutine);
                scrollSnapCoroutine = null;
            }
            dragging = false;
            scrollRect.OnInitializePotentialDrag(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            scrollRect.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            dragging = true;
            scrollRect.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The coroutine runs to its first yield before the ScrollRect processes the end of the
            // drag; an earlier snap was already stopped in OnInitializePotentialDrag.
            scrollSnapCoroutine = this.StartCoroutine(ScrollSnapCoroutine());
            scrollRect.OnEndDrag(eventData);
        }
        #endregion

        #region COROUTINES
        /// <summary>
        /// Without themeId it chooses the panel nearest the resting position, rounding in the
        /// direction of the remaining velocity; with themeId it glides to that theme.
        /// </summary>
        private IEnumerator ScrollSnapCoroutine(ThemeId? themeId = null)
        {
            while (scrollRect.velocity.magnitude > floorVelocity)
            {
                yield return true;
            }

            int themesCount = themePanels.Count;
            RectTransform parentRect = themesParent.GetComponent<RectTransform>();
            // Converts the horizontal velocity into roughly normalized units by dividing by the
            // content width, as a starting speed for SmoothDamp.
            float vel = scrollRect.velocity.x / parentRect.sizeDelta.x;
            float target = 0;
            int themeIndex = 0;
            if (themeId == null)
            {   
                float val = scrollRect.horizontalNormalizedPosition * (themesCount - 1);
                // Example: 5 panels at position 0.6 gives val 2.4, which becomes index 2 when vel
                // is positive and 3 otherwise, then is clamped to 0..4.
                themeIndex = Mathf.Clamp(vel > 0 ? Mathf.FloorToInt(val) : Mathf.CeilToInt(val), 0, themesCount - 1);
                themeId = activatedThemesByIndex[themeIndex];
            }
            else
            {
                themeIndex = activatedThemesByValue[themeId.Value];
            }

            target = themeIndex / (themesCount - 1f);
            target = Mathf.Clamp01(target);
            float snappingPosition = scrollRect.horizontalNormalizedPosition;

            while (true)
            {
                yield return new WaitForEndOfFrame();
                // vel is passed by ref and updated each frame; the loop ends once it falls below
                // 0.0001.
                snappingPosition = Mathf.SmoothDamp(scrollRect.horizontalNormalizedPosition, target, ref vel, snapSmoothTime);
                scrollRect.horizontalNormalizedPosition = snappingPosition;
                scrollRect.velocity = new Vector2(vel, 0);
                if (Mathf.Abs(vel) < 0.0001f)
                {
                    // The event fires only if the theme actually changed; a snap started by
                    // UpdateTheme has already set currentThemeId, so it does not raise the event a
                    // second time.
                    if (currentThemeId != themeId.Value)
                    {
                        currentThemeId = themeId.Value;
                        if (OnThemeChanged != null)
                        {
                            OnThemeChanged(currentThemeId);
                        }
                    }
                    // Clears leftover velocity so ScrollRect inertia does not push the strip off
                    // the panel it just settled on.
                    scrollRect.velocity = Vector2.zero;
                    scrollSnapCoroutine = null;
                    yield break;
                }
            }
        }
        #endregion

        private void UpdateTheme(ThemeId themeId)
        {
            // Sets currentThemeId before starting the snap, so the snap's end check sees no
            // change. The event fires at once, before the animation finishes, and any running snap
            // is stopped so only one coroutine drives the position.
            if (currentThemeId == themeId) return;
            currentThemeId = themeId;

            if (scrollSnapCoroutine != null)
            {
                this.StopCoroutine(scrollSnapCoroutine);
            }

            scrollSnapCoroutine = this.StartCoroutine(ScrollSnapCoroutine(themeId));
            if (OnThemeChanged != null)
            {
                OnThemeChanged(currentThemeId);
            }
        }
	}
}
