/*
 * Holds the whole persisted game state in one serializable Content object and wraps it with
 * game-facing methods. Gold, gatcha rolls and new skins also update the analytics session event,
 * and some of them notify MissionsAndAchievementsManager. Records for rewards, achievement
 * objectives and challenges are created on first lookup and stored at once. Mission iterations are
 * stored only through SetIteration. SaveService replaces the content wholesale and writes the
 * object GetContent returns. The telvivik.fluffyfall.data namespace adds the record types and a
 * second Save class with a smaller Content.
 */
using System.Collections.Generic;
using UnityEngine;
using quarefen.core;
using quarefen.services.analytics;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using System;
using quarefen.tools.editortools;
using System.Linq;
using telvivik.fluffyfall.achievements;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.reward;
using Achievements = telvivik.fluffyfall.achievements.Achievements;

namespace telvivik.fluffyfall.services.save.v1_0_13
{
	[CreateAssetMenu(menuName = "Data/Game save")]
	public class Save : ScriptableObject
    {
        /// <summary>
        /// The whole state in one object; SaveService reads and replaces it through GetContent and
        /// SetContent.
        /// </summary>
        [SerializeField] Content content;

        #region PUBLIC_FUNCTIONS

        #region COMMONS
        /// <summary>
        /// Returns the live object, so anything a caller changes is what the next save writes.
        /// </summary>
        internal Content GetContent()
        {
            return content;
        }

        /// <summary>
        /// SaveService calls this before each write it attempts, so the counter rises by one per
        /// attempted save.
        /// </summary>
        internal void UpdateContentVersion()
        {
            content.version++;
        }

        /// <summary>
        /// Takes the given object by reference; the loaded or migrated content becomes the live
        /// state.
        /// </summary>
        internal void SetContent(Content content)
        {
            this.content = content;
        }

        public int BestScore
        {
            get
            {
                return content.bestScore;
            }

            // Stores the value as given; deciding whether a score beats the best is up to the
            // caller.
            set 
            {
                content.bestScore = value;
            }
        }

        /// <summary>
        /// Read-only; changes go through AddGold and RemoveGold so analytics and missions see them.
        /// </summary>
        public int Gold
        {
            get
            {
                    return content.gold;
            }
        }

        public int GatchaRolls
        {
            get
            {
                    return content.gatchaTurns;
            }
        }

        public int GamesCount
        {
            get
            {
                return content.gamesCount;
            }
        }
        #endregion

        #region GAMES
        public void AddGamePlayed()
        {
            content.gamesCount++;
        }
        #endregion

        #region MONEY MANAGEMENT
        /// <summary>
        /// Needs the analytics session event to be a SessionEvent; otherwise the as cast gives null
        /// and the next line throws before any gold is added. The amount is not range-checked, so a
        /// negative value lowers the balance.
        /// </summary>
        public void AddGold(int amount)
        {
            var sessionEvent = Services.GetService<AnalyticsService>().SessionEvent as SessionEvent;
            sessionEvent.goldWon += amount;
            MissionsAndAchievementsManager.Instance.OnWinGold(amount);

            content.gold += amount;
        }

        public void AddOneGold()
        {
            AddGold(1);
        }

        /// <summary>
        /// Does not check the balance. Example: with gold 5, CanSpend(8) is false, while
        /// RemoveGold(8) leaves -3.
        /// </summary>
        public void RemoveGold(int amount)
        {

            var sessionEvent = Services.GetService<AnalyticsService>().SessionEvent as SessionEvent;
            sessionEvent.goldSpent += amount;
            content.gold -= amount;
        }
        #endregion

        #region GATCHA
        /// <summary>
        /// Counts rolls both for this session's analytics and in the stored total.
        /// </summary>
        public void RollGatcha()
        {
            var sessionEvent = Services.GetService<AnalyticsService>().SessionEvent as SessionEvent;
            sessionEvent.gatchaCount++;
            content.gatchaTurns++;
        }
        #endregion

