/*
 * Shows the saved gold as the amount followed by " G" in the first Text among its children, and
 * can animate a count up to the saved total.
 */
using telvivik.fluffyfall.services.save;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using quarefen.core;

namespace telvivik.fluffyfall.ui
{
    public class GoldMainMenuManager : MonoBehaviour
    {
        [SerializeField, Range(0, 1)]
        float addGoldAnimationTime = 0.01f;
        // Use this for initialization
        void Awake()
        {
            SaveService saveService = Services.GetService<SaveService>();
            Text tex = GetComponentInChildren<Text>();
            tex.text = saveService.Save.Gold.ToString() + " G";
        }

        /// <summary>
        /// Rereads the save, for use after the gold has changed.
        /// </summary>
        public void UpdateGold()
        {
            SaveService saveService = Services.GetService<SaveService>();
            Text tex = GetComponentInChildren<Text>();
            tex.text = saveService.Save.Gold.ToString() + " G";
        }

        public void ShowAmout(int gold)
        {
            Text tex = GetComponentInChildren<Text>();
            tex.text = gold + " G";
        }

        public void AddGolds(int golds)
        {
            StartCoroutine(AddGoldsCoroutine(golds));
        }

        IEnumerator AddGoldsCoroutine(int golds)
        {
            SaveService saveService = Services.GetService<SaveService>();
            // The save is expected to already hold the new total. For example, Gold 120 with golds
            // 20 starts from 100 and shows 101 up to 120, one step per addGoldAnimationTime. Zero
            // or negative golds show nothing.
            int oldValue = saveService.Save.Gold - golds;
            for (int i = 1; i <= golds; i++)
            {
                ShowAmout(oldValue + i);
                yield return new WaitForSeconds(addGoldAnimationTime);
            }
        }
    }
}
