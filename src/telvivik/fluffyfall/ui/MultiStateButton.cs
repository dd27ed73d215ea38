/*
 * Base for buttons that cycle through a set of states on click and show a sprite, a front colour
 * and a back colour for each state. Subclasses supply the order of states and the index into the
 * three serialized lists. The lists run in parallel and need an entry at every index a state maps
 * to. A click advances the state and then raises OnStateChanged, while setting CurrentState from
 * code only updates the visuals.
 */
using System;
using System.Collections.Generic;
using telvivik.fluffyfall.data;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public abstract class MultiStateButton<T> : MonoBehaviour where T : struct, IConvertible
    {
        [SerializeField]
        protected Button button;
        [SerializeField]
        protected Image stateImage;
        [SerializeField]
        protected Image frontColor;
        [SerializeField]
        protected Image backColor;
        [SerializeField]
        protected List<Sprite> images;
        [SerializeField]
        protected List<Color> frontColors;
        [SerializeField]
        protected List<Color> backColors;
        /// <summary>
        /// The state painted at Start; its serialized value is the starting state until code or a
        /// click changes it.
        /// </summary>
        [SerializeField]
        protected T currentState;

        /// <summary>
        /// Raised only from a click, carrying the state after the change.
        /// </summary>
        public event Action<T> OnStateChanged;
        /// <summary>
        /// Setting this repaints the button but raises no OnStateChanged, so callers can load a
        /// saved value without it counting as a user change.
        /// </summary>
        public T CurrentState
        {
            get => currentState; set
            {
                currentState = value;
                stateImage.sprite = images[GetStateIndex(currentState)];
                frontColor.color = frontColors[GetStateIndex(currentState)];
                backColor.color = backColors[GetStateIndex(currentState)];
            }
        }

        /// <summary>
        /// Paints the serialized state, then hooks the click. The state advances before listeners
        /// are told, so they receive the new value.
        /// </summary>
        public void Start()
        {
            stateImage.sprite = images[GetStateIndex(currentState)];
            frontColor.color = frontColors[GetStateIndex(currentState)];
            backColor.color = backColors[GetStateIndex(currentState)];

            button.onClick.AddListener(() =>
            {
                NextState();
                OnStateChanged?.Invoke(currentState);
            });
        }

        protected void NextState()
        {
            currentState = GetNextState(currentState);
            stateImage.sprite = images[GetStateIndex(currentState)];
            frontColor.color = frontColors[GetStateIndex(currentState)];
            backColor.color = backColors[GetStateIndex(currentState)];
        }

        /// <summary>
        /// Returns the state that follows state on a click.
        /// </summary>
        protected abstract T GetNextState(T state);
        /// <summary>
        /// Maps a state to its position in images, frontColors and backColors.
        /// </summary>
        protected abstract int GetStateIndex(T state);
    }
}
