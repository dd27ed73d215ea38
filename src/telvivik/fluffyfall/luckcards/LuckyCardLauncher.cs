/*
 * Starts the lucky card mini-game by loading its scene additively, then hands the caller's reward
 * callback to the LuckyCardManager found in that scene. Failures are logged and answered with
 * SpinReward.error. UnloadMiniGame removes the same scene by name.
 */
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using telvivik.fluffyfall.luckyspin;
namespace telvivik.fluffyfall.luckcards
{
    public static class LuckyCardLauncher {

        /*************
        * Constant
        *************/

        private const string LUCKY_CARD_SCENE_NAME = "LuckCard";

        /*************
        * Public Methods
        *************/

        public static void LaunchMiniGame(Action<SpinReward> callback) {
            try {
                // Declared as null first so the lambda can refer to itself and unsubscribe after
                // its first matching load, so later scene loads cannot launch the screen again.
                UnityAction<Scene,LoadSceneMode> onSceneLoaded = null;
                onSceneLoaded = (Scene scene, LoadSceneMode mode) => {
                    if (scene.name == LUCKY_CARD_SCENE_NAME) {
                        SceneManager.sceneLoaded -= onSceneLoaded;

                        try {
                            UnityEngine.Object.FindObjectOfType<LuckyCardManager>().LaunchScreen((SpinReward reward) => {
                                callback(reward);
                            });
                        }
                        catch (Exception e) {
                            Kilogger.Error(e);
                            Kilogger.Error("SmThing went wrong on luck cards launch");
                            callback(SpinReward.error);
                        }
                    }
                };
                // The load is asynchronous, so subscribing on the next line still happens before
                // sceneLoaded fires.
                SceneManager.LoadSceneAsync(LUCKY_CARD_SCENE_NAME, LoadSceneMode.Additive);
                SceneManager.sceneLoaded += onSceneLoaded;
            }
            catch (Exception e) {
                Kilogger.Error(e);
                Kilogger.Error("SmThing went wrong on luck cards launch");
                callback(SpinReward.error);
            }
        }

        public static void UnloadMiniGame() {
            SceneManager.UnloadSceneAsync(LUCKY_CARD_SCENE_NAME);
        }
    }
}