        #region PLAYTIME
        /// <summary>
        /// Adds the time since the clock last restarted, then restarts it, so repeated calls don't
        /// count any span twice. Example: start at 10:00, calls at 10:05 and 10:07 add 5 and 2
        /// minutes.
        /// </summary>
        public void UpdatePlayTime()
        {
            content.totalPlayTime += DateTime.Now - content.startPlayDate;
            content.startPlayDate = DateTime.Now;
        }
        #endregion

        #region COPY
        /// <summary>
        /// Every Content field is taken from the source. The lists are new, but elements such as
        /// the AchievementObjectiveSave objects and the mission record are shared. The source's
        /// lists and globalAchievementsObjectivesSave must not be null, since the List copy
        /// constructor throws on null.
        /// </summary>
        public void CopyContent(Save save, bool keepIAP)
        {
            // With keepIAP, skins bought through IAP replace the source's entry for the same skin,
            // or are appended.
            var ownedSkins = new List<SkinSave>(save.content.skins);

            // Example: the current content has skin X bought through IAP, and the source has X
            // without IAP plus Y. The list goes from X, Y to Y, then to Y, X, with X carrying the
            // IAP flags.
            if (keepIAP)
            {
                foreach (var s in content.skins)
                {
                    if (s.isOwnedByIAP)
                    {
                        ownedSkins.RemoveAll(o => o.skinId == s.skinId);
                        ownedSkins.Add(s);
                    }
                }
            }

            // The lists are new, so progress made on the copy does not reach the source; the
            // challenge records in the new list are shared with it.
            content = new Content()
            {
                version = save.content.version,
                bestScore = save.content.bestScore,
                currentSkinId = save.content.currentSkinId,
                gold = save.content.gold,
                gamesCount = save.content.gamesCount,
                gatchaTurns = save.content.gatchaTurns,
                startPlayDate = save.content.startPlayDate,
                totalPlayTime = save.content.totalPlayTime,
                rewards = new List<RewardSave>(save.content.rewards),
                userID = save.content.userID,
                achievementObjectivesSaves = new List<AchievementObjectiveSave>(save.content.achievementObjectivesSaves),
                globalAchievementsObjectivesSave = new GlobalAchievementsObjectiveSave() { deaths = new List<MissionsAndAchievementsManager.DeathType>(save.content.globalAchievementsObjectivesSave.deaths) },
                mission = save.content.mission,
                missionsIteration = new List<MissionIteration>(save.content.missionsIteration),
                lastClaimDate = save.content.lastClaimDate,
                lastRewardIndex = save.content.lastRewardIndex,
				rateUpDayPopupDisplayed = save.content.rateUpDayPopupDisplayed,
                lastChallengeDatetimeBinay = save.content.lastChallengeDatetimeBinay,
                challengeRemainingLifes = save.content.challengeRemainingLifes,
                challengeSaves = new List<ChallengeSave>(save.content.challengeSaves)
            };

            // The skin list is built before content is replaced because the keepIAP branch reads
            // the current skins.
            content.skins = ownedSkins;
        }

        #endregion

        /// <summary>
        /// An exact balance is enough: with gold 10, CanSpend(10) is true.
        /// </summary>
        public bool CanSpend(int goldValue)
        {
            return content.gold >= goldValue;
        }

        /// <summary>
        /// Looks up each owned skin in the DataManager catalog and is true if any of them lists the
        /// attribute.
        /// </summary>
        public bool HasSkinAttribute(skins.Attribute attribute)
        {
            return content.skins.Any(sk=>DataManager.Instance.Skins.GetSkin(sk.skinId).attributes.Any(a => a == attribute));
        }
        #endregion

        #region ACHIEVEMENTS MANAGEMENT

        public GlobalAchievementsObjectiveSave GlobalAchievementsObjectivesSave
        {
            get
            {
                return content.globalAchievementsObjectivesSave;
            }
        }

