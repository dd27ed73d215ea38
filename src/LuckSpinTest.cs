/*
 * Runs the lucky spin screen in a loop. Each reward goes to a win screen if one is in the scene,
 * and closing that screen, or having none, calls Start again for another spin.
 */
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.ui;
using UnityEngine;

public class LuckSpinTest : MonoBehaviour
{
    public LuckySpinScreenController luckSpin;

    private void Start()
    {
        // The second callback only logs the reward it receives.
        luckSpin.Show(reward =>
        {
            WinRewardScreenController winScreen = FindObjectOfType<WinRewardScreenController>();

            if (winScreen)
            {
                winScreen.Show(reward, true, doubleReward =>
                {
                    Start();
                });
            }
            else
            {
                Start();
            }
        }, (reward) => { Kilogger.Debug("REWARDED  : " + reward.ToString()); }, false);
    }
}
