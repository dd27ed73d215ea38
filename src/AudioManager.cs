/*
 * Keeps one persistent audio object that plays three music tracks together and crossfades them by
 * volume according to CurrentState, and sets exposed mixer parameters for music, effects and
 * in-game effects. Init must run once before anything else. It creates the audio sources, applies
 * the saved sound levels, starts all three clips together, subscribes to ad events and starts
 * UpdateCoroutine. Once per frame, that coroutine restarts tracks at fixed playback times so they
 * stay aligned, moves three fade values toward the current state, and mutes or restores in-game
 * effects on state changes. Ad and pause methods change mixer levels directly.
 */
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;
using quarefen.core;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    /// <summary>
    /// Finds the instance lazily on first use. When none exists it logs a warning and returns null,
    /// so callers must handle a null result.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if ( !instance )
            {
                instance = FindObjectOfType < AudioManager > ();

                if ( !instance )
                {
                    Kilogger.Warn ( "There is no AudioManager but one script is trying to access it" );
                }
            }
            return instance;
        }
    }

    private void Awake ()
    {
        // A second AudioManager, such as one in a reloaded scene, destroys its own object, so the
        // first one and its playing sources survive scene loads.
        if ( instance != null && instance != this )
        {
            Destroy ( gameObject );
        }
        else
        {
            // The getter may have set instance to this already, before this Awake.
            instance = this;
            DontDestroyOnLoad ( gameObject );
        }
    }

    /// <summary>
    /// Init creates these three music sources and starts all of them together; only their volume
    /// decides which one is heard.
    /// </summary>
    private AudioSource AudioSourceMenu;
    private AudioSource AudioSourceGame;
    private AudioSource AudioSourceEndGame;

    public AudioClip MainMenuMusic;
    public AudioClip GameMenuMusic;
    public AudioClip EndMenuMusic;

    public AudioMixerGroup mixerMainMenu;
    public AudioMixerGroup mixerGameLoop;
    public AudioMixerGroup mixerEndGame;

    public float GameTransitionSpeed;
    public float EndTransitionSpeed;

    /// <summary>
    /// previousState holds CurrentState as of the last coroutine frame and is used to detect the
    /// first frame in Game.
    /// </summary>
    private GameStates previousState;
    public GameStates CurrentState;

    private float MusicTimer;
    private int MusicTempo;

    /// <summary>
    /// Fade values from 0 to 1, copied each frame to the three source volumes.
    /// </summary>
    private float MainMusicPower;
    private float GameMusicPower;
    private float EndMusicPower;

    [Header ( "InGame FX Management" )]
    [Space]
    public AudioMixerGroup inGameFxAudioMixerGroup;
    private AudioMixer inGameFxAudioMixer;
    /// <summary>
    /// Mixer levels in decibels for the in-game effects parameter: 0 leaves the group unchanged,
    /// and -80 is the mixer floor, which is silent.
    /// </summary>
    public readonly float inGameFxVolume = 0;
    public readonly float mutedVolumeValue = -80;

    [Header ( "Music level management" )]
    [Space]
    public AudioMixerGroup MusicAudioMixerGroup;
    private AudioMixer musicAudioMixer;

    /// <summary>
    /// Decibel values used by SetMusicLevel for each saved sound level; the fx block below does the
    /// same for SetFxLevel.
    /// </summary>
    [SerializeField]
    private float musicOffVolume = -80;
    [SerializeField]
    private float musicLowVolume = -40;
    [SerializeField]
    private float musicMediumVolume = -20;
    [SerializeField]
    private float musicHighVolume = 0;
    

    [Header ( "fx level management" )]
    [Space]
    public AudioMixerGroup FxAudioMixerGroup;
    private AudioMixer fxAudioMixer;
    
    [SerializeField]
    private float fxOffVolume = -80;
    [SerializeField]
    private float fxLowVolume = -40;
    [SerializeField]
    private float fxMediumVolume = -20;
    [SerializeField]
    private float fxHighVolume = 0;

    /// <summary>
    /// Names of exposed mixer parameters; each mixer must expose the name it is set with.
    /// </summary>
    private static string GAMEFXVOLUME = "GameFxVolume";
    private static string MUSIC_VOLUME = "MusicVolume";
    private static string FX_VOLUME = "FxVolume";

    public enum GameStates
    {
        Main,
        Game,
        End,
    }

    /// <summary>
    /// Guards Init so sources are not added and ad events are not subscribed twice.
    /// </summary>
    private bool initDone = false;

    [Range ( 0, 5 )]
    public float gameMuteDelay = 2;
    [Range ( 0, 5 )]
    public float attenuationDelay = 2;

    /// <summary>
    /// Handle of the running in-game effects fade, plus a flag that it was started; together they
    /// allow one fade per stay in End.
    /// </summary>
    private Coroutine muteGameCoroutine;
    private bool coroutinePerformed = false;

    public void Init ()
    {
        if ( !initDone )
        {
            // The saved settings must be available from the service before Init runs.
            SaveService saveService = Services.GetService < SaveService > ();

            // buttonsSource is created only here, so the button sound methods work only after
            // Init.
            buttonsSource = gameObject.AddComponent < AudioSource > ();
            buttonsSource.outputAudioMixerGroup = buttonsMixer;
            buttonsSource.playOnAwake = false;
            buttonsSource.loop = false;

            AudioSourceMenu = gameObject.AddComponent < AudioSource > ();
            AudioSourceGame = gameObject.AddComponent < AudioSource > ();
            AudioSourceEndGame = gameObject.AddComponent < AudioSource > ();

            AudioSourceMenu.playOnAwake = false;
            AudioSourceGame.playOnAwake = false;
            AudioSourceEndGame.playOnAwake = false;

            // Starting previousState at End makes the first frame in Game count as an entry, so
            // in-game effects are unmuted even if Game is the first state reached after Init.
            previousState = GameStates.End;
            CurrentState = GameStates.Main;

            // The mixers come from the assigned groups, and SetFxLevel and SetMusicLevel do
            // nothing until these are set, so this must precede the next two calls.
            inGameFxAudioMixer = inGameFxAudioMixerGroup.audioMixer;
            musicAudioMixer = MusicAudioMixerGroup.audioMixer;
            fxAudioMixer = FxAudioMixerGroup.audioMixer;

            SetFxLevel ( saveService.Global.content.settings.FxLevel );
            SetMusicLevel ( saveService.Global.content.settings.MusicLevel );

            AudioSourceMenu.clip = MainMenuMusic;
            AudioSourceMenu.outputAudioMixerGroup = mixerMainMenu;
            AudioSourceGame.clip = GameMenuMusic;
            AudioSourceGame.outputAudioMixerGroup = mixerGameLoop;
            AudioSourceEndGame.clip = EndMenuMusic;
            AudioSourceEndGame.outputAudioMixerGroup = mixerEndGame;

            // The menu track starts audible and the others silent, matching CurrentState Main; all
            // three start from time zero so they stay in step.
            AudioSourceMenu.volume = 1;
            AudioSourceGame.volume = 0;
            AudioSourceEndGame.volume = 0;

            AudioSourceMenu.Play ();
            AudioSourceGame.Play ();
            AudioSourceEndGame.Play ();

            AdsManager.Instance.OnAdClosed += RestoreBackgroundAfterAd;
            AdsManager.Instance.OnAdDisplayed += MuteBackgroundForAd;

            StartCoroutine ( UpdateCoroutine () );

            initDone = true;
        }
    }
    
    public void SetMusicLevel ( Settings.SoundLevel musicLevel )
    {
        // Returns without effect before Init has taken the mixer, so early calls are ignored; Init
        // applies the saved level itself.
        if ( !musicAudioMixer )
        {
            return;
        }

        // Maps each saved level to its serialized decibel value; any other value leaves the mixer
        // as it is.
        switch ( musicLevel )
        {
            case Settings.SoundLevel.high:
                musicAudioMixer.SetFloat ( MUSIC_VOLUME, musicHighVolume );
                break;
            case Settings.SoundLevel.medium:
                musicAudioMixer.SetFloat ( MUSIC_VOLUME, musicMediumVolume );
                break;
            case Settings.SoundLevel.low:
                musicAudioMixer.SetFloat ( MUSIC_VOLUME, musicLowVolume );
                break;
            case Settings.SoundLevel.off:
                musicAudioMixer.SetFloat ( MUSIC_VOLUME, musicOffVolume );
                break;
        }
    }

    public void SetFxLevel ( Settings.SoundLevel fxLevel )
    {
        // Same pattern as SetMusicLevel, applied to the effects mixer.
        if ( !fxAudioMixer )
        {
            return;
        }

        switch ( fxLevel )
        {
            case Settings.SoundLevel.high:
                fxAudioMixer.SetFloat ( FX_VOLUME, fxHighVolume );
                break;
            case Settings.SoundLevel.medium:
                fxAudioMixer.SetFloat ( FX_VOLUME, fxMediumVolume );
                break;
            case Settings.SoundLevel.low:
                fxAudioMixer.SetFloat ( FX_VOLUME, fxLowVolume );
                break;
            case Settings.SoundLevel.off:
                fxAudioMixer.SetFloat ( FX_VOLUME, fxOffVolume );
                break;
        }
    }


    private IEnumerator UpdateCoroutine ()
    {
        while ( true )
        {
            // Waits for the end of each frame, so a state change made during a frame is applied in
            // that same frame.
            yield return new WaitForEndOfFrame ();

            // Outside Game, if the menu or end track has stopped, all three restart together so
            // they stay aligned.
            if ( !AudioSourceMenu.isPlaying || !AudioSourceEndGame.isPlaying )
            {
                if ( CurrentState != GameStates.Game )
                {
                    AudioSourceEndGame.Stop ();
                    AudioSourceEndGame.Play ();
                    AudioSourceMenu.Stop ();
                    AudioSourceMenu.Play ();
                    AudioSourceGame.Stop ();
                    AudioSourceGame.Play ();
                }
            }

            // Once the menu track reaches 12.790 s, the menu and end tracks restart. The game
            // track restarts with them only outside Game and when it is fully silent, so audible
            // game music is not cut.
            if ( AudioSourceMenu.time >= 12.790f )
            {
                AudioSourceMenu.Stop ();
                AudioSourceMenu.Play ();
                AudioSourceEndGame.Stop ();
                AudioSourceEndGame.Play ();

                if (CurrentState == GameStates.Main || CurrentState == GameStates.End)
                {
                    if (GameMusicPower <= 0)
                    {
                        AudioSourceGame.Stop();
                        AudioSourceGame.Play();
                    }
                }
            }

            // In Game, only the game track restarts, once it reaches 153.590 s.
            if ( CurrentState == GameStates.Game && AudioSourceGame.time >= 153.590f )
            {
                AudioSourceGame.Stop ();
                AudioSourceGame.Play ();
            }

            // Being in Main or Game cancels any running in-game effects fade and clears
            // coroutinePerformed, so the next End starts a fresh fade.
            if ( CurrentState == GameStates.Main )
            {
                if ( muteGameCoroutine != null)
                {
                    StopCoroutine ( muteGameCoroutine );
                    muteGameCoroutine = null;
                }

                coroutinePerformed = false;

                // In Main, in-game effects are forced silent every frame.
                inGameFxAudioMixer.SetFloat ( GAMEFXVOLUME, mutedVolumeValue );
                // Each fade moves by deltaTime times the speed, clamped to 0..1. With
                // GameTransitionSpeed 0.5 and 0.02 s frames, each value moves 0.01 per frame, so a
                // full crossfade takes 2 s.
                MainMusicPower = Mathf.Clamp ( MainMusicPower + Time.deltaTime * GameTransitionSpeed, 0, 1 );
                GameMusicPower = Mathf.Clamp ( GameMusicPower - Time.deltaTime * GameTransitionSpeed, 0, 1 );
                EndMusicPower = Mathf.Clamp ( EndMusicPower - Time.deltaTime * GameTransitionSpeed, 0, 1 );
            }
            if ( CurrentState == GameStates.Game )
            {
                if ( muteGameCoroutine != null)
                {
                    StopCoroutine ( muteGameCoroutine );
                    muteGameCoroutine = null;
                }

                coroutinePerformed = false;

                // Unmutes in-game effects only on the first frame in Game, so a pause mute made
                // during play is not undone on later frames.
                if ( previousState != GameStates.Game )
                {
                    inGameFxAudioMixer.SetFloat ( GAMEFXVOLUME, inGameFxVolume );
                }
                MainMusicPower = Mathf.Clamp ( MainMusicPower - Time.deltaTime * GameTransitionSpeed, 0, 1 );
                GameMusicPower = Mathf.Clamp ( GameMusicPower + Time.deltaTime * GameTransitionSpeed, 0, 1 );
                EndMusicPower = Mathf.Clamp ( EndMusicPower - Time.deltaTime * GameTransitionSpeed, 0, 1 );
            }
            if ( CurrentState == GameStates.End )
            {
                // Starts the delayed fade only once per stay in End.
                if (muteGameCoroutine == null && !coroutinePerformed)
                {
                    muteGameCoroutine = StartCoroutine ( muteGameCoroutineFunction () );
                }
                // End uses EndTransitionSpeed for all three fades instead of GameTransitionSpeed.
                MainMusicPower = Mathf.Clamp ( MainMusicPower - Time.deltaTime * EndTransitionSpeed, 0, 1 );
                GameMusicPower = Mathf.Clamp ( GameMusicPower - Time.deltaTime * EndTransitionSpeed, 0, 1 );
                EndMusicPower = Mathf.Clamp ( EndMusicPower + Time.deltaTime * EndTransitionSpeed, 0, 1 );
            }

            AudioSourceMenu.volume = MainMusicPower;
            AudioSourceGame.volume = GameMusicPower;
            AudioSourceEndGame.volume = EndMusicPower;

            // Updated last, so the next frame compares against this frame's state.
            previousState = CurrentState;
        }
    }

    /// <summary>
    /// Waits gameMuteDelay seconds, then lowers in-game effects linearly from 0 dB toward
    /// mutedVolumeValue over attenuationDelay seconds. With attenuationDelay 2, one second into the
    /// ramp the level is -80 * 1 / 2 = -40 dB. With attenuationDelay 0 the loop is skipped and the
    /// level stays unchanged.
    /// </summary>
    private IEnumerator muteGameCoroutineFunction ()
    {
        Kilogger.Debug ( "Mutting environnment" );
        coroutinePerformed = true;
        var time = 0f;
        yield return new WaitForSeconds ( gameMuteDelay );
        while ( time < attenuationDelay )
        {
            time += Time.deltaTime;
            inGameFxAudioMixer.SetFloat ( GAMEFXVOLUME, mutedVolumeValue * time / attenuationDelay );
            yield return new WaitForEndOfFrame ();
        }
    }

    /// <summary>
    /// Pause mute and restore act on the same parameter that UpdateCoroutine writes every frame in
    /// Main and that a running fade writes in End.
    /// </summary>
    public void MuteEnvironmentForPause ()
    {
        inGameFxAudioMixer.SetFloat ( GAMEFXVOLUME, mutedVolumeValue );
    }

    public void RestoreEnvironementForPause ()
    {
        inGameFxAudioMixer.SetFloat ( GAMEFXVOLUME, inGameFxVolume );
    }

    /// <summary>
    /// Only mixer levels change and the saved settings stay as they are, so
    /// RestoreBackgroundAfterAd can reread and reapply them.
    /// </summary>
    public void MuteBackgroundForAd ()
    {
        SetMusicLevel ( Settings.SoundLevel.off );
        SetFxLevel ( Settings.SoundLevel.off );
    }

    public void RestoreBackgroundAfterAd ()
    {
        SaveService saveService = Services.GetService < SaveService > ();
        SetMusicLevel ( saveService.Global.content.settings.MusicLevel );
        SetFxLevel ( saveService.Global.content.settings.FxLevel );
    }

    #region Buttons Management
    [Header ( "Buttons Management" )]
    [Space]
    [SerializeField]
    private AudioClip smallButtonIn;
    [SerializeField]
    private AudioClip bigButtonIn;
    [SerializeField]
    private AudioClip buttonOut;
    [SerializeField]
    private AudioMixerGroup buttonsMixer;
    private AudioSource buttonsSource;
    /// <summary>
    /// Button sounds go through buttonsSource; PlayOneShot lets rapid clicks overlap without
    /// cutting each other off.
    /// </summary>
    public void ButtonClick ()
    {
        buttonsSource.PlayOneShot ( smallButtonIn );
    }

    public void BigButtonClick ()
    {
        buttonsSource.PlayOneShot ( bigButtonIn );
    }

    public void ButtonRelease ()
    {
        buttonsSource.PlayOneShot ( buttonOut );
    }
    #endregion
}
