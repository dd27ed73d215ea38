/*
 * Drives the gatcha machine itself. The menu writes lever and fill values into it, and it turns
 * them each frame into the water and glass material levels, the animator, the water sound and two
 * particle emitters. Init picks the free or paid price sprite and turns the rainbow look on or off
 * from the day's state. GlassClicked performs and saves the draw and records what a retry must
 * undo, which ReleaseFluffy then applies. SetLevier, GlassFull, GlassClicked and OkClicked use the
 * animator that Start fetches.
 */
using quarefen.core;
using System.Collections.Generic;
using telvivik.fluffyfall.services;
using quarefen.services.analytics;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.luckcards;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;
using telvivik.fluffyfall.services.save;

namespace telvivik.fluffyfall.gatcha
{
    public class GatchaManager : MonoBehaviour
    {
        public static int GATCHA_COST = 100;
        private static string TAPPED = "TappedGlass";
        private static string OK = "TappedOk";
        private static string LEVIER = "Levier";
        private static string FULL_GLASS = "GlassFull";



        /// <summary>
        /// Fill levels in 0..1, written by the menu's lever coroutine and copied each frame into
        /// the materials' _Level.
        /// </summary>
        [Range(0, 1)]
        public float Water;
        [Range(0, 1)]
        public float Glass;

        public AudioSource WaterAudio;
        public ParticleSystem[] WaterEffect;
        public Material WaterMaterial;
        public Material GlassMaterial;

        bool FullGlass = false;
        /// <summary>
        /// These flags tell ReleaseFluffy what to undo after the last draw: the whole skin if it
        /// was not owned before, or only the shiny flag if an owned skin has just become shiny.
        /// </summary>
        bool removefluffyWhenRetry = false;
        bool removeShinynessWhenRetry = false;

        [SerializeField]
        private Sprite freeGatchaTexture;
        [SerializeField]
        private Sprite paidGatchaTexture;
        [SerializeField]
        private Sprite freeGatchaRainbowTexture;
        [SerializeField]
        private Sprite paidGatchaRainbowTexture;

        private Animator machineAnimator;

        Skin previouslyWonSkin;

        public GameObject ShinyParticle;

        [SerializeField]
        private FluffyAppearanceController appearanceController;

        [SerializeField]
        private GameObject priceGameObject;

        [Header("RainBow")]
        public UnityEngine.Material[] Materials;
        private bool isRainbowDay;


        // Use this for initialization
        void Start()
        {
            machineAnimator = GetComponent<Animator>();
        }

        public void Init(bool isFree)
        {
            SpriteRenderer gatchaSpriteRenderer = priceGameObject.GetComponent<SpriteRenderer>();
            isRainbowDay = RainbowDayManager.Instance.IsRainbowDay;
            GenerateColor();


            if (isFree)
            {
                if (isRainbowDay)
                    gatchaSpriteRenderer.sprite = freeGatchaRainbowTexture;
                else
                    gatchaSpriteRenderer.sprite = freeGatchaTexture;
            }
            else
            {
                if (isRainbowDay)
                    gatchaSpriteRenderer.sprite = paidGatchaRainbowTexture;
                else
                    gatchaSpriteRenderer.sprite = paidGatchaTexture;
            }
        }

        /// <summary>
        /// Sets _Rainbow to 1 or 0 on every rainbow material and shows the shiny particle only on a
        /// rainbow day, using isRainbowDay as Init last set it.
        /// </summary>
        public void GenerateColor()
        {
            for (int i = 0; i < Materials.Length; i++)
            {
                if (isRainbowDay)
                { Materials[i].SetFloat("_Rainbow", 1); }
                else
                { Materials[i].SetFloat("_Rainbow", 0); }
            }

            if (isRainbowDay) ShinyParticle.SetActive(true);
            else ShinyParticle.SetActive(false);
        }


