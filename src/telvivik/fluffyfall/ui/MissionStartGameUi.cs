/*
 * Shows the current mission on a banner before a run and a small progress counter during it. Awake
 * subscribes to the mission manager's progress, reset and complete events, and OnDestroy removes
 * them. Show fills the banner from the active mission. Hide lowers it, at once or after a delay,
 * through the Animator's ShowBanner flag.
 */
using DG.Tweening;
using quarefen.core;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.data;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class MissionStartGameUI : MonoBehaviour
    {
        [SerializeField]
        Text missionText;
        [SerializeField]
        Text progressText;
        [SerializeField]
        Text objectiveText;
        [SerializeField]
        GameObject ingameProgressGO;
        [SerializeField]
        Text ingameProgressText;
        [SerializeField]
        Text ingameObjectiveText;

        [SerializeField]
        Image progressImage;

        /// <summary>
        /// Animator on the same GameObject, taken in Awake; it drives the banner through the
        /// ShowBanner bool.
        /// </summary>
        Animator screenAnimator;

        [SerializeField]
        BestScorePanelManager missionCompletePanel;

        static string SHOW_BANNER = "ShowBanner";

        public void Awake()
        {
            screenAnimator = GetComponent<Animator>();

            // These handlers stay attached until OnDestroy, so the manager's Instance must exist
            // when Awake runs.
            MissionsAndAchievementsManager.Instance.OnMissionProgress += InGameMissionProgress;
            MissionsAndAchievementsManager.Instance.OnResetMissionProgress += InGameResetMissionProgress;
            MissionsAndAchievementsManager.Instance.OnMissionComplete += InGameMissionComplete;
        }

        private void InGameResetMissionProgress()
        {
            // The current colour is captured first so the tween can fade the red flash back to it
            // over half a second; a fade still running is completed first, so it is the colour
            // before any flash.
            ingameProgressText.DOKill(true);
            var color = ingameProgressText.color;
            ingameProgressText.color = Color.red;
            ingameProgressText.text = "0";
            ingameProgressText.DOColor(color, 0.5f);
        }

        public void OnDestroy()
        {
            // The manager may already be gone at teardown, hence the null check before removing
            // the handlers.
            if(MissionsAndAchievementsManager.Instance != null)
            { 
                MissionsAndAchievementsManager.Instance.OnMissionProgress -= InGameMissionProgress;
                MissionsAndAchievementsManager.Instance.OnResetMissionProgress -= InGameResetMissionProgress;
                MissionsAndAchievementsManager.Instance.OnMissionComplete -= InGameMissionComplete;
            }
        }

        /// <summary>
        /// Mission completion is handed to the best-score panel's banner.
        /// </summary>
        private void InGameMissionComplete()
        {
            missionCompletePanel.TriggerBanner();
        }

        public void Show()
        {
            // Stops coroutines running on this component before the banner state is set again.
            StopAllCoroutines();

            // The flag is lowered and the in-game counter hidden first, so with no active mission
            // the banner stays down.
            screenAnimator.SetBool(SHOW_BANNER, false);
            ingameProgressGO.SetActive(false);

            if (MissionsAndAchievementsManager.Instance.IsMissionActive)
            {
                missionText.text = DataManager.Instance.Translation.GetTranslation(MissionsAndAchievementsManager.Instance.CurrentMission.text, MissionsAndAchievementsManager.Instance.Objective.ToString());
                // Progress as a fraction of the objective: 3 of 10 gives a fill of 0.3.
                progressImage.fillAmount = MissionsAndAchievementsManager.Instance.Progession / MissionsAndAchievementsManager.Instance.Objective;

                // Both numbers are cast to int for display, dropping any fraction, so 7.8 shows as
                // 7.
                progressText.text = ((int)MissionsAndAchievementsManager.Instance.Progession).ToString();
                objectiveText.text = "/" + (int)MissionsAndAchievementsManager.Instance.Objective;

                screenAnimator.SetBool(SHOW_BANNER, true);
            }
        }

        /// <summary>
        /// The in-game counter always hides at once. The banner drops now when delay is zero or
        /// less, otherwise after delay seconds through DelayInvoke.
        /// </summary>
        public void Hide(float delay)
        {
            ingameProgressGO.SetActive(false);
            if (delay <= 0)
            {
                screenAnimator.SetBool(SHOW_BANNER, false);
            }
            else
            {
                this.DelayInvoke(() => screenAnimator.SetBool(SHOW_BANNER, false), delay);
            }
        }

        /// <summary>
        /// Each progress event shows the counter and writes the truncated value over the objective.
        /// It then pops the counter to 1.3 times its size and tweens it back to 1 over 0.7 seconds.
        /// </summary>
        private void InGameMissionProgress(float progress)
        {
            ingameProgressGO.SetActive(true);
            ingameProgressText.text = ((int)progress).ToString();
            ingameObjectiveText.text = "/" + (int)MissionsAndAchievementsManager.Instance.Objective;
            ingameProgressGO.transform.localScale = Vector3.one * 1.3f;
            ingameProgressGO.transform.DOScale(1, 0.7f);
        }
    }
}
