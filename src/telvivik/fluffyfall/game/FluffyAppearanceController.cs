/*
 * Drives how a fluffy character looks: its own copies of the body and face materials, the skin's
 * effect objects, its particle systems, and the animated face and death sequences. Start clones
 * the particle prefabs under this transform in a stopped state; SetSkin then clones the skin's
 * materials, spawns its effects and starts the blink loop. The face is a float on the face
 * material that Blink, Hit, DeathFace and Sleep overwrite, and blinkCoroutine and hitCoroutine
 * hold the running loops so they can be stopped. Burn, Laserized and Sawed each end in Death,
 * which plays particles and, after DisparitionTimeOut, hides the model and invokes the caller's
 * callback; ResetEffects undoes these changes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using telvivik.fluffyfall.skins;
using quarefen.core;
using System;

namespace telvivik.fluffyfall.game
{
    public class FluffyAppearanceController : MonoBehaviour
    {
        [SerializeField] private Mesh hdMesh;
        [SerializeField] private Mesh sdMesh;
        /// <summary>
        /// Value written to the gallery material's _Grey property while the skin is not owned;
        /// FadeUnOwned tweens towards it.
        /// </summary>
        [SerializeField] [Range(0, 1)] private float GreyLevelWhenNotOwned = 1f;
        [SerializeField] [Range(0, 1)] private float GreyLevelWhenOwned;
        [SerializeField] private GameObject newAura;
        [SerializeField] private GameObject selectedArrow;
        
        [Header("Particles")]
        [Space]
        [SerializeField] private ParticleSystem obstacleDeathParticles;
        /// <summary>
        /// Each prefab field below has a matching instance field that InstanciateParticles fills;
        /// the death and hit methods play the instances, never the prefabs.
        /// </summary>
        private ParticleSystem obstacleDeathParticlesInstance;
        [SerializeField] private ParticleSystem obstacleDeathChallengeParticles;
        private ParticleSystem obstacleDeathChallengeParticlesInstance;
        [Space]
        [SerializeField] private ParticleSystem fireParticles;
        private ParticleSystem fireParticlesInstance;
        /// <summary>
        /// Seconds between the start of the burn and the common Death sequence, so the callback
        /// fires after burnDeathDelay plus DisparitionTimeOut.
        /// </summary>
        [SerializeField] [Range(0, 5)] private float burnDeathDelay;
        [SerializeField] private ParticleSystem laserParticles;
        private ParticleSystem laserParticlesInstance;
        [SerializeField] [Range(0, 5)] private float laserDeathDelay;
        [SerializeField] private ParticleSystem sawParticles;
        private ParticleSystem sawParticlesInstance;
        [SerializeField] private ParticleSystem iceParticles;
        private ParticleSystem iceParticlesInstance;
        [SerializeField] private ParticleSystem waterParticles;
        private ParticleSystem waterParticleInstance;
        [SerializeField] private GameObject shinyParticles;
        [SerializeField] private ParticleSystem changeSkinParticle;
        private ParticleSystem changeSkinParticleInstance;

        private SkinnedMeshRenderer fluffyRenderer;

        /// <summary>
        /// Finds the first SkinnedMeshRenderer on this object or its children on first use and
        /// caches it in fluffyRenderer.
        /// </summary>
        private SkinnedMeshRenderer FluffyRenderer
        {
            get
            {
                if (!fluffyRenderer)
                {
                    fluffyRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
                }
                return fluffyRenderer;
            }
        }

        [Header("Materials")] 
        [Space]
        [SerializeField] private bool useGalleryMaterial = false;
        [SerializeField] private bool useGameMaterial = true;
        
        /// <summary>
        /// Per-object copies made by InstanciateMaterials, so tweening burn, laser, ice or grey
        /// changes this character and not the skin's shared assets.
        /// </summary>
        private Material gameMaterial;
        private Material galleryMaterial;
        private Material deathMaterial;
        [SerializeField] private Material faceMaterial;
        
        /// <summary>
        /// Seconds Death waits before hiding the model and calling back.
        /// </summary>
        [SerializeField] [Range(0, 5)] private float DisparitionTimeOut;

        Coroutine blinkCoroutine;
        Coroutine hitCoroutine;
        /// <summary>
        /// Shader property names written on the face, game, death and gallery materials.
        /// </summary>
        private static String FLUFFY_FACE = "_FaceState";
        private static String FLUFFY_BURN = "_Burn";
        private static String FLUFFY_LASER = "_Laser";
        private static String FLUFFY_ICE = "_Ice";
        private static String FLUFFY_OWNED = "_Grey";
        
        /// <summary>
        /// Values written to _FaceState; each selects one face expression in the face shader.
        /// </summary>
        private static float SMILE = 1f;
        private static float BLINK = 2f;
        private static float HIT = 3f;
        private static float DEAD = 4f;
        private static float SLEEP = 5f;
        public Skin Skin { get; private set; }
        
        /// <summary>
        /// Effect objects spawned for the current skin; this component owns them and destroys them
        /// on re-skin and at death.
        /// </summary>
        private List<GameObject> skinEffects = new List<GameObject>();
        private void Start()
        {
            InstanciateParticles();
        }

        /// <summary>
        /// Builds the renderer's two material slots: slot 0 gets a copy of the skin's game material
        /// (plus a copy of its death material) when useGameMaterial is set, otherwise its gallery
        /// material when useGalleryMaterial is set; slot 1 gets the face material.
        /// </summary>
        private void InstanciateMaterials(Skin skin)
        {
            Material[] materials = new Material[2];
            if (useGameMaterial)
            {
                gameMaterial = Instantiate(skin.GameMaterial);
                deathMaterial = Instantiate(skin.DeathMaterial);
                materials[0] = gameMaterial;
            }
            else if (useGalleryMaterial)
            {
                galleryMaterial = Instantiate(skin.GalleryMaterial);
                materials[0] = galleryMaterial;
            }
            if (faceMaterial)
            {
                // The field is replaced by its own copy, so later face writes go to this
                // renderer's material rather than the asset.
                faceMaterial = Instantiate(faceMaterial);    
                materials[1] = faceMaterial;
            }

            FluffyRenderer.materials = materials;
        }

        /// <summary>
        /// Destroys the previous skin's effects first, so calling SetSkin repeatedly does not stack
        /// effects.
        /// </summary>
        private void InstanciateSkinEffects(Skin skin)
        {
            DestroySkinEffects();
            foreach (GameObject effect in skin.effects)
            {
                skinEffects.Add(Instantiate(effect, transform, false));
            }
        }

        private void DestroySkinEffects()
        {
            foreach (GameObject skinEffect in skinEffects)
            {
                Destroy(skinEffect);
            }
            skinEffects.Clear();
        }

        /// <summary>
        /// Called from Start, so the particle instances exist only after the first frame and only
        /// for prefabs that are assigned.
        /// </summary>
        private void InstanciateParticles()
        {
            if (obstacleDeathParticles)
            {
                // Parented to this transform with worldPositionStays false, so each effect keeps
                // its prefab's local offset and follows the character.
                obstacleDeathParticlesInstance = Instantiate(obstacleDeathParticles, transform, false);
                // Stopped at once so nothing plays on spawn; PopParticles restarts them on demand.
                obstacleDeathParticlesInstance.Stop();
            }
            if (fireParticles)
            {
                fireParticlesInstance = Instantiate(fireParticles, transform, false);
                fireParticlesInstance.Stop();
            }
            if(laserParticles)
            {
                laserParticlesInstance = Instantiate(laserParticles, transform, false);
                laserParticlesInstance.Stop();
            }

            if (sawParticles)
            {
                sawParticlesInstance = Instantiate(sawParticles, transform, false);
                sawParticlesInstance.Stop();
            }

            if (iceParticles)
            {
                iceParticlesInstance = Instantiate(iceParticles, transform, false);
                iceParticlesInstance.Stop();
            }

            if (waterParticles)
            {
                waterParticleInstance = Instantiate(waterParticles, transform, false);
                waterParticleInstance.Stop();
            }

            if (changeSkinParticle)
            {
                changeSkinParticleInstance = Instantiate(changeSkinParticle, transform, false);
                changeSkinParticleInstance.Stop();
            }

            if (obstacleDeathChallengeParticles)
            {
                obstacleDeathChallengeParticlesInstance = Instantiate(obstacleDeathChallengeParticles, transform, false);
                obstacleDeathChallengeParticlesInstance.Stop();
            }
        }

        public void Show()
        {
            // Hides the model and every skin effect together; Hide reverses the same steps.
            GetComponentInChildren<Renderer>().enabled = true;
            foreach (GameObject skinEffect in skinEffects)
            {
                skinEffect.SetActive(true);
            }
        }

        public void Hide()
        {
            GetComponentInChildren<Renderer>().enabled = false;
            foreach (GameObject skinEffect in skinEffects)
            {
                skinEffect.SetActive(false);
            }
        }

        public void SetHighQuality()
        {
            fluffyRenderer.sharedMesh = hdMesh;
        }

        public void SetLowQuality()
        {
            fluffyRenderer.sharedMesh = sdMesh;
        }
        /// <summary>
        /// Stops the blink loop and any hit flash, sets the smile, then restarts blinking from a
        /// fresh random delay.
        /// </summary>
        public void ResetFace()
        {
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
            }
            
            if (hitCoroutine != null)
            {
                StopCoroutine(hitCoroutine);
            }
            faceMaterial.SetFloat(FLUFFY_FACE, SMILE);
            blinkCoroutine = StartCoroutine(Blink());
        }
        /// <summary>
        /// Waits a random 1 to 4 seconds, closes the eyes for 0.07 s, and with randomDouble above 2
        /// (about one time in three, since it is drawn from 0 to 3) blinks a second time; it then
        /// starts a new copy of itself and stores it in blinkCoroutine so the loop can be stopped.
        /// </summary>
        IEnumerator Blink()
        {
            var randomDouble = UnityEngine.Random.Range(0f, 3f);
            var nextBlink = UnityEngine.Random.Range(1f, 4f);
            
            yield return new WaitForSeconds(nextBlink);
            faceMaterial.SetFloat(FLUFFY_FACE, BLINK);
            yield return new WaitForSeconds(0.07f);
            if (randomDouble > 2)
            {
                faceMaterial.SetFloat(FLUFFY_FACE, SMILE);
                yield return new WaitForSeconds(0.07f);
                faceMaterial.SetFloat(FLUFFY_FACE, BLINK);
                yield return new WaitForSeconds(0.07f);
                faceMaterial.SetFloat(FLUFFY_FACE, SMILE);
            }
            else
            {
                faceMaterial.SetFloat(FLUFFY_FACE, SMILE);
            }

            blinkCoroutine = StartCoroutine(Blink());
        }

        /// <summary>
        /// Stops both face coroutines first so neither can overwrite the dead face afterwards.
        /// </summary>
        void DeathFace()
        {
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
            }
            if (hitCoroutine != null)
            {
                StopCoroutine(hitCoroutine);
            }
            faceMaterial.SetFloat(FLUFFY_FACE, DEAD);
        }

        /// <summary>
        /// Shows the hit face for 0.2 s, then returns to the smile; the blink loop keeps running
        /// and may change the face in the meantime.
        /// </summary>
        public void Hit()
        {
            hitCoroutine = StartCoroutine(HitCouroutine());
        }

        IEnumerator HitCouroutine()
        {
            faceMaterial.SetFloat(FLUFFY_FACE, HIT);
            yield return new WaitForSeconds(0.2f);
            faceMaterial.SetFloat(FLUFFY_FACE, SMILE);
        }

        void Sleep()
        {
            // Stops every coroutine on this component, including pending death callbacks and
            // delayed actions; the blink handle is cleared so blinking can start again.
            StopAllCoroutines();
            blinkCoroutine = null;
            faceMaterial.SetFloat(FLUFFY_FACE, SLEEP);
        }
        /// <summary>
        /// Clones the skin's materials, spawns its effects, puts the skin texture into the
        /// _HeightMap of each material that exists, and sets aura, arrow and shiny state; aura and
        /// arrow are turned off unless asked for.
        /// </summary>
        public void SetSkin(Skin skin, bool enableAura = false, bool enableArrow = false)
        {
            this.Skin = skin;
            InstanciateMaterials(skin);
            InstanciateSkinEffects(skin);
            if (gameMaterial)
            {
                gameMaterial.SetTexture("_HeightMap", skin.texture);
            }

            if (galleryMaterial)
            {
                galleryMaterial.SetTexture("_HeightMap", skin.texture);
            }
            
            if (deathMaterial)
            {
                deathMaterial.SetTexture("_HeightMap", skin.texture);
            }
            // Blinking is started only when not already running and the object is active, since
            // Unity cannot start a coroutine on an inactive object.
            if (blinkCoroutine == null && gameObject.activeInHierarchy)
            {
                blinkCoroutine = StartCoroutine(Blink());
            }

            if (enableAura)
            {
                EnableAura();
            }
            else
            {
                DisableAura();
            }

            if (enableArrow)
            {
                EnableArrow();
            }
            else
            {
                DisableArrow();
            }

            SetShiny(skin.IsShiny);
        }

        public void SetShiny(bool shiny)
        {
            shinyParticles.SetActive(shiny);
        }
        public void EnableArrow()
        {
            if (selectedArrow)
            {
                selectedArrow.SetActive(true);
            }
        }
        
        public void DisableArrow()
        {
            if (selectedArrow)
            {
                selectedArrow.SetActive(false);
            }
        }
        public void DisableAura()
        {
            if (newAura)
            {
                newAura.SetActive(false);
            }
        }
        
        /// <summary>
        /// Needs Skin to be set by SetSkin first; the aura shows only when the skin is new.
        /// </summary>
        public void EnableAura()
        {
            if (newAura)
            {
                newAura.SetActive(Skin.IsNew);
            }
        }

        /// <summary>
        /// Plays the change-skin particles and swaps the skin 0.25 s later, with aura and arrow
        /// off, then calls the optional callback.
        /// </summary>
        public void ChangeSkin(Skin skin, Action callback)
        {
            PopParticles(changeSkinParticleInstance);
            this.DelayInvoke(()=>
            {
                SetSkin(skin);
                callback?.Invoke();
            }, 0.25f);
        }

        /// <summary>
        /// Returns the character to its living look: it kills every DOTween tween, not only this
        /// object's, stops every coroutine here including pending deaths and callbacks, clears
        /// burn, laser and ice values, restores the body material and stops all particle instances.
        /// </summary>
        public void ResetEffects()
        {
            DOTween.Clear();
            StopAllCoroutines();
            blinkCoroutine = null;
            FluffyRenderer.enabled = true;
            if (deathMaterial)
            {
                deathMaterial.SetFloat(FLUFFY_BURN, 0);
                deathMaterial.SetFloat(FLUFFY_LASER, 0);
            }
            if (gameMaterial)
            {
                FluffyRenderer.material = gameMaterial;
                // Ice is cleared on the game material, where SetIceLevel writes it.
                gameMaterial.SetFloat(FLUFFY_ICE, 0);
            }

            // When both materials exist this assignment comes last, so the gallery material wins.
            if (galleryMaterial)
            {
                FluffyRenderer.material = galleryMaterial;
            }

            if (obstacleDeathParticlesInstance)
            {
                obstacleDeathParticlesInstance.Stop();
            }
            if (fireParticlesInstance)
            {
                fireParticlesInstance.Stop();
            }

            if (laserParticlesInstance)
            {
                laserParticlesInstance.Stop();
            }

            if (sawParticlesInstance)
            {
                sawParticlesInstance.Stop();
            }

            if (iceParticlesInstance)
            {
                iceParticlesInstance.Stop();
            }
            if (waterParticleInstance)
            {
                waterParticleInstance.Stop();
            }

            if (changeSkinParticleInstance)
            {
                changeSkinParticleInstance.Stop();
            }
            if (obstacleDeathChallengeParticlesInstance)
            {
                obstacleDeathChallengeParticlesInstance.Stop();
            }
        }
        
        /// <summary>
        /// Chooses the challenge particles while an accepted challenge is current, otherwise the
        /// normal ones, then starts the timed hide that ends in the callback.
        /// </summary>
        public void Death(Action callback)
        {
            SetShiny(false);
            if (GameManager.Instance.CurrentChallenge && GameManager.Instance.CurrentChallenge.Accepted)
            {
                PopParticles(obstacleDeathChallengeParticlesInstance);
            }
            else
            {
                PopParticles(obstacleDeathParticlesInstance);
            }

            StartCoroutine(DeathDisparitionCoroutine(callback));
        }

        /// <summary>
        /// Swaps in the death material, freezes the dead face, plays fire and tweens _Burn from its
        /// current value to 1 over 1 second. For example with burnDeathDelay 1.5 and
        /// DisparitionTimeOut 0.5, the callback runs about 2 s after the call.
        /// </summary>
        public void Burn(Action callback)
        {
            FluffyRenderer.sharedMaterial = deathMaterial;
            DeathFace();
            PopParticles(fireParticlesInstance);
            DOTween.To(
                ()=> deathMaterial.GetFloat(FLUFFY_BURN),
                (float f)=> deathMaterial.SetFloat(FLUFFY_BURN, f),
                1, 1);
            
            DelayAction(()=>
            {
                Death(callback);
            }, burnDeathDelay);
        }

        /// <summary>
        /// Owned skins get grey 0 and a restarted blink loop; unowned ones get
        /// GreyLevelWhenNotOwned and the sleep face.
        /// </summary>
        public void SetOwned(bool isOwned)
        {
            if (isOwned)
            {
                galleryMaterial.SetFloat(FLUFFY_OWNED, 0f);
                faceMaterial.SetFloat(FLUFFY_FACE, SMILE);
                if (blinkCoroutine!= null)
                {
                    StopCoroutine(blinkCoroutine);
                }
                blinkCoroutine = StartCoroutine(Blink());
            }
            else
            {
                if (blinkCoroutine!= null)
                {
                    StopCoroutine(blinkCoroutine);
                }
                galleryMaterial.SetFloat(FLUFFY_OWNED, GreyLevelWhenNotOwned);
                // Sleep also stops every other coroutine on this component, such as a pending
                // ChangeSkin or fade.
                Sleep();
            }

        }

        public void FadeOwned()
        {
            StartCoroutine(FadeOwnedCoroutine());
        }

        /// <summary>
        /// Starts blinking if idle and tweens _Grey to GreyLevelWhenOwned over 0.7 s; the tween
        /// runs in DOTween, so it outlives this coroutine's 0.3 s wait.
        /// </summary>
        IEnumerator FadeOwnedCoroutine()
        {
            if (blinkCoroutine == null)
            {
                blinkCoroutine = StartCoroutine(Blink());
            }
            DOTween.To(
                ()=> galleryMaterial.GetFloat(FLUFFY_OWNED),
                (float f)=> galleryMaterial.SetFloat(FLUFFY_OWNED, f),
                GreyLevelWhenOwned, 0.7f);
            yield return new WaitForSeconds(0.3f);
        }
        public void FadeUnOwned()
        {
            StartCoroutine(FadeUnOwnedCoroutine());
        }

        /// <summary>
        /// Stops blinking, tweens _Grey to GreyLevelWhenNotOwned over 0.7 s, and shows the sleep
        /// face after 0.3 s while the grey fade still has about 0.4 s to go.
        /// </summary>
        IEnumerator FadeUnOwnedCoroutine()
        {
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
            }
            DOTween.To(
                ()=> galleryMaterial.GetFloat(FLUFFY_OWNED),
                (float f)=> galleryMaterial.SetFloat(FLUFFY_OWNED, f),
                GreyLevelWhenNotOwned, 0.7f);
            yield return new WaitForSeconds(0.3f);
            Sleep();
        }

        public void Laserized(Action callback)
        {
            FluffyRenderer.sharedMaterial = deathMaterial;
            DeathFace();
            PopParticles(laserParticlesInstance);
            DOTween.To(
                ()=> deathMaterial.GetFloat(FLUFFY_LASER),
                (float f)=> deathMaterial.SetFloat(FLUFFY_LASER, f),
                1, 1);
            // The common death sequence starts after laserDeathDelay, so the laser can play out
            // first.
            DelayAction(()=>
            {
                Death(callback);
            }, laserDeathDelay);
        }

        /// <summary>
        /// Skips particles and delays of its own: effects and the model vanish at once, and Death
        /// then plays its particles over the empty spot.
        /// </summary>
        public void Sawed(Action callback)
        {
            DestroySkinEffects();
            fluffyRenderer.enabled = false;
            Death(callback);
        }

        /// <summary>
        /// Hides the model and destroys effects only after the wait, so the death particles play
        /// where the character stood first.
        /// </summary>
        IEnumerator DeathDisparitionCoroutine(Action callback)
        {
            yield return new WaitForSeconds(DisparitionTimeOut);
            DestroySkinEffects();
            fluffyRenderer.enabled = false;
            callback();
        }

        public void FrozenHit()
        {
            PopParticles(iceParticlesInstance);
        }

        /// <summary>
        /// Writes to the game material, which exists only when useGameMaterial was set at SetSkin
        /// time.
        /// </summary>
        public void SetIceLevel(float iceLevel)
        {
            gameMaterial.SetFloat(FLUFFY_ICE, iceLevel);
        }

        /// <summary>
        /// Restarts the effect and its optional AudioSource from the beginning, so calling it again
        /// mid-play retriggers instead of being ignored; the argument must not be null.
        /// </summary>
        public void PopParticles(ParticleSystem particleSystem)
        {
            AudioSource audio = particleSystem.GetComponent<AudioSource>();
            if (audio)
            {
                audio.Stop();
                audio.Play();
            }

            particleSystem.Stop();
            particleSystem.Play();
        }

        /// <summary>
        /// Runs the action after the given seconds as a coroutine on this component, so
        /// StopAllCoroutines in ResetEffects or Sleep cancels it.
        /// </summary>
        void DelayAction(Action a, float time)
        {
            StartCoroutine(DelayActionCoroutine(a, time));
        }

        IEnumerator DelayActionCoroutine(Action a, float time)
        {
            yield return new WaitForSeconds(time);
            a.Invoke();
        }
    }
}
