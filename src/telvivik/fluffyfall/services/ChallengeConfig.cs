/*
 * Serializable definition of one challenge, edited in the inspector. It holds identity, ordering,
 * a description key, the gameplay setup with objectives, an optional forced skin, rewards and
 * gameplay add-ons. ChallengeService sorts these by order and pairs each one with its save entry
 * by id.
 */
using quarefen.core;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.challenges;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.achievements;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.services.save.v1_0_13;
using telvivik.fluffyfall.skins;
using quarefen.core.remote;
using quarefen.tools.editortools;
using telvivik.fluffyfall.luckyspin;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace telvivik.fluffyfall.services
{
    [System.Serializable]
    public class ChallengeConfig
    {
        [Header("Config")]
        public string name;
        /// <summary>
        /// The id keys the challenge's save entry, so changing it makes the challenge look up a
        /// different save entry.
        /// </summary>
        [GUID]
        public string id;
        public bool isEnabled;
        /// <summary>
        /// Sort key for the daily rotation; ties keep the asset's order because OrderBy is stable.
        /// </summary>
        public int order;

        [Header("Description")]
        public string descritpionKey;

        [Header("Gameplay")]
        public GameplaySetup gameplay;
        public int[] objectives;

        [Header("Skin")]
        public bool setSkin;
        [ActivatedBy("setSkin")]
        public string challengeSkinName;
        [ActivatedBy("setSkin")]
        public string challengeSkinId;

        [Header("Reward")]
        public SpinReward goldReward;
        public bool rewardAFluffy;
        [ActivatedBy("rewardAFluffy")]
        public string fluffyRewardGUID;

        [Header("Gameplay Addons")]
        public List<ChallengeGameplayAddon> gameplayAddons;
    }
}
