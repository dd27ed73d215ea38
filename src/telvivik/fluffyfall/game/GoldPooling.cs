/*
 * Pools gold pickups on a stack that Awake fills and that grows when empty, and forwards each
 * pickup's collect event as OnGoldCollected. RequestGold returns nothing during an accepted
 * challenge, and otherwise rolls against the gameplay's gold probability, which skins can raise or
 * lower. A pity counter makes a gold appear after enough failed rolls. Each handed-out gold raises
 * OnGoldPopped, and ReleaseGold puts pickups back.
 */
using UnityEngine;

namespace telvivik.fluffyfall.game {

using System;
using System.Collections.Generic;
using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using Attribute = telvivik.fluffyfall.skins.Attribute;

public class GoldPooling : MonoBehaviour {

    // Events
    // ==================================================================
    public event Action OnGoldPopped;
    public event Action OnGoldCollected;

    // Serialized Fields
    // ==================================================================
    [Header("Pooling")]
    [SerializeField] GoldCollider goldTemplate;
    /// <summary>
    /// Number of pickups created up front in Awake.
    /// </summary>
    [SerializeField] int goldStartNumber;

    // Stored Fields
    // ==================================================================
    Stack<GoldCollider> golds = new Stack<GoldCollider>();

    // Internal Fields
    // ==================================================================
    float currentProbability;
    /// <summary>
    /// Consecutive failed rolls; reset whenever a gold is handed out.
    /// </summary>
    float randomFailure = 0;
    int requestCount = 0;
    SaveService saveService;

    // Lifecycle
    // ==================================================================
    public void Awake() {
        saveService = Services.GetService<SaveService>();

        for (int i = 0; i < goldStartNumber; i++) {
            InstanciateGold();
        }
    }

    // Logic
    // ==================================================================

    void InstanciateGold() {
        // Parented under the pool with its local transform kept; the pool forwards each pickup's
        // own collect event.
        GoldCollider goldCollider = Instantiate(goldTemplate, transform, false);
        goldCollider.OnGoldCollected += () =>
        {
            if(OnGoldCollected != null)
            {
                OnGoldCollected.Invoke();
            }
        };
        golds.Push(goldCollider);
    }

    // Request a gold from the pool. If none available, create one
    public GoldCollider RequestGold(bool forceGold) {

        // No gold at all during an accepted challenge.
        if(GameManager.Instance.CurrentChallenge != null && GameManager.Instance.CurrentChallenge.Accepted)
        {
            return null;
        }

        // A forced request skips the roll and the pity counter.
        if (!forceGold) {
            float currentRand = UnityEngine.Random.value;
            float currentProba = GameManager.Instance.CurrentGameplay.goldPopProbability;

            if (saveService.Save.Skin.HasAttribute(Attribute.goldProbaUp))
            {
                // goldProbaUp multiplies and goldProbaDown divides by the same factor: 0.2 with a
                // factor of 2 becomes 0.4 or 0.1.
                currentProba *= DataManager.Instance.Skins.goldProbaMultiplier;
            }else
            if (saveService.Save.Skin.HasAttribute(Attribute.goldProbaDown))
            {
                currentProba /= DataManager.Instance.Skins.goldProbaMultiplier;
            }
            // Random.value never exceeds 1, so a probability of 1 or more never fails.
            if (currentRand > currentProba)
            {

                // Gold is still given once 1/failures is no longer above the probability. At 0.2,
                // failures 1 to 4 give nothing, and the fifth failed roll yields gold; a
                // probability of 0 never passes.
                randomFailure++;
                // We failed the probability, but at some rate, we give it to the player anyway
                if (1 / randomFailure > currentProba)
                {
                    return null;
                }
            }
        }

        // We are making a gold pop, reset atuo give turn
        randomFailure = 0;

        // An empty stack grows by one, so requests never run out.
        if (golds.Count == 0) {
            InstanciateGold();
        }
        if(OnGoldPopped != null)
        {
            OnGoldPopped.Invoke();
        }

        return golds.Pop();
    }

    /// <summary>
    /// Moves the pickup back to the pool's position and makes it available again.
    /// </summary>
    public void ReleaseGold(GoldCollider gold) {
        gold.transform.position = this.transform.position;
        golds.Push(gold);
    }

}
}
