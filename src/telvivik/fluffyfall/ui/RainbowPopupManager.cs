/*
 * Shows a modal rainbow-day popup at most once per rainbow day, tracked by a saved flag.
 * ShouldDisplayRainbowPopup clears the flag on ordinary days. The first time it is asked on a
 * rainbow day, it sets the flag and saves at once, so the check itself marks the popup as shown.
 * Both display methods fill the texts from translations, bind OK to hiding, fade in a dark
 * backdrop and scale the dialog up; hiding reverses these steps. Test mode shows a test object and
 * skips the day and flag checks.
 */
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.services.save;
using DG.Tweening;
using quarefen.core;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

namespace telvivik.fluffyfall.ui
{
    public class RainbowPopupManager : MonoBehaviour
    {
        [SerializeField] private bool testModeActivated;
        [SerializeField] private GameObject testObject;
        
        [SerializeField] private Text rainbowMessage;
        [SerializeField] private Text rainbowConfirm;

        [SerializeField] private GameObject dialogChild;
        [SerializeField] private Button dialogOk;

        private void Awake()
        {
            // The popup starts hidden: a transparent backdrop, no input or raycast blocking, and a
            // zero-scale dialog that ShowDialog later tweens in.
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;

            dialogChild.transform.localScale = new Vector3(0, 0, 0);
        }

        private void Start()
        {
            if (testModeActivated)
            {
                testObject.SetActive(true);
                // force is false, but test mode makes ShouldDisplayRainbowPopup return true.
                DisplayRainbowPopup(false);
            }
            else
            {
                testObject.SetActive(false);
            }
        }
        
        private bool ShouldDisplayRainbowPopup()
        {
            SaveService saveService = Services.GetService<SaveService>();
            
            //si on est pas un rainbow day
            if (!RainbowDayManager.Instance.IsRainbowDay && !testModeActivated)
            {
                // The flag is reset on an ordinary day so the popup can appear on the next rainbow
                // day; the game is saved only when the flag was set.
                bool rainbowPopup = saveService.Save.RateUpDayPopupDisplayed();
                //on remet a false la valeur de RateUpDayPopupDisplayed
                if (rainbowPopup)
                {
                    saveService.Save.SetRateUpDayPopupDisplayed(false);
                    saveService.SaveGame(success => { }, true);
                }
                return false;
            }
            
            // Test mode reaches this point on any day and shows the popup without reading or
            // setting the flag.
            if (testModeActivated)
            {
                return true;
            }
            
            bool displayed = saveService.Save.RateUpDayPopupDisplayed();
            
            //si le popup rainbow a deja ete affiche
            if (displayed)
            {
                return false;
            }

            //sinon on affiche le popup puis on enregistre qu'il a ete affiche
            saveService.Save.SetRateUpDayPopupDisplayed(true);
            saveService.SaveGame(success => { }, true); //important de sauvegarder car popup peut etre affiche plusieurs fois par session
            return true;
        }

        public void DisplayRainbowPopup(bool force = false)
        {
            // force skips the check entirely, so a forced popup neither reads nor sets the saved
            // flag.
            if (!force && !ShouldDisplayRainbowPopup())
            {
                return;
            }

            rainbowMessage.text = DataManager.Instance.Translation["RAINBOW POPUP MESSAGE"];
            rainbowConfirm.text = DataManager.Instance.Translation["RAINBOW POPUP CONFIRM"];

            // Rebinding replaces any earlier listener, so OK runs HideDialog once per press.
            dialogOk.onClick.RemoveAllListeners();
            dialogOk.onClick.AddListener(() => { HideDialog(); });

            ShowDialog();
        }
        
        /// <summary>
        /// This popup is not limited by the day or the flag; callers decide when it appears.
        /// </summary>
        public void DisplayRainbowPopupSoon()
        {
            rainbowMessage.text = DataManager.Instance.Translation["RAINBOW POPUP SOON MESSAGE"];
            rainbowConfirm.text = DataManager.Instance.Translation["RAINBOW POPUP SOON CONFIRM"];

            dialogOk.onClick.RemoveAllListeners();
            dialogOk.onClick.AddListener(() => { HideDialog(); });

            ShowDialog();
        }

        private void ShowDialog()
        {
            dialogChild.transform.DOScale(1, 0.1f);
            GetComponent<Image>().DOColor(new Color(0, 0, 0, 0.8f), 0.1f);
            
            // Input turns on at once, while the 0.1-second tweens are still running.
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        private void HideDialog()
        {
            GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 0.1f);
            dialogChild.transform.DOScale(0, 0.1f);
            
            // Input turns off at once, so the shrinking dialog cannot be pressed again.
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        
        private void Update()
        {
            //for android backbutton...
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // This invokes whatever OK is bound to, even when the dialog is already hidden;
                // once a display method has run, that only repeats the hidden state.
                dialogOk.onClick.Invoke();
            }
        }
    }
}
