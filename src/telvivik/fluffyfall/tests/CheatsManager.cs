/*
 * In debug builds only, a three-finger touch or the space key adds 100 gold to the save and saves
 * it.
 */
using UnityEngine;
using quarefen.core;
using telvivik.fluffyfall.services.save;

namespace telvivik.fluffyfall.tests
{
    public class CheatsManager : MonoBehaviour
    {
        private services.save.SaveService saveService;

        void Awake()
        {
            saveService = Services.GetService<SaveService>();
        }

        public void Update()
        {
            if (Debug.isDebugBuild)
            {
                // touchCount is checked every frame, unlike GetKeyDown, so holding three fingers
                // adds 100 gold each frame.
                if (Input.touchCount == 3 || Input.GetKeyDown(KeyCode.Space))
                {
                    saveService.Save.AddGold(100);
                    saveService.SaveGame((success) =>
                    {
                        Kilogger.Debug("CHEAT : ADD 100 GOLDS SAVED : " + success);
                    }, false);
                }
            }
        }
    }
}
