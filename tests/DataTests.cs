/*
 * Tests the save, global settings, translations and remote settings directly through the game's
 * services, without loading its scenes. Start resets the engine, applies the command-line options
 * and points Application.persistentDataPath at a new temporary folder, so each test reads and
 * writes its own files; every test calls it first. Load chains LoadGlobal into LoadSave and runs
 * the engine for half a second so the callbacks can fire, failing the test if the save has not
 * loaded. Tests likewise call Engine.Run after asynchronous saves and fetches, before they check
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using quarefen.core;
using quarefen.core.remote;
using quarefen.saver;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.loca;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.services.save.v1_0_13;
using UnityEngine;
using Xunit;

namespace tests {
	/// <summary>The save, the global data, the translations and the remote settings, through the game's own services.</summary>
	public class DataTests {
		/// <summary>A fresh engine on a new data folder, as the start sets it up, without the game's scenes.</summary>
		static string Start(params string[] args) {
			// The "N" format gives 32 hex digits with no hyphens, making a new folder name on
			// every call.
			string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Engine.Reset();
			host.Options.Parse(args).Apply();
			Application.persistentDataPath = dir;
			Directory.CreateDirectory(dir);
			return dir;
		}

		static SaveService Load(SaveService service) {
			bool loaded = false;
			// LoadSave starts only from LoadGlobal's callback, so the global data is loaded first.
			service.LoadGlobal(() => service.LoadSave(ok => loaded = true));
			Engine.Run(0.5f);
			Assert.True(loaded);
			return service;
		}

		[Fact]
		public void SaveIsEncryptedOnDiskAndReadBackByANewService() => Isolated.Run(() => {
			string dir = Start();
			SaveService first = Load(Services.GetService<SaveService>());
			first.Save.BestScore = 5678;
			first.Global.content.isEULAAccepted = true;
			first.Global.content.settings.language = Settings.Language.fre;
			first.SaveGlobal(null);
			first.UnblockGameSaves();
			first.SaveGame(null);
			// The engine runs so the pending writes finish before the file is read.
			Engine.Run(0.5f);

			// Indexing with [0] throws if no file whose name starts with save_data and ends with
			// the save extension was written.
			string saveFile = Directory.GetFiles(dir, "save_data*" + SaveExtensions.SAVE_EXT)[0];
			// This checks only that the best score's digits do not appear as plain text in the
			// file.
			Assert.DoesNotContain("5678", File.ReadAllText(saveFile));

			// A second service, built and initialised by hand, reads the same folder, so the
			// asserted values come from disk rather than the first service's memory.
			SaveService second = new SaveService();
			second.Init();
			Load(second);
			Assert.Equal(5678, second.Save.BestScore);
			Assert.True(second.Global.content.isEULAAccepted);
			Assert.Equal(Settings.Language.fre, second.Global.content.settings.language);
		});

		[Fact]
		public void OlderSaveIsMigratedWhenNoCurrentSaveExists() => Isolated.Run(() => {
			Start();
			telvivik.fluffyfall.data.Save.Content old = new telvivik.fluffyfall.data.Save.Content {
				bestScore = 77, gold = 12, currentSkinId = "",
				achievementObjectivesSaves = new List<telvivik.fluffyfall.data.AchievementObjectiveSave>(),
				globalAchievementsObjectivesSave = new telvivik.fluffyfall.data.GlobalAchievementsObjectiveSave(),
				mission = new telvivik.fluffyfall.data.MissionSave()
			};
			bool written = false;
			// The key is the CLR full name of the nested type Save.Content, where '+' marks
			// nesting; the callback stores the saver's success flag.
			new BinaryFileSaver<telvivik.fluffyfall.data.Save.Content>().Save(AgentManager.GetAgent(), "telvivik.fluffyfall.data.Save+Content", old, ok => written = ok);
			Engine.Run(0.2f);
			Assert.True(written);

			// The new folder holds no current save, so Load is expected to bring in the older one:
			// best score 77 and 12 gold.
			SaveService service = Load(Services.GetService<SaveService>());
			Assert.Equal(77, service.Save.BestScore);
			Assert.Equal(12, service.Save.Gold);
		});

		[Fact]
		public void CopiedSaveKeepsGamesMissionsChallengesAndOneEntryPerSkin() => Isolated.Run(() => {
			Start();
			var source = ScriptableObject.CreateInstance<telvivik.fluffyfall.services.save.v1_0_13.Save>();
			JsonUtility.FromJsonOverwrite("{\"content\": {\"gamesCount\": 9, \"skins\": [{\"skinId\": \"pinky\"}, {\"skinId\": \"lemon\"}],"
				+ " \"missionsIteration\": [{\"id\": \"m1\", \"iteration\": 3}], \"lastChallengeDatetimeBinay\": 5,"
				+ " \"challengeRemainingLifes\": 2, \"challengeSaves\": [{\"id\": \"c1\", \"completed\": true}]}}", source);
			var copy = ScriptableObject.CreateInstance<telvivik.fluffyfall.services.save.v1_0_13.Save>();
			// The target already owns lemon as a shiny bought in the store, so the copy has to
			// merge two entries for the same skin.
			JsonUtility.FromJsonOverwrite("{\"content\": {\"skins\": [{\"skinId\": \"lemon\", \"isShiny\": true, \"isOwnedByIAP\": true}]}}", copy);
			copy.CopyContent(source, true);
			var objective = new telvivik.fluffyfall.achievements.Achievements.AchievementObjective { id = "a1", steps = new List<telvivik.fluffyfall.achievements.Achievements.AchievementStep>() };
			copy.GetAchievementObjectiveSave(objective).progress = 5;
			copy.GlobalAchievementsObjectivesSave.deaths.Add(telvivik.fluffyfall.missions.MissionsAndAchievementsManager.DeathType.Laser);
			// Changes made through the copy must not reach the source: its progress stays 0 and
			// its death list empty.
			Assert.Equal(0, source.GetAchievementObjectiveSave(objective).progress);
			Assert.Empty(source.GlobalAchievementsObjectivesSave.deaths);
			Assert.Equal(9, copy.GamesCount);
			Assert.Equal(3, copy.GetIteration(new telvivik.fluffyfall.missions.Missions.Mission { guid = "m1" }).iteration);
			Assert.True(copy.GetChallengeSave("c1").completed);
			Assert.Equal(2, copy.ChallengeRemainingLifes);
			// DateTime.FromBinary(5) is 5 ticks after 0001-01-01 with an unspecified kind.
			Assert.Equal(DateTime.FromBinary(5), copy.LastChallengeDatetime);
			// The expected result is two skins, pinky and lemon, with lemon counted once although
			// both saves list it, and one shiny, because the target's own shiny lemon entry keeps
			// its flag.
			Assert.Equal(2, copy.GetSkinCount());
			Assert.Equal(1, copy.GetShinyCount());
		});

		[Fact]
		public void LanguageChangesTheTextsAndIsKeptInTheGlobalSettings() => Isolated.Run(() => {
			Start();
			SaveService saves = Load(Services.GetService<SaveService>());
			Translation translation = new Translation();
			// The English text is read before any language change.
			string english = translation["CANCEL"];
			int changes = 0;
			translation.OnLanguageChanged += () => changes++;
			translation.SetLanguage(Settings.Language.fre);
			Assert.NotEqual(english, translation["CANCEL"]);
			// One language change raises exactly one OnLanguageChanged event.
			Assert.Equal(1, changes);
			Assert.Equal(Settings.Language.fre, saves.Global.content.settings.language);
			translation.SetLanguage(Settings.Language.jpn);
			// The Japanese lookup of this key is expected to give the English text.
			Assert.Equal(english, translation["CANCEL"]);
		});

		[Fact]
		public void RemoteValueReachesItsModelAfterFetchAll() => Isolated.Run(() => {
			// GetTempFileName creates an empty file and returns its path; WriteAllText then
			// replaces its contents.
			string remote = Path.GetTempFileName();
			File.WriteAllText(remote, "{\"Card1Reward\": 99}");
			Start("--remote", remote);
			RemoteModels.FetchAll();
			Engine.Run(0.2f);
			Assert.Equal(99, RemoteModels.GetRemoteModel<LuckyCardsRemoteData>().Card1Reward);
			// Card2Reward is not in the file, so it keeps its default of 30.
			Assert.Equal(30, RemoteModels.GetRemoteModel<LuckyCardsRemoteData>().Card2Reward);
		});

		[Fact]
		public void WithoutRemoteFileTheDefaultsStand() => Isolated.Run(() => {
			Start();
			RemoteModels.FetchAll();
			Engine.Run(0.2f);
			// Without --remote, Card1Reward keeps its default of 20.
			Assert.Equal(20, RemoteModels.GetRemoteModel<LuckyCardsRemoteData>().Card1Reward);
		});
	}
}
