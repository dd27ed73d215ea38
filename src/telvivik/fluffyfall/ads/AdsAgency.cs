/*
 * Abstract base for an ad back end. Subclasses implement start-up, rewarded video, app lifecycle
 * hooks, purchase reporting and a more-games panel. They tell listeners what happened by calling
 * the protected helpers, which raise the public events.
 */
using System;
using UnityEngine;

namespace telvivik.fluffyfall.ads
{
    public abstract class AdsAgency
    {
        #region PUBLIC_FUNCTIONS

        #region COMMONS
        public abstract void Init(Action<bool> initCallback);
        /// <summary>
        /// Read by no member shown here; subclasses can use it, and the value is in seconds.
        /// </summary>
        protected float timeoutInSec = 300;

        #endregion
        #region ADS
        public abstract bool IsAvailable(AdsVideoEnum videoLocation);

        public abstract void ShowRewardedAd(Action<bool> callback, AdsVideoEnum videoType);

        public abstract void Pause();

        public abstract void Resume();

        public abstract void Quit();

        public abstract void Update();

        public event Action OnAdDisplayed;
        public event Action OnAdClosed;
        public event Action OnAdWillNotDisplay;

        /// <summary>
        /// The ?. means that with no subscribers nothing is raised and nothing throws; the two
        /// helpers below work the same way.
        /// </summary>
        protected void AdDisplaying()
        {
            OnAdDisplayed?.Invoke();
        }
        protected void AdClosing()
        {
            OnAdClosed?.Invoke();
        }
        protected void AdWillNotDisplay()
        {
            OnAdWillNotDisplay?.Invoke();
        }

        #endregion
        #region IAP

        public abstract void IAPdone(string id, float price, bool isARestore, string isoCurrency);

        #endregion

        #region MORE GAMES
        public event Action<MoreGamesStatus> OnMoreGamesStatusChanged;

        /// <summary>
        /// OnMoreGamesStatusEventFired runs only when at least one handler is subscribed, and only
        /// after every handler has received the status.
        /// </summary>
        public void MoreGamesStatusChanged(MoreGamesStatus status)
        {
            if (OnMoreGamesStatusChanged != null)
            {
                OnMoreGamesStatusChanged(status);
                OnMoreGamesStatusEventFired();
            }
        }

        public enum MoreGamesStatus
        {
            NOT_AVAILABLE,
            AVAILABLE,
            AVAILABLE_WITH_NEW_GAMES,
        }

        protected abstract void OnMoreGamesStatusEventFired();
        public abstract void ShowMoreGames();
        #endregion
        #endregion
    }
}