        // Update is called once per frame
        void Update()
        {
            WaterMaterial.SetFloat("_Level", Water);

            if (FullGlass)
            {
                // Drains at 4 per second, so a full glass empties in about 0.25 s; FullGlass is
                // set by the draw and cleared by OK.
                Glass = Mathf.Clamp(Glass - Time.deltaTime * 4, 0, 1);
            }

            GlassMaterial.SetFloat("_Level", Glass);
            // _Debug runs from 11.2 at an empty glass to 3 at a full one; for example, Glass 0.5
            // gives 7.1.
            WaterMaterial.SetFloat("_Debug", Mathf.Lerp(11.2f, 3, Glass));
        }

        /// <summary>
        /// For value 0.5 the animator gets 0.5, the volume is 0.5 and the two emitters run at 5 and
        /// 10 particles per second, so WaterEffect needs at least two entries.
        /// </summary>
        public void SetLevier(float value)
        {
            machineAnimator.SetFloat(LEVIER, value);
            WaterAudio.volume = value;
            WaterEffect[0].emissionRate = value * 10;
            WaterEffect[1].emissionRate = value * 20;
        }

        public void GlassFull()
        {
            machineAnimator.SetTrigger(FULL_GLASS);
        }

        /// <summary>
        /// The draw: a random skin (never the previous prize, on a retry), granted and saved, the
        /// price taken unless free. Returns whether it is new or newly shiny; the retry flags
        /// remember what ReleaseFluffy must take back.
        /// </summary>
        public bool GlassClicked(out Skin skin, bool free, out bool isNew, out bool isShiny, Skin previous)
        {
            var saveService = Services.GetService<SaveService>();
            // On a retry the previous prize is the only excluded skin, which keeps the same fluffy
            // from coming back; with no previous skin nothing is excluded.
            skin = Services.GetService<RandomSkinService>().PickRandomSkin(out isShiny,
                excludedSkins: previous != null ? new List<Skin> { previous } : null);
            // Read before AddSkin, so isNew reflects ownership before this draw.
            isNew = !skin.IsOwned;
            if (!free)
            {
                saveService.Save.RemoveGold(GATCHA_COST);
            }
            saveService.Save.RollGatcha();
            bool isNewOrNewlyShiny = saveService.Save.AddSkin(skin, isShiny, false);
            // For a brand-new skin only the first flag is set. For an owned skin where AddSkin
            // reports a change, only the second is set. For an owned, unchanged skin neither is
            // set, so a retry removes nothing.
            removefluffyWhenRetry = isNew;
            removeShinynessWhenRetry = !isNew && isNewOrNewlyShiny;
            Kilogger.Info("GATCHA :: WON " + skin.name + " NEW " + isNew + " SHINY " + isShiny + (free ? " FREE" : " PAID"));
            saveService.SaveGame(b =>
            {
                Kilogger.Debug("SAVE AFTER GATCHA " + b);
            });

            // The glass drains as the fluffy comes out of it.
            FullGlass = true;
            appearanceController.SetSkin(skin);
            machineAnimator.SetTrigger(TAPPED);
            return isNewOrNewlyShiny;
        }

        public void OkClicked()
        {
            FullGlass = false;
            machineAnimator.SetTrigger(OK);
        }

        /// <summary>
        /// Undoes the last draw for a retry using the flags GlassClicked left. A skin removal is
        /// saved at once, while a shiny removal is only changed in the save data here.
        /// </summary>
        public void ReleaseFluffy(Skin skin)
        {
            var saveService = Services.GetService<SaveService>();
            if (removefluffyWhenRetry)
            {
                saveService.Save.RemoveSKin(skin);
                saveService.SaveGame(b =>
                {
                    Kilogger.Debug("SAVE AFTER RETRY GATCHA " + b);
                }, false);
            }
            else if (removeShinynessWhenRetry)
            {
                saveService.Save.RemoveSkinShinyness(skin);
            }
        }
    }
}