        /// <summary>
        /// Creates the record on first use and adds a step record for each objective step whose id
        /// is not stored yet, so steps added later are back-filled. Stored steps are never removed.
        /// The stored instance is returned, so a caller's edits go into the save.
        /// </summary>
        public AchievementObjectiveSave GetAchievementObjectiveSave(Achievements.AchievementObjective objective)
        {
            var achievementObjectiveSave = content.achievementObjectivesSaves.Find(ach => ach.id == objective.id);
            if (achievementObjectiveSave == null)
            {
                achievementObjectiveSave = new AchievementObjectiveSave()
                {
                    name = objective.name,
                    id = objective.id,
                    progress = 0,
                    steps = new List<StepSave>()
                };
                content.achievementObjectivesSaves.Add(achievementObjectiveSave);
            }
            foreach (var step in objective.steps)
            {
                if (!achievementObjectiveSave.steps.Any(so => so.id == step.achievementId))
                {
                    achievementObjectiveSave.steps.Add(new StepSave()
                    {
                        name = step.name,
                        id = step.achievementId,
                        commited = false,
                        completed = false,
                    });
                }
            }
            return achievementObjectiveSave;
        }

        #endregion

        #region SKINS MANAGEMENT

        /// <summary>
        /// Falls back to the first catalog skin when currentSkinId matches no catalog skin, for
        /// example when it is null; an empty catalog makes that fallback throw.
        /// </summary>
        public skins.Skin Skin
        {
            get
            {
                var skin = DataManager.Instance.Skins.skins.Find(s => s.guid == content.currentSkinId);
                if (skin == null)
                {
                    skin = DataManager.Instance.Skins.skins[0];
                }
                return skin;
            }
            set
            {
                content.currentSkinId = value.guid;
            }
        }

        public bool HasNewFluffies
        {
            get
            {
                return content.skins.Any(s => s.isNew);
            }
        }

        public bool IsOwned(skins.Skin skin)
        {
            return content.skins.Any(s => s.skinId == skin.guid);
        }

        /// <summary>
        /// The ownership check ensures Find only runs when a matching entry exists; unowned skins
        /// report false.
        /// </summary>
        public bool IsNew(skins.Skin skin)
        {
            if (this.IsOwned(skin))
            {
                return content.skins.Find(s => s.skinId == skin.guid).isNew;
            }
            return false;
        }

        public bool IsShiny(skins.Skin skin)
        {
            if (this.IsOwned(skin))
            {
                return content.skins.Find(s=>s.skinId == skin.guid).isShiny;
            }
            return false;
        }

        public void SetCurrentSkin(string guid)
        {
            content.currentSkinId = guid;
        }

        /// <summary>
        /// Removes every entry with that guid and notifies missions even if none matched;
        /// currentSkinId is left unchanged.
        /// </summary>
        public void RemoveSKin(skins.Skin skin)
        {
            content.skins.RemoveAll(s => s.skinId == skin.guid);
            MissionsAndAchievementsManager.Instance.OnRemoveSkin();

        }

        /// <summary>
        /// Replaces the whole entry, carrying over isNew and the IAP flag and clearing only the
        /// shiny flag.
        /// </summary>
        public void RemoveSkinShinyness(skins.Skin skin)
        {
            if (IsShiny(skin))
            {
                var index = content.skins.FindIndex(s => s.skinId == skin.guid);
                var isNew = content.skins[index].isNew;
                content.skins[index] = new SkinSave() { skinId = skin.guid, isNew = isNew, isShiny = false, isOwnedByIAP = content.skins[index].isOwnedByIAP };
            }
        }

        /// <summary>
        /// Returns true only when something changed: an unowned skin was added, or an owned one was
        /// made shiny. An owned skin is upgraded only when isShiny is asked for and skin.IsShiny is
        /// false.
        /// </summary>
        public bool AddSkin(skins.Skin skin, bool isShiny, bool isFromIAP)
        {
            if (!this.IsOwned(skin))
            {
                AddNewSkin(skin, isShiny, isFromIAP);
                MissionsAndAchievementsManager.Instance.OnWinSkin();
                var sessionEvent = Services.GetService<AnalyticsService>().SessionEvent as SessionEvent;
                sessionEvent.newFluffiesCount++;
                return true;
            }
            else
            {
                if (isShiny && !skin.IsShiny)
                {
                    this.SetSkinShiny(skin);
                    var sessionEvent = Services.GetService<AnalyticsService>().SessionEvent as SessionEvent;
                    sessionEvent.newShinysCount++;
                    return true;
                }
            }
            return false;
        }

