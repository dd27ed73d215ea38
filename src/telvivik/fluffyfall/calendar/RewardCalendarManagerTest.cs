using UnityEngine;
using telvivik.fluffyfall.data;

namespace telvivik.fluffyfall.calendar
{
    /// <summary>
    /// Debug helper: on enable it rewrites the saved claim date and reward index, then opens the
    /// calendar, so the shown state can be forced from the inspector.
    /// </summary>
    public class RewardCalendarManagerTest : MonoBehaviour
    {
        [SerializeField]
        public RewardCalendarManager manager;
        
        /// <summary>
        /// Negative days move the last claim into the past; -3 means the last claim was three days
        /// ago.
        /// </summary>
        [SerializeField, Range(-10, 0)]
        int lastPickInDays = 0;

        /// <summary>
        /// -1 lets the index sit before the first reward.
        /// </summary>
        [SerializeField, Range(-1, 4)]
        int LastPickIndex;

        private void OnEnable()
        {
            var lastPictime = System.DateTime.Now.AddDays(lastPickInDays);
            quarefen.core.Services.GetService<telvivik.fluffyfall.services.save.SaveService>().Save.UpdateLastClaimDate(lastPictime);
            quarefen.core.Services.GetService<telvivik.fluffyfall.services.save.SaveService>().Save.SetRewardIndex(LastPickIndex);

            manager.Show();
        }
    }
}
