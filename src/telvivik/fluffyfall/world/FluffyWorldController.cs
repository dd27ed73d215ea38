/*
 * Drives a character built from a root rigidbody plus bone rigidbodies. Hide turns off its
 * appearance and FluffyMainBehavior. Show turns them on and makes every body non-kinematic so
 * physics moves it again. MoveToPosition makes the bodies kinematic and tweens the root, and
 * optionally each bone, with DOTween, then calls back when the scale tween ends. MainMenuWorld
 * uses one such controller for the menu: it applies a skin, shows the character, and moves it to a
 * gallery position before hiding it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using quarefen.talvetia.commons;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.skins;
using UnityEngine;
using UnityEngine.AI;

namespace telvivik.fluffyfall.world
{
    public class FluffyWorldController : MonoBehaviour
    {
        private FluffyAppearanceController appearance;

        /// <summary>
        /// The component is looked up on first use and cached, so Hide can use it from Awake,
        /// before Start has run.
        /// </summary>
        public FluffyAppearanceController Appearance
        {
            get
            {
                if (appearance == null)
                {
                    appearance = GetComponent<FluffyAppearanceController>();
                }

                return appearance;
            }
        }

        [SerializeField] private Rigidbody rgbd;
        [SerializeField] private List<Rigidbody> bonesRgbd;

        [SerializeField] private GameObject aura;
        [SerializeField] private GameObject shiny;
        [SerializeField] private bool ShouldDisplayOnAwake;

        private void Awake()
        {
            if (!ShouldDisplayOnAwake)
            {
                Hide();
            }
        }

        private void Start()
        {
            // This replaces any Rigidbody assigned in the inspector with the one on this object.
            rgbd = GetComponent<Rigidbody>();
        }

        public void MoveToPosition(FluffyPosition fluffyPosition, float time, bool animateAura, System.Action callback = null, bool animatePosition = true)
        {
           

            aura.SetActive(true);
            // Kinematic bodies are not moved by the physics engine, so the tweens are not fought
            // by gravity or collisions until Show releases them.
            rgbd.isKinematic = true;
            if (animatePosition)
            {

                transform.DOMove(fluffyPosition.mainPosition.position, time);
                transform.DORotate(fluffyPosition.mainPosition.rotation.eulerAngles, time);
                // Bones are paired with bonesPositions by index, so that list needs at least as
                // many entries as bonesRgbd.
                for (int i = 0; i < bonesRgbd.Count; i++)
                {
                    bonesRgbd[i].isKinematic = true;
                    bonesRgbd[i].transform.DOMove(fluffyPosition.bonesPositions[i].position, time);
                    bonesRgbd[i].transform.DORotate(fluffyPosition.bonesPositions[i].rotation.eulerAngles, time);
                }
            }
            // The scale tween runs even when positions are not animated, so the callback always
            // fires after the given time.
            transform.DOScale(fluffyPosition.mainPosition.localScale, time).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });

        }

        public void Show()
        {
            Appearance.Show();
            GetComponent<FluffyMainBehavior>().enabled = true;
            // Zeroing the jump timer keeps a timed jump from firing as soon as the character
            // reappears.
            GetComponent<FluffyMainBehavior>().ResetTimer();
            rgbd.isKinematic = false;
            aura.transform.localScale = Vector3.zero;
            foreach (var rb in bonesRgbd)
            {
                rb.isKinematic = false;
            }
        }

        public void Hide()
        {
            // These checks let Hide run safely when aura or shiny is not assigned.
            if (aura)
            {
                aura.SetActive(false);
            }

            if (shiny)
            {
                shiny.SetActive(false);
            }
            Appearance.Hide();
            GetComponent<FluffyMainBehavior>().enabled = false;
        }
    }

    [Serializable]
    public class FluffyPosition
    {
        public Transform mainPosition;
        public List<Transform> bonesPositions;
    }

    public class MainMenuWorld : MonoBehaviour
    {
        [SerializeField]
        private Transform cameraPos;

        [SerializeField]
        private FluffyWorldController fluffyWorld;

        [SerializeField]
        private Transform fluffyPosition;

        [SerializeField]
        private GameObject fluffyParent;

        public Transform CameraPosition => cameraPos;

        public void Awake()
        {
            fluffyParent.SetActive(false);
        }

        public void Show(Skin skin, float time)
        {
            fluffyParent.SetActive(true);

            // This stops any tween still running on the transform, such as one from
            // MoveToPosition, so it cannot overwrite the scale set below.
            fluffyWorld.transform.DOKill();
            fluffyWorld.Appearance.SetSkin(skin, false);
            fluffyWorld.Appearance.SetShiny(skin.IsShiny);
            fluffyWorld.Show();
            // The scale is set directly to the marker's scale rather than tweened.
            fluffyWorld.transform.localScale = fluffyPosition.localScale;
        }

        public void Hide()
        {
            fluffyWorld.Hide();
        }

        public void Init(Skin skin)
        {
            fluffyWorld.Appearance.SetSkin(skin, false);
        }

        public void MoveFluffyToGallery(FluffyPosition position, float time, bool animateAura, System.Action callback)
        {
            // The character is hidden once the tween completes, and the callback is then invoked
            // without a null check, so a caller must pass one.
            fluffyWorld.MoveToPosition(position, time, animateAura, () =>
            {
                fluffyWorld.Hide();
                callback();
            });
        }


    }
}