        private void AddNewSkin(skins.Skin skin, bool isShiny, bool isFromIAP)
        {
            // New entries start flagged as new, which HasNewFluffies reports.
            content.skins.Add(new SkinSave() { isNew = true, skinId = skin.guid, isShiny = isShiny , isOwnedByIAP = isFromIAP});
        }

        public int GetSkinCount()
        {
            return content.skins.Count;
        }

        public int GetShinyCount()
        {
            return content.skins.Sum(s=> s.isShiny ? 1 : 0);
        }

        /// <summary>
        /// The skin must be owned: FindIndex returns -1 otherwise, and indexing with it throws. The
        /// entry is rebuilt with isNew false and the other flags kept.
        /// </summary>
        public void SetSkinOld(skins.Skin skin)
        {
            var index = content.skins.FindIndex(s => s.skinId == skin.guid);
            var isShiny = content.skins[index].isShiny;
            content.skins[index] = new SkinSave() { skinId = skin.guid, isShiny = isShiny, isNew = false, isOwnedByIAP = content.skins[index].isOwnedByIAP };
        }

        /// <summary>
        /// Same precondition and rebuild as SetSkinOld, setting isShiny instead.
        /// </summary>
        public void SetSkinShiny(skins.Skin skin)
        {
            var index = content.skins.FindIndex(s => s.skinId == skin.guid);
            var isNew = content.skins[index].isNew;
            content.skins[index] = new SkinSave() { skinId = skin.guid, isNew = isNew, isShiny = true, isOwnedByIAP = content.skins[index].isOwnedByIAP };
        }

        /// <summary>
        /// Looks up each owned skin through the catalog indexer and counts those whose theme
        /// matches.
        /// </summary>
        public int GetSkinCount(themes.ThemeId themeId)
        {
            int count = 0;
            content.skins.ForEach(ss =>
            {
                if (DataManager.Instance.Skins[ss.skinId].themeId == themeId){
                    count++;
                }
            });


            return count;
        }
        #endregion

        #region REWARDS MANAGEMENT

        /// <summary>
        /// On first lookup it creates and stores a record at iteration 0 with the current UTC time
        /// in binary form. Later lookups return that stored record.
        /// </summary>
        public RewardSave GetRewardSave(Rewards.RewardData rewardData)
        {
            if (content.rewards.Any(rs => rs.rewardId == rewardData.guid))
            {
                return content.rewards.Find(rs => rs.rewardId == rewardData.guid);
            }
            var save =  new RewardSave
            {
                rewardId = rewardData.guid,
                iteration = 0,
                lastDateBinary = System.DateTime.UtcNow.ToBinary()
            };
            content.rewards.Add(save);
            return save;
        }

        /// <summary>
        /// Replaces the record with the same rewardId, or appends it if none exists.
        /// </summary>
        public void SetRewardSave(RewardSave save)
        {
            var index = content.rewards.FindIndex(rs => save.rewardId == rs.rewardId);
            if (index != -1)
            {
                content.rewards[index] = save;
            } else
            {
                content.rewards.Add(save);
            }
        }
        #endregion

        #region MISSIONS MANAGEMENT

        public MissionSave Mission
        {
            get
            {
                return content.mission;
            }
            set
            {
                content.mission = value;
            }
        }

        public void SetMission(MissionSave missionSave)
        {
            content.mission = missionSave;
        }

