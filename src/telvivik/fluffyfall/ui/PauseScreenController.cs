/*
 * Runs the pause screen and its sound-effects, music and control-type buttons. DoShow loads the
 * saved settings into the buttons and mutes the environment sound. Each button change writes its
 * setting into the global save data at once, applies volume changes immediately and sets changed.
 * DoHide saves the global data only when something changed, then restores the environment sound.
 */
using DG.Tweening;
using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.effects;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using UnityEngine;
using UnityEngine.UI;
using telvivik.fluffyfall.analytics;

namespace telvivik.fluffyfall.ui
{
    public class PauseScreenController : HideableUI
    {
        [SerializeField]
        VolumeButton fxButton;
        [SerializeField]
        VolumeButton musicButton;
        [SerializeField]
        ControlsButton controlButton;
        [SerializeField]
        Animator pauseMenuAnimator;

        bool changed;
        SaveService saveService;

        /// <summary>
        /// Hash computed once for the Animator's isIN bool.
        /// </summary>
        static int IS_IN = Animator.StringToHash("isIN");

        private void Start()
        {
            // Hides first. This runs before saveService is set, which works because changed is
            // still false, so no save is attempted.
            DoHide();
            saveService = Services.GetService<SaveService>();
            // Handlers are attached once for the controller's life; they fire only on clicks, not
            // when InitButtons sets the states.
            fxButton.OnStateChanged += FxButton_OnStateChanged;
            musicButton.OnStateChanged += MusicButton_OnStateChanged;
            controlButton.OnStateChanged += ControlButton_OnStateChanged;
        }

        /// <summary>
        /// Uses the CurrentState setter, which repaints without raising OnStateChanged, so opening
        /// the menu never marks it changed.
        /// </summary>
        private void InitButtons()
        {
            fxButton.CurrentState = saveService.Global.content.settings.FxLevel;
            musicButton.CurrentState = saveService.Global.content.settings.MusicLevel;
            controlButton.CurrentState = saveService.Global.content.settings.ControlType;
        }

        private void MusicButton_OnStateChanged(Settings.SoundLevel musicLevel)
        {
            changed = true;
            saveService.Global.content.settings.MusicLevel = musicLevel;
            AudioManager.Instance.SetMusicLevel(musicLevel);
        }

        /// <summary>
        /// The control type is only stored; it needs no audio call.
        /// </summary>
        private void ControlButton_OnStateChanged(Settings.Control controls)
        {
            changed = true;
            saveService.Global.content.settings.ControlType = controls;
        }

        private void FxButton_OnStateChanged(Settings.SoundLevel fxLevel)
        {
            changed = true;
            saveService.Global.content.settings.FxLevel = fxLevel;
            AudioManager.Instance.SetFxLevel(fxLevel);
        }

        protected override void DoShow()
        {
            group.alpha = 1;
            // Cleared on each opening, so a later hide saves only what changed during this visit.
            changed = false;
            InitButtons();
            pauseMenuAnimator.gameObject.SetActive(true);
            pauseMenuAnimator.SetBool(IS_IN, true);
            AudioManager.Instance.MuteEnvironmentForPause();
        }

        protected override void DoHide()
        {
            // One save per visit, however many buttons were pressed; the callback only logs.
            if (changed)
            {
                saveService.SaveGlobal(() => Kilogger.Debug("GLOBAL SAVED ON PAUSE EXIT "));
            }
            group.alpha = 0;
            pauseMenuAnimator.SetBool(IS_IN, false);
            AudioManager.Instance.RestoreEnvironementForPause();
        }
    }
}
