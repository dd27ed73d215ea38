/*
 * Handles a rate-the-app dialog. Awake hides it by making the overlay transparent, scaling the
 * dialog to zero and turning off the CanvasGroup, and Show reverses all three. Outside test mode,
 * Show only opens the dialog when every check passes: the device is online, the remote config
 * enables it, the user has not rated yet, and enough games have passed since the last prompt.
 * Accepting marks the app as rated and opens the store page for the platform. Cancelling, either
 * by button or by Escape, only hides the dialog.
 */
using DG.Tweening;
using quarefen.core.remote;
using quarefen.tools.networking;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class RateMeUI : MonoBehaviour
    {
        public const string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID";
        public const string IOS_APP_ID     = "YOUR_IOS_APP_ID";

        private const string GAME_PLAYED_SINCE_LAST_PROMPT = "GAME_PLAYED_SINCE_LAST_PROMPT";
        private const string ALREADY_RATED                 = "ALREADY_RATED";

        private bool isDisplayed;

        [Header("Testing")]
        [SerializeField] private bool testMode;

        [Header("Settings")]
        [SerializeField] private Button   storeButton;
        [SerializeField] private Button   cancelButton;
        [SerializeField] private GameObject dialogChild;
        [SerializeField] private Animator logoAnimator;

        private void Awake()
        {
            isDisplayed = false;
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
            dialogChild.transform.localScale = new Vector3(0, 0, 0);
            // Turning off interaction and raycast blocking keeps the hidden overlay from catching
            // taps meant for the UI beneath it.
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        public void Start()
        {
            storeButton.onClick.AddListener(() => RateStoreAction());
            cancelButton.onClick.AddListener(() => CancelAction());
            
            // In test mode the dialog opens at Start with no checks, and the games counter is not
            // reset.
            if (testMode) Show();
        }

        private void Update()
        {
            // Escape only closes the dialog while it is showing.
            if (isDisplayed && Input.GetKeyUp(KeyCode.Escape)) CancelAction();
        }

        public void Show()
        {
            if (!testMode)
            {
                // The logo trigger fires before the checks, so it runs even when the dialog stays
                // hidden.
                logoAnimator.SetTrigger("Show");

                RateMeRemoteData data = RemoteModels.GetRemoteModel<RateMeRemoteData>();

                if (!InternetConnectivityChecker.Instance.IsConnectedToInternet || !data.RateMeActivated) return;

                int alreadyRated = PlayerPrefs.GetInt(ALREADY_RATED, 0);

                if (alreadyRated == 1)
                {
                    return;
                }

                int gameSinceLastRateMe = 0;
                // A missing key counts as zero games. With a threshold of 3, a count of 2 keeps
                // the dialog hidden. A count of 3 shows it and resets the count to zero. A
                // threshold of 0 shows it on every passing call.
                if (PlayerPrefs.HasKey(GAME_PLAYED_SINCE_LAST_PROMPT)) gameSinceLastRateMe = PlayerPrefs.GetInt(GAME_PLAYED_SINCE_LAST_PROMPT);

                bool readyToNagKid = false;

                if (gameSinceLastRateMe >= data.GamesBetweenTwoRateMe) readyToNagKid = true;

                if (readyToNagKid)
                {
                    isDisplayed = true;
                    dialogChild.transform.DOScale(1, 0.1f);
                    GetComponent<Image>().DOColor(new Color(0, 0, 0, 0.8f), 0.1f);
                    GetComponent<CanvasGroup>().interactable = true;
                    GetComponent<CanvasGroup>().blocksRaycasts = true;
                    // The counter is reset only when the dialog is actually shown, and it is saved
                    // right away.
                    PlayerPrefs.SetInt(GAME_PLAYED_SINCE_LAST_PROMPT, 0);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                isDisplayed = true;
                dialogChild.transform.DOScale(1, 0.1f);
                GetComponent<Image>().DOColor(new Color(0, 0, 0, 0.8f), 0.1f);
                GetComponent<CanvasGroup>().interactable = true;
                GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        }

        private void RateStoreAction()
        {
            // The dialog is hidden first. The rated flag is then saved, so every later Show
            // returns early, even on platforms other than the two where a store URL is opened.
            CancelAction();

            PlayerPrefs.SetInt(ALREADY_RATED, 1);
            PlayerPrefs.Save();
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    Application.OpenURL("market://details?id=" + ANDROID_APP_ID);
                    break;

                case RuntimePlatform.IPhonePlayer:
                    Application.OpenURL("itms-apps://itunes.apple.com/app/id" + IOS_APP_ID);
                    break;
            }
        }

        private void CancelAction()
        {
            isDisplayed = false;
            GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 0.1f);
            dialogChild.transform.DOScale(0, 0.1f);
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }
}