        /// <summary>
        /// Unlike rewards, a missing entry is returned as a new iteration-0 object without being
        /// stored; it persists only once passed to SetIteration.
        /// </summary>
        public MissionIteration GetIteration(Missions.Mission mission)
        {
            if (content.missionsIteration.Any(mi => mi.id == mission.guid))
            {
                return content.missionsIteration.Find(mi => mi.id == mission.guid);
            }
            else
            {
                return new MissionIteration { id = mission.guid, iteration = 0 };
            }
        }

        /// <summary>
        /// Replaces the entry with the same id, or appends it.
        /// </summary>
        public void SetIteration(MissionIteration missionIteration)
        {
            var index = content.missionsIteration.FindIndex(mi => mi.id == missionIteration.id);
            if (index >= 0)
            {
                content.missionsIteration[index] = missionIteration;
            }
            else
            {
                content.missionsIteration.Add(missionIteration);
            }
        }

        #endregion

        #region REWARD CALENDAR
        public DateTime LastClaimDate
        {
            get
            {
                // Decodes the binary form written by UpdateLastClaimDate; the stored default is
                // one day before the Content was created, in UTC.
                return DateTime.FromBinary(content.lastClaimDate);
            }
        }
        public void UpdateLastClaimDate(DateTime newDate)
        {
            content.lastClaimDate = newDate.ToBinary(); 
        }

        public int LastRewardIndex
        {
            get
            {
                return content.lastRewardIndex;
            }
        }

        /// <summary>
        /// -1 makes the next IncrementRewardIndex give 0.
        /// </summary>
        public void ResetRewardIndex()
        {
            content.lastRewardIndex = -1;
        }

        /// <summary>
        /// Wraps around max. Example: with max 7, -1 becomes 0 and 6 becomes 0. A max of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public void IncrementRewardIndex(int max)
        {
            content.lastRewardIndex = (content.lastRewardIndex + 1) % max;
        }

		public void SetRewardIndex(int index)
		{
			content.lastRewardIndex = index;
		}
		#endregion

        #region RATE US DAY
        public bool RateUpDayPopupDisplayed()
        {
            return content.rateUpDayPopupDisplayed;
        }

        public void SetRateUpDayPopupDisplayed(bool value)
        {
            content.rateUpDayPopupDisplayed = value;
        }
		#endregion

        #region Challenge
        /// <summary>
        /// Creates and stores a not-completed record on the first lookup of an id, so later lookups
        /// return the same record.
        /// </summary>
        public ChallengeSave GetChallengeSave(string id)
        {
            var save = content.challengeSaves.Find(cs => cs.id == id);
            if (save == null) {
                save = new ChallengeSave()
                {
                    id = id,
                    completed = false
                };
                content.challengeSaves.Add(save);
            }
            return save;
        }

        public DateTime LastChallengeDatetime {
            get
            {
                // ToBinary keeps the DateTime kind. The default stored value 0 decodes to
                // DateTime.MinValue.
                return DateTime.FromBinary(content.lastChallengeDatetimeBinay);
            }
            set
            {
                content.lastChallengeDatetimeBinay = value.ToBinary();
            }
        }

        public int ChallengeRemainingLifes
        {
            get
            {
                return content.challengeRemainingLifes;
            }
            set
            {
                content.challengeRemainingLifes = value;
            }
        }
		#endregion

        /// <summary>
        /// Every field is written with the save. achievementObjectivesSaves and
        /// globalAchievementsObjectivesSave have no initializer, so they must come from loaded or
        /// default data before CopyContent or GetAchievementObjectiveSave runs.
        /// </summary>
        [System.Serializable]
        public class Content
        {
            [NotEditable] public int version;

            [Header("User")]
            [GUID]
            public string userID;

            [Header("Skin")]
            public string currentSkinId;

            public List<SkinSave> skins = new List<SkinSave>();

            [Header("Scoring")]
            public int bestScore;

            [Header("Money")]
            public int gold;

            [Header("Games")]
            public int gamesCount;

            [Header("GatchaRuns")]
            public int gatchaTurns;

