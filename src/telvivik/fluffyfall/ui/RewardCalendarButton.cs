/*
 * Gives access to the calendar button found among its children and makes it clickable on Show.
 */
using quarefen.core;
using telvivik.fluffyfall.services.save;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;


namespace telvivik.fluffyfall.ui
{
    public class RewardCalendarButton : MonoBehaviour
    {
        [SerializeField]
        GameObject tickerNewReward;
        Button button;


        /// <summary>
        /// Finds the first Button among the children on first use and caches it.
        /// </summary>
        public Button Button
        {
            get
            {
                if (button == null)
                {
                    button = GetComponentInChildren<Button>();
                }
                return button;
            }
        }

        public void Show()
        {
            Button.interactable = true;
        }
    }
}
