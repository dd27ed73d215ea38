/*
 * Reads the save file under SAVE_NAME in binary form as the older data.Save.Content and copies it
 * field by field into the current Save.Content. Lists and nested records are rebuilt as new
 * objects instead of reused. Any field not copied keeps the default of a new Save.Content. A
 * failure is reported through the same callback, which lets MigrationService move on.
 */
namespace telvivik.fluffyfall.services.save
{
    using quarefen.saver;
    using telvivik.fluffyfall.services.save.v1_0_13;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using AchievementObjectiveSave = telvivik.fluffyfall.data.AchievementObjectiveSave;
    using StepSave = telvivik.fluffyfall.data.StepSave;
    using GlobalAchievementsObjectiveSave = telvivik.fluffyfall.data.GlobalAchievementsObjectiveSave;

    public class Migration_1_To_1_0_13 : Migration
    {
        private const string SAVE_NAME = "telvivik.fluffyfall.data.Save+Content";

        public override int MigrationIndex { get { return 1; } }

        /// <summary>
        /// The loader reads the older type, while the callback delivers the current Save.Content.
        /// </summary>
        private BinaryFileSaver<data.Save.Content> loader;

        public override void LoadAndMigrate(MonoBehaviour agent, Action<bool, Save.Content> onMigrationComlete)
        {
            loader = new BinaryFileSaver<data.Save.Content>();
            loader.Load(agent, SAVE_NAME, (success, content_migration_1) =>
            {
                if (success)
                {
                    Save.Content content_migration_1_13 = new Save.Content();
        
                    content_migration_1_13.version = content_migration_1.version;
                    content_migration_1_13.userID = content_migration_1.userID;
        
                    content_migration_1_13.currentSkinId = content_migration_1.currentSkinId;
                    // Each skin entry is copied into the current SkinSave type, and only the four
                    // listed fields carry over.
                    content_migration_1_13.skins = new List<SkinSave>();
                    foreach (data.SkinSave s in content_migration_1.skins)
                    {
                        content_migration_1_13.skins.Add(new SkinSave()
                        {
                            skinId = s.skinId,
                            isNew = s.isNew,
                            isOwnedByIAP = s.isOwnedByIAP,
                            isShiny = s.isShiny
                        });
                    }
        
                    // Reward records keep lastDateBinary exactly as stored, with no conversion.
                    content_migration_1_13.rewards = new List<RewardSave>();
                    foreach (data.RewardSave r in content_migration_1.rewards)
                    {
                        content_migration_1_13.rewards.Add(new RewardSave()
                        {
                            iteration = r.iteration,
                            lastDateBinary = r.lastDateBinary,
                            rewardId = r.rewardId
                        });
                    }
        
                    content_migration_1_13.bestScore = content_migration_1.bestScore;
                    content_migration_1_13.gold = content_migration_1.gold;
                    content_migration_1_13.gatchaTurns = content_migration_1.gatchaTurns;
                    content_migration_1_13.totalPlayTime = content_migration_1.totalPlayTime;
        
                    content_migration_1_13.achievementObjectivesSaves = new List<AchievementObjectiveSave>();
                    foreach (data.AchievementObjectiveSave aos in content_migration_1.achievementObjectivesSaves)
                    {
                        // Each objective gets a new steps list filled with copies, so the old and
                        // new saves share no step objects.
                        AchievementObjectiveSave aos_13 = new AchievementObjectiveSave { id = aos.id, name = aos.name, progress = aos.progress, steps = new List<StepSave>() };
                        foreach (data.StepSave s in aos.steps)
                        {
                            aos_13.steps.Add(new StepSave() { commited = s.commited, completed = s.completed, id = s.id, name = s.name });
                        }
        
                        content_migration_1_13.achievementObjectivesSaves.Add(aos_13);
                    }
        
                    content_migration_1_13.globalAchievementsObjectivesSave = new GlobalAchievementsObjectiveSave();
                    // Death entries are appended to the deaths collection of a newly constructed
                    // GlobalAchievementsObjectiveSave rather than assigned.
                    content_migration_1_13.globalAchievementsObjectivesSave.deaths.AddRange(
                        content_migration_1.globalAchievementsObjectivesSave.deaths
                        );
        
                    content_migration_1_13.mission = new MissionSave() {
                        active = content_migration_1.mission.active,
                        complete = content_migration_1.mission.complete,
                        id = content_migration_1.mission.id,
                        lastRewardTime = content_migration_1.mission.lastRewardTime,
                        progress = content_migration_1.mission.progress,
                        rewarded = content_migration_1.mission.rewarded
                    };
        
                    // The older save holds a DateTime, while the current one holds its ToBinary
                    // long, which also encodes the DateTime's Kind.
                    content_migration_1_13.lastClaimDate = content_migration_1.lastClaimDate.ToBinary();
                    content_migration_1_13.lastRewardIndex = content_migration_1.lastRewardIndex;
                    content_migration_1_13.rateUpDayPopupDisplayed = content_migration_1.rateUpDayPopupDisplayed;
                    // The callback is optional; if it is null, the converted content is not
                    // delivered anywhere.
                    if(onMigrationComlete != null)
                    {
                        onMigrationComlete(true, content_migration_1_13);
                    }
                }
                else
                {
                    // A failed binary load reports false with null content.
                    if(onMigrationComlete != null)
                    {
                        onMigrationComlete(false, null);
                    }
                    
                }
            });
        }

    }
}
