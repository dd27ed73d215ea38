/*
 * Shows the win-reward screen with the set reward on start, and calls Show again each time its
 * callback fires.
 */
using System;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.reward;
using UnityEngine;
using Random = UnityEngine.Random;

public class WinMoneyScreenTest : MonoBehaviour
{
    public WinRewardScreenController rewardScreenController;
    public SpinReward reward;
	// Use this for initialization
	void Start () {
		rewardScreenController.Show(reward,true, (bool b) => Start());
	}
	
}
