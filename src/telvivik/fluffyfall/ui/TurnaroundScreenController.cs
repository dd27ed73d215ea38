using System;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.skins;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    /// <summary>
    /// Skin reveal: the won or bought skin turns on its stand with its name. A Prepare call picks
    /// the buttons and their callbacks before Show; a button hides the screen, then calls back.
    /// </summary>
    public class TurnaroundScreenController : HideableUI
    {
        [Header("Buttons")]
        [SerializeField] private Button okButton;
        [SerializeField] private Button galleryButton;
        [SerializeField] private Button retryButton;
        [SerializeField] private Button playButton;

        [Header("Skin")]
        [SerializeField] private Text skinName;
        [SerializeField] private GameObject newIcon;
        [SerializeField] private GameObject shinyIcon;
        [SerializeField] private FluffyAppearanceController fluffy;
        [SerializeField, Range(0, 360)] private float turnSpeed = 45f;

        private Action onOk, onGallery, onRetry, onPlay;

        public override void Awake()
        {
            base.Awake();
            okButton.onClick.AddListener(() => Close(onOk));
            galleryButton.onClick.AddListener(() => Close(onGallery));
            retryButton.onClick.AddListener(RetryAd);
            playButton.onClick.AddListener(() => Close(onPlay));
            fluffy.gameObject.SetActive(false);
        }

        public void PreparePaidGatchaUI(Action ok, Action gallery, Action retry, Action play)
        {
            Prepare(ok, gallery, retry, play);
        }

        public void PrepareFreeGatchaUI(Action ok, Action gallery, Action play)
        {
            Prepare(ok, gallery, null, play);
        }

        public void PrepareFTUEGatchaUI(Action ok)
        {
            Prepare(ok, null, null, null);
        }

        public void PrepareIAPUI(Action onDone)
        {
            Prepare(onDone, null, null, null);
        }

        /// <summary>
        /// Only the buttons the last Prepare gave a callback show; retry also needs canRetry and
        /// a rewarded ad ready at its placement.
        /// </summary>
        public void Show(Skin skin, bool canRetry, bool isNew)
        {
            Kilogger.Info("TURNAROUND SCREEN :: SHOW " + skin.name + " NEW " + isNew + " SHINY " + skin.IsShiny);
            skinName.text = skin.name;
            newIcon.SetActive(isNew);
            shinyIcon.SetActive(skin.IsShiny);

            okButton.gameObject.SetActive(onOk != null);
            galleryButton.gameObject.SetActive(onGallery != null);
            retryButton.gameObject.SetActive(onRetry != null && canRetry && AdsManager.Instance.IsAdAvailable(AdsVideoEnum.gatcha_replace_fluffy));
            playButton.gameObject.SetActive(onPlay != null);

            fluffy.gameObject.SetActive(true);
            fluffy.transform.localRotation = Quaternion.identity;
            fluffy.SetSkin(skin, isNew);
            Show();
        }

        private void Prepare(Action ok, Action gallery, Action retry, Action play)
        {
            onOk = ok;
            onGallery = gallery;
            onRetry = retry;
            onPlay = play;
        }

        /// <summary>
        /// The retry is paid with a rewarded ad; an ad that does not reward leaves the reveal as it is.
        /// </summary>
        private void RetryAd()
        {
            AdsManager.Instance.ShowRewardedAd((success) =>
            {
                if (success)
                {
                    Close(onRetry);
                }
            }, AdsVideoEnum.gatcha_replace_fluffy);
        }

        private void Close(Action callback)
        {
            Hide();
            if (callback != null)
            {
                callback();
            }
        }

        private void Update()
        {
            if (!Hidden)
            {
                fluffy.transform.Rotate(Vector3.up, turnSpeed * Time.deltaTime, Space.Self);
            }
        }

        protected override void DoShow()
        {
        }

        protected override void DoHide()
        {
            fluffy.gameObject.SetActive(false);
        }
    }
}