            [Header("Rewards")]
            public List<RewardSave> rewards = new List<RewardSave>();
            /// <summary>
            /// Applies only to startPlayDate, so the play clock is not stored in the save and
            /// starts from the time the object is created.
            /// </summary>
            [NonSerialized]
            [Header("Playtime")]
            public DateTime startPlayDate = DateTime.Now;
            public TimeSpan totalPlayTime = new TimeSpan(0);

            [Header("Achievements Conditions Progress")]
            public List<AchievementObjectiveSave> achievementObjectivesSaves;
            public GlobalAchievementsObjectiveSave globalAchievementsObjectivesSave;

            [Header("Mission")]
            public MissionSave mission;
            public List<MissionIteration> missionsIteration = new List<MissionIteration>();

            [Header("Reward calendar")]
            public long lastClaimDate = DateTime.UtcNow.AddDays(-1).ToBinary();
            public int lastRewardIndex = -1;

            [Header("Rate up day Popup")]
            public bool rateUpDayPopupDisplayed = false;

            [Header("Challenges")]
            public long lastChallengeDatetimeBinay;
            public int challengeRemainingLifes;
            public List<ChallengeSave> challengeSaves = new List<ChallengeSave>();


        }
    }
}

namespace telvivik.fluffyfall.data
{
    /// <summary>
    /// Holds the list of death types recorded for global achievements; CopyContent gives each copy
    /// its own list.
    /// </summary>
    [Serializable]
    public class GlobalAchievementsObjectiveSave
    {
        public List<MissionsAndAchievementsManager.DeathType> deaths = new List<MissionsAndAchievementsManager.DeathType>();
    }
}

//ACHIEVEMENTS
namespace telvivik.fluffyfall.data
{
    /// <summary>
    /// A record of one achievement objective, with one StepSave per step, matched by id.
    /// </summary>
    [Serializable]
    public class AchievementObjectiveSave
    {
        public string name;
        public string id;
        public float progress;
        public List<StepSave> steps;
    }

    /// <summary>
    /// completed and commited start false when GetAchievementObjectiveSave creates the step.
    /// </summary>
    [Serializable]
    public class StepSave
    {
        public string name;
        public string id;
        public bool completed;
        public bool commited;
        /// <summary>
        /// Progress last reported to the platform in this session, so the same progress is not
        /// reported twice.
        /// </summary>
        [NonSerialized]
        public float LastReported;
    }
}

//SAVE
namespace telvivik.fluffyfall.data
{
    /// <summary>
    /// A separate Save type with the same asset menu path. Its Content has no gamesCount or
    /// challenge fields and stores lastClaimDate as a DateTime.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Game save")]
    public class Save : ScriptableObject
    {
        [SerializeField] Content content;

        [System.Serializable]
        public class Content
        {
            [NotEditable] public int version;

            [Header("User")]
            [GUID]
            public string userID;

            [Header("Skin")]
            public string currentSkinId;

            public List<SkinSave> skins = new List<SkinSave>();

            [Header("Scoring")]
            public int bestScore;

            [Header("Money")]
            public int gold;

            [Header("GatchaRuns")]
            public int gatchaTurns;

            [Header("Rewards")]
            public List<RewardSave> rewards = new List<RewardSave>();
            [NonSerialized]
            [Header("Playtime")]
            public DateTime startPlayDate = DateTime.Now;
            public TimeSpan totalPlayTime = new TimeSpan(0);

            [Header("Achievements Conditions Progress")]
            public List<AchievementObjectiveSave> achievementObjectivesSaves;
            public GlobalAchievementsObjectiveSave globalAchievementsObjectivesSave;

            [Header("Mission")]
            public MissionSave mission;
            public List<MissionIteration> missionsIteration = new List<MissionIteration>();

            [Header("Reward calendar")]
            public DateTime lastClaimDate = DateTime.UtcNow.AddDays(-1);
            public int lastRewardIndex = -1;

            [Header("Rate up day Popup")]
            public bool rateUpDayPopupDisplayed = false;


        }
    }
}
