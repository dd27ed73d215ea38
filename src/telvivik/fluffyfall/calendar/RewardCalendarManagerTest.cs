/*
 * When the component is enabled, it writes the inspector's values for the last claim date and
 * reward index into the save, then shows the calendar manager, so the calendar opens in that
 * chosen state.
 */
using UnityEngine;
using telvivik.fluffyfall.data;
using quarefen.core;
using telvivik.fluffyfall.services.save;

namespace telvivik.fluffyfall.calendar
{
    public class RewardCalendarManagerTest : MonoBehaviour
    {
        [SerializeField]
        public RewardCalendarManager manager;
        
        [SerializeField, Range(-10, 0)]
        int lastPickInDays = 0;

        [SerializeField, Range(-1, 4)]
        int LastPickIndex;

        private void OnEnable()
        {
            // lastPickInDays runs from -10 to 0, so the claim date is set from now back to ten
            // days earlier, in local time.
            var lastPictime = System.DateTime.Now.AddDays(lastPickInDays);
            Services.GetService<SaveService>().Save.UpdateLastClaimDate(lastPictime);
            Services.GetService<SaveService>().Save.SetRewardIndex(LastPickIndex);

            manager.Show();
        }
    }
}
