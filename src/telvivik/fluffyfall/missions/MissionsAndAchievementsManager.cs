using quarefen.core;
using quarefen.services.analytics;
using telvivik.fluffyfall.achievements;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.services.save.v1_0_13;
using telvivik.fluffyfall.skins;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Attribute = telvivik.fluffyfall.skins.Attribute;
using MissionSave = telvivik.fluffyfall.services.save.v1_0_13.MissionSave;
using MissionIteration = telvivik.fluffyfall.services.save.v1_0_13.MissionIteration;
using Achievements = telvivik.fluffyfall.achievements.Achievements;

#if (UNITY_IOS || UNITY_TVOS) && ( !UNITY_EDITOR )
using UnityEngine.SocialPlatforms.GameCenter;
#endif

namespace telvivik.fluffyfall.missions
{
	public class MissionsAndAchievementsManager : MonoBehaviour
	{
		public enum DeathType
		{
			Collision = 0,
			Laser = 1,
			Fire = 2,
			Slice = 4,
			Lava = 5,
			Resistance = 6
		}

		private static TimeSpan TimeBetweenMissions = new TimeSpan(3, 0, 0);

		private static MissionsAndAchievementsManager instance;

		[SerializeField]
		private Missions missions;

		[SerializeField]
		private Achievements achievements;

		private SaveService saveService;

		[Header("Rotation")]
		[SerializeField]
		private float rotationFloor;

		private Missions.Mission currentMission;

		private MissionSave missionSave;

		private MissionIteration currentIteration;

		private bool missionProgressStarted;

		private bool hit = false;

		private bool achievement_Hit = false;

		private float mission_WholePoint = 0.0f;

		private float achievement_WholePoint = 0.0f;

		// Achievements
		IAchievementDescription[] achievementsDescriptions;

		public static MissionsAndAchievementsManager Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<MissionsAndAchievementsManager>();
					if (!instance)
					{
						Kilogger.Warn("There is no MissionsAndAchivementsManager but one script is trying to access it");
					}
				}
				return instance;
			}
		}

		private void Awake()
		{
			if (instance != null)
			{
				if (instance != this)
				{
					Destroy(gameObject);
				}
			}
			else
			{
				instance = this;
			}
		}

		public void Init()
		{
			Kilogger.Info("MISSIONMANAGER :: INIT ");
			saveService = Services.GetService<SaveService>();
			missionSave = saveService.Save.Mission;

			if (missions && missions.missions.Any(m => m.guid == missionSave.id))
			{
				currentMission = missions.missions.Find(m => m.guid == missionSave.id);
				currentIteration = saveService.Save.GetIteration(currentMission);
			}

			AchievementsSetup();
		}

		public void AchievementsSetup()
		{
			Kilogger.Info("ACHIEVEMENTS :: INIT");
			foreach (Achievements.AchievementObjective objSave in achievements.objectives)
			{
				AchievementObjectiveSave saveObj = saveService.Save.GetAchievementObjectiveSave(objSave);
				AchievementData data = new AchievementData()
				{
					save = saveObj,
					objective = objSave
				};

				SetupAchievement(data);
			}
		}

		public void UpdateAchivementsFromStore()
		{
			Kilogger.Info("ACHIEVEMENTS :: UPDATE FROM STORE");
			saveService = Services.GetService<SaveService>();

			if (DataManager.Instance.IsUserAuthenticated)
				Social.LoadAchievements(achievementsFromStore =>
				{
					List<IAchievement> achievementsFromStoreList = achievementsFromStore.ToList();

					Kilogger.Info("ACHIEVEMENTS :: RECEIVED FROM STORE");

					foreach (Achievements.AchievementObjective objSave in achievements.objectives)
					{
						AchievementObjectiveSave saveObj = saveService.Save.GetAchievementObjectiveSave(objSave);
						AchievementData data = new AchievementData()
						{
							save = saveObj,
							objective = objSave
						};

						data.UpdateFromStore(achievementsFromStoreList);
					}
				});
		}

		public void ReportAchievements()
		{
			Kilogger.Info("ACHIEVEMENTS :: REPORT ALL");
			StartCoroutine(ReportAchievementsCoroutine());
		}

		private IEnumerator ReportAchievementsCoroutine()
		{
			foreach (Achievements.AchievementObjective objSave in achievements.objectives)
			{
				AchievementObjectiveSave saveObj = saveService.Save.GetAchievementObjectiveSave(objSave);
				AchievementData data = new AchievementData()
				{
					save = saveObj,
					objective = objSave
				};

				data.ReportAchievement();

				yield return new WaitForSeconds(0.1f);
			}
		}

		private void SetupAchievement(AchievementData achievement)
		{
			if (achievement.IsCompleted)
			{
				if (!achievement.IsReported)
				{
					achievement.ReportAchievement();
				}
				return;
			}

			switch (achievement.objective.objective)
			{
				case Achievements.ObjectiveType.BestScore: SetupBestScoreAchievement(achievement); break;
				case Achievements.ObjectiveType.CollectFluffies: SetupCollectFluffiesAchievement(achievement); break;
				case Achievements.ObjectiveType.CompleteMissions: SetupCompleteMissionsAchievement(achievement); break;
				case Achievements.ObjectiveType.Deaths: SetupDeathAchievement(achievement); break;
				case Achievements.ObjectiveType.GatherGoldOneGame: SetupGatherGoldOneGameAchievement(achievement); break;
				case Achievements.ObjectiveType.HitIce: SetupHitIceAchievement(achievement); break;
				case Achievements.ObjectiveType.ObstaclesWithoutDiying: SetupHitNoDeathAchievement(achievement); break;
				case Achievements.ObjectiveType.PointWithoutHittingObstacles: SetupPerfectTubeAchievement(achievement); break;
				case Achievements.ObjectiveType.ScorePoints: SetupScorePointsAchievement(achievement); break;
				case Achievements.ObjectiveType.WinGold: SetupGatherGoldAchievement(achievement); break;
			}
		}

		public event Action<float> OnMissionProgress;
		public event Action OnMissionComplete;
		public event Action OnResetMissionProgress;

		public Missions.Mission CurrentMission => currentMission;

		public bool IsComplete
		{
			get
			{
				return missionSave.complete && !missionSave.rewarded;
			}
		}
		public float Objective
		{
			get
			{
				if (currentIteration.iteration >= currentMission.objectives.Count)
				{
					currentIteration.iteration = currentMission.objectives.Count - 1;
				}

				return currentMission.objectives[currentIteration.iteration];
			}
		}

		public float Progession
		{
			get
			{
				return missionSave.progress;
			}
		}

		public TimeSpan TimeToNextMission {
			get {
				if (saveService.Save.HasSkinAttribute(Attribute.timeBetweenMissionsDown)) {
					double timeInMinutes = Math.Min (TimeBetweenMissions.TotalMinutes, DataManager.Instance.Skins.maxTimeBetweenMissions);
					return DateTime.FromBinary (missionSave.lastRewardTime).ToUniversalTime () + TimeSpan.FromMinutes (timeInMinutes) - DateTime.UtcNow;
				}
					return DateTime.FromBinary (missionSave.lastRewardTime).ToUniversalTime () + TimeBetweenMissions - DateTime.UtcNow;
			}
		}

		public DateTime TimeForNextMission
		{
			get
			{
				if (saveService.Save.HasSkinAttribute(Attribute.timeBetweenMissionsDown))
				{
					double timeInMinutes = Math.Min (TimeBetweenMissions.TotalMinutes, DataManager.Instance.Skins.maxTimeBetweenMissions);
					return DateTime.FromBinary (missionSave.lastRewardTime).ToUniversalTime () + TimeSpan.FromMinutes (timeInMinutes);
				}
				return DateTime.FromBinary (missionSave.lastRewardTime).ToUniversalTime () + TimeBetweenMissions;
			}
		}

		public bool IsMissionActive
		{
			get
            {
                if (currentMission == null)
                    return false;

				return missionSave.active && !missionSave.complete;
			}
		}
		public bool CanUnlockNewMission
		{
			get
			{
				return !IsMissionActive && TimeToNextMission < TimeSpan.Zero;
			}
		}

		public void NewMission()
		{
			Kilogger.Info("MISSIONMANAGER :: NEW MISSION ");
			if (IsMissionActive)
			{
				Services.GetService<AnalyticsService>().SendEvent(
					new MissionEvent()
					{
						missionType = currentMission.type.ToString(),
						missionFrame = currentMission.frame.ToString(),
						missionObjective = (int)Objective,
						completed = false
					}
				);
			}


			int rand = UnityEngine.Random.Range(0, missions.missions.Count);

			// The current mission's type is avoided only while an unlocked mission of another type exists.
			bool otherTypeUnlocked = missions.missions.Any(m => (currentMission == null || m.type != currentMission.type) && m.unlockScore <= saveService.Save.BestScore);
			bool criteriaNotFilled = false;
			do
			{
				criteriaNotFilled = false;
				rand = UnityEngine.Random.Range(0, missions.missions.Count);
				if (otherTypeUnlocked && currentMission != null && currentMission.type == missions.missions[rand].type)
				{
					criteriaNotFilled = true;
				}

				if (missions.missions[rand].unlockScore > saveService.Save.BestScore)
				{
					criteriaNotFilled = true;
				}
			}
			while (criteriaNotFilled);

			Missions.Mission randomMission = missions.missions[rand];

			missionSave.id = randomMission.guid;

			currentMission = missions.missions.Find(m => m.guid == missionSave.id);
			currentIteration = saveService.Save.GetIteration(currentMission);

			missionSave.active = true;
			ResetMission();
		}

		public void ApplyChanges()
		{
			saveService.Save.SetMission(missionSave);
			saveService.Save.SetIteration(currentIteration);
		}

		private void ResetMission()
		{
			missionSave.complete = false;
			missionSave.progress = 0f;
			missionSave.rewarded = false;
			UnSetupMission();
		}

		public void SetupMission()
		{
			if (!missionSave.active)
			{
                Kilogger.Info("MISSION MANAGER :: MISSION SETUP :: NO MISSION IS IN PROGRESS");
                return;
			}
			if (missionSave.complete)
			{
                Kilogger.Info("MISSION MANAGER :: MISSION SETUP :: MISSION IS ALREADY COMPLETE");
                return;
			}

			Kilogger.Info("MISSIONMANAGER :: SETUP MISSION ");
			if (currentMission == null)
			{
				Kilogger.Error("MISSION MANAGER :: CURRENT MISSION IS NULL, MISSION MANAGER HAS NOT BEEN CORRECTLY INIT");
				return;
			}

			UnSetupMission();

			switch (currentMission.type)
			{
				case Missions.MissionType.DoPoints: SetupDoPointsMission(); break;
				case Missions.MissionType.DoDistance: SetupDoDistanceMission(); break;
				case Missions.MissionType.DoRotation: SetupDoRotationMission(); break;
				case Missions.MissionType.CollideObstacleWithoutDiying: SetupHitNoDeathMission(); break;
				case Missions.MissionType.HitIce: SetupHitIceMission(); break;
				case Missions.MissionType.GatherGold: SetupGatherGoldMission(); break;
				case Missions.MissionType.TimeOnFire: SetupTimeOnFireMisson(); break;
				case Missions.MissionType.BeOnFire: SetupBeOnFireMission(); break;
				case Missions.MissionType.PerfectTubePass: SetupPerfectTubeMission(); break;

				case Missions.MissionType.AvoidObstacle: SetupAvoidMission(ObstacleType.Obstacle); break;
				case Missions.MissionType.AvoidLaser: SetupAvoidMission(ObstacleType.Laser); break;
				case Missions.MissionType.AvoidFire: SetupAvoidMission(ObstacleType.Fire); break;
				case Missions.MissionType.AvoidSaw: SetupAvoidMission(ObstacleType.Saw); break;
				case Missions.MissionType.AvoidLava: SetupAvoidMission(ObstacleType.Lava); break;
				case Missions.MissionType.AvoidResistance: SetupAvoidMission(ObstacleType.Resistance); break;
			}

			missionProgressStarted = false;

		}

		public void StartAcknowlegdeProgression()
		{
			missionProgressStarted = true;
			missionSave.progress = Mathf.Floor(missionSave.progress);
		}

		public void UnSetupMission()
		{
			OnFireLevelInternal = null;
			OnFluffyRotationInternal = null;
			OnDistanceFallInternal = null;
			Mission_OnGameEndInternal = null;
			Mission_OnGameStartInternal = null;
			Mission_OnGatherGoldInternal = null;
			Mission_OnObstacleHitInternal = null;
			Mission_OnPerfectTubeInternal = null;
			Mission_OnPointScoredInternal = null;
			OnTimeSpendOnFireInternal = null;
			Mission_OnIceHitInternal = null;
			OnAvoidObstacleInternal = null;
		}

		public void SetMissionRewarded()
		{
			AnalyticsService serv = Services.GetService<AnalyticsService>();
			SessionEvent se = serv.SessionEvent as SessionEvent;
			se.missionsCount++;
			serv.SendEvent(
					new MissionEvent()
					{
						missionType = currentMission.type.ToString(),
						missionFrame = currentMission.frame.ToString(),
						missionObjective = (int)Objective,
						completed = true
					}
				);
			missionSave.active = false;
			missionSave.rewarded = true;
			currentIteration.iteration++;
			missionSave.lastRewardTime = DateTime.UtcNow.ToBinary();
			OnMissionCompleted();
		}

		private void MissionCompleted()
		{
			UnSetupMission();

			missionSave.complete = true;
			missionSave.rewarded = false;

			if (OnMissionComplete != null)
			{
				OnMissionComplete();
			}
		}

		public void ClearMission()
		{
			missionSave = new MissionSave();

			currentMission = null;
		}

		private void MissionProgress(float amount)
		{
			if (!missionProgressStarted)
			{
				return;
			}

			missionSave.progress += amount;

			if (OnMissionProgress != null)
			{
				OnMissionProgress(missionSave.progress);
			}

			if (Progession >= Objective)
			{
				MissionCompleted();
			}
		}

		private void ResetMissionProgress()
		{
			missionSave.progress = 0f;
			if (OnResetMissionProgress != null)
			{
				OnResetMissionProgress();
			}
		}

		private event Action Mission_OnGameStartInternal;
		private event Action Mission_OnGameEndInternal;

		private event Action Achievement_OnGameStartInternal;
		private event Action Achievement_OnGameEndInternal;
		public void OnGameStart()
		{
			if (Mission_OnGameStartInternal != null)
			{
				Mission_OnGameStartInternal();
			}

			if (Achievement_OnGameStartInternal != null)
			{
				Achievement_OnGameStartInternal();
			}
		}

		public void OnGameEnd()
		{
			if (Mission_OnGameEndInternal != null)
			{
				Mission_OnGameEndInternal();
			}

			if (Achievement_OnGameEndInternal != null)
			{
				Achievement_OnGameEndInternal();
			}
		}

		private event Action<float> Mission_OnPointScoredInternal;

		private event Action<float> Achievement_OnPointScoredInternal;

		private event Action<float> Mission_OnBestScoreInternal;

		private event Action<float> Achievement_OnBestScoreInternal;
		public void OnPointScored(float amount)
		{
			if (Mission_OnPointScoredInternal != null)
			{
				Mission_OnPointScoredInternal(amount);
			}
			if (Achievement_OnPointScoredInternal != null)
			{
				Achievement_OnPointScoredInternal(amount);
			}
		}

		public void OnBestScore(float score)
		{
			if (Mission_OnBestScoreInternal != null)
			{
				Mission_OnBestScoreInternal(score);
			}
			if (Achievement_OnBestScoreInternal != null)
			{
				Achievement_OnBestScoreInternal(score);
			}
		}

		private void SetupDoPointsMission()
		{
			Mission_OnPointScoredInternal += (amount) =>
			{
				MissionProgress(amount);
			};
			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private void SetupScorePointsAchievement(AchievementData data)
		{
			Achievement_OnPointScoredInternal += (amount) => {
				data.save.progress += amount;
				data.UpdateCompletion(false);
			};

		}

		private void SetupBestScoreAchievement(AchievementData data)
		{
			Achievement_OnBestScoreInternal += (score) => {
				data.save.progress = score;
				data.UpdateCompletion(false);
			};
		}

		private event Action<float> OnDistanceFallInternal;
		public void OnDistanceFall(float distance)
		{
			if (OnDistanceFallInternal != null)
			{
				OnDistanceFallInternal(distance);
			}
		}
		private void SetupDoDistanceMission()
		{
			OnDistanceFallInternal += (distance) =>
			{
				MissionProgress(distance);
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private event Action<float> OnFluffyRotationInternal;
		public void OnFluffyRotation(float rotation)
		{
			if (OnFluffyRotationInternal != null)
			{
				OnFluffyRotationInternal(rotation);
			}
		}

		private void SetupDoRotationMission()
		{
			OnFluffyRotationInternal += (rotation) =>
			{
				if (rotation >= rotationFloor)
				{
					MissionProgress(rotation);
				}
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
					OnFluffyRotationInternal += (rotation) =>
					{
						if (rotation < rotationFloor)
						{
							ResetMissionProgress();
						}
					};
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private event Action Mission_OnObstacleHitInternal;

		private event Action Achievement_OnObstacleHitInternal;
		public void OnObstacleHit()
		{
			if (Mission_OnObstacleHitInternal != null)
			{
				Mission_OnObstacleHitInternal();
			}
			if (Achievement_OnObstacleHitInternal != null)
			{
				Achievement_OnObstacleHitInternal();
			}
		}
		private void SetupHitNoDeathMission()
		{
			Mission_OnObstacleHitInternal += () =>
			{
				MissionProgress(1f);
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private void SetupHitNoDeathAchievement(AchievementData data)
		{
			Achievement_OnObstacleHitInternal += () => {
				data.save.progress++;
				data.UpdateCompletion(false);
			};

			Achievement_OnGameStartInternal += () => {
				data.save.progress = 0f;
			};
			Achievement_OnGameEndInternal += () => {
				data.save.progress = 0f;
			};
		}

		private event Action Mission_OnIceHitInternal;

		private event Action Achievement_OnIceHitInternal;
		public void OnHitIce()
		{
			if (Mission_OnIceHitInternal != null)
			{
				Mission_OnIceHitInternal();
			}
			if (Achievement_OnIceHitInternal != null)
			{
				Achievement_OnIceHitInternal();
			}
		}
		private void SetupHitIceMission()
		{
			Mission_OnIceHitInternal += () =>
			{
				MissionProgress(1f);
			};
			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private void SetupHitIceAchievement(AchievementData data)
		{
			Achievement_OnIceHitInternal += () => {
				data.save.progress++;
				data.UpdateCompletion(false);
			};

			Achievement_OnGameStartInternal += () => {
				data.save.progress = 0f;
			};
			Achievement_OnGameEndInternal += () => {
				data.save.progress = 0f;
			};
		}

		private event Action Mission_OnGatherGoldInternal;

		private event Action Achievement_OnGatherGoldInternal;

		private event Action<int> Achievement_OnWinGoldInternal;
		public void OnGatherGold()
		{
			if (Mission_OnGatherGoldInternal != null)
			{
				Mission_OnGatherGoldInternal();
			}
			if (Achievement_OnGatherGoldInternal != null)
			{
				Achievement_OnGatherGoldInternal();
			}
		}

		public void OnWinGold(int amount)
		{
			if (Achievement_OnWinGoldInternal != null)
			{
				Achievement_OnWinGoldInternal(amount);
			}
		}

		private void SetupGatherGoldMission()
		{
			Mission_OnGatherGoldInternal += () =>
			{
				MissionProgress(1f);
			};
			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private void SetupGatherGoldOneGameAchievement(AchievementData data)
		{
			Achievement_OnGatherGoldInternal += () => {
				data.save.progress++;
				data.UpdateCompletion(false);
			};

			Achievement_OnGameStartInternal += () => {
				data.save.progress = 0f;
			};
			Achievement_OnGameEndInternal += () => {
				data.save.progress = 0f;
			};
		}

		private void SetupGatherGoldAchievement(AchievementData data)
		{
			Achievement_OnWinGoldInternal += (amount) => {
				data.save.progress += amount;
				data.UpdateCompletion(false);
			};
		}

		private event Action<float> OnTimeSpendOnFireInternal;
		public void OnTimeSpentOnFire(float time)
		{
			if (OnTimeSpendOnFireInternal != null)
			{
				OnTimeSpendOnFireInternal(time);
			}
		}
		private void SetupTimeOnFireMisson()
		{
			OnTimeSpendOnFireInternal += (time) =>
			{
				MissionProgress(time);
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private event Action OnFireLevelInternal;
		public void OnFireLevel()
		{
			if (OnFireLevelInternal != null)
			{
				OnFireLevelInternal();
			}
		}

		private void SetupBeOnFireMission()
		{
			OnFireLevelInternal += () =>
			{
				MissionProgress(1f);
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}


		private event Action Mission_OnPerfectTubeInternal;

		private event Action Achievement_OnPerfectTubeInternal;
		private void Mission_OnPerfectTube()
		{
			if (Mission_OnPerfectTubeInternal != null)
			{
				Mission_OnPerfectTubeInternal();
			}
		}

		private void Achievement_OnPerfectTube()
		{
			if (Achievement_OnPerfectTubeInternal != null)
			{
				Achievement_OnPerfectTubeInternal();
			}
		}
		private void SetupPerfectTubeMission()
		{
			Mission_OnPerfectTubeInternal += () =>
			{
				MissionProgress(1);
			};

			Mission_OnObstacleHitInternal += () =>
			{
				hit = true;
			};

			Mission_OnPointScoredInternal += (amount) =>
			{
				mission_WholePoint += amount;
				

				if(mission_WholePoint >= 1f)
				{
					if (!hit)
					{
						Mission_OnPerfectTube();
					}
					hit = false;
					mission_WholePoint = 0f;
				}
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
					Mission_OnObstacleHitInternal += ResetMissionProgress;
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private void SetupPerfectTubeAchievement(AchievementData data)
		{
			Achievement_OnPerfectTubeInternal += () => {
				data.save.progress++;
				data.UpdateCompletion (false);
			};

			Achievement_OnObstacleHitInternal += () =>
			{
				achievement_Hit = true;
			};

			Achievement_OnPointScoredInternal += (amount) =>
			{
				achievement_WholePoint += amount;


				if (achievement_WholePoint >= 1f)
				{
					if (!achievement_Hit)
					{
						Achievement_OnPerfectTube();
					}
					achievement_Hit = false;
					achievement_WholePoint = 0f;
				}
			};
			Achievement_OnObstacleHitInternal += () => {
				data.save.progress = 0f;
			};
			Achievement_OnGameEndInternal += () => {
				data.save.progress = 0f;
			};
			Achievement_OnGameStartInternal += () => {
				data.save.progress = 0f;
			};
		}

		private event Action<ObstacleType> OnAvoidObstacleInternal;
		public void OnAvoidObstacle(ObstacleType type)
		{
			if (OnAvoidObstacleInternal != null)
			{
				OnAvoidObstacleInternal(type);
			}
		}
		private void SetupAvoidMission(ObstacleType obstacleType)
		{
			OnAvoidObstacleInternal += (obstacle) =>
			{
				if (obstacle == obstacleType)
				{
					MissionProgress(1f);
				}
			};

			switch (currentMission.frame)
			{
				case Missions.MissionFrame.InARow:
				case Missions.MissionFrame.OneGame:
					Mission_OnGameEndInternal += ResetMissionProgress;
					Mission_OnGameStartInternal += ResetMissionProgress;
					break;
				case Missions.MissionFrame.MultiGame:
					break;
			}
		}

		private event Action<int> Achievement_OnSkinCountChanged;

		public void OnWinSkin()
		{
			if (Achievement_OnSkinCountChanged != null)
				Achievement_OnSkinCountChanged(1);
		}

		public void OnRemoveSkin()
		{
			if (Achievement_OnSkinCountChanged != null)
				Achievement_OnSkinCountChanged(-1);
		}

		private void SetupCollectFluffiesAchievement(AchievementData data)
		{
			Achievement_OnSkinCountChanged += (i) => {
				data.save.progress += i;
				data.UpdateCompletion(true);
			};
		}

		private event Action Achievement_OnMissionComplete;
		public void OnMissionCompleted()
		{
			if (Achievement_OnMissionComplete != null)
				Achievement_OnMissionComplete();
		}

		private void SetupCompleteMissionsAchievement(AchievementData data)
		{
			Achievement_OnMissionComplete += () => {
				data.save.progress++;
				data.UpdateCompletion(true);
			};
		}

		private event Action<DeathType> Achievement_OnFluffyDeathInternal;
		public void OnDeath(DeathType type)
		{
			if (Achievement_OnFluffyDeathInternal != null)
				Achievement_OnFluffyDeathInternal(type);
		}

		private void SetupDeathAchievement(AchievementData data)
		{
			Achievement_OnFluffyDeathInternal += (type) =>
			{
				GlobalAchievementsObjectiveSave globalAchievements = saveService.Save.GlobalAchievementsObjectivesSave;
				if (!globalAchievements.deaths.Contains(type)) {
					globalAchievements.deaths.Add (type);
					data.save.progress = globalAchievements.deaths.Count;
					data.UpdateCompletion (true);
				}
			};
		}

		private class AchievementData
		{
			public Achievements.AchievementObjective objective;
			public AchievementObjectiveSave save;

			public bool IsCompleted
			{
				get
				{
					foreach (StepSave step in save.steps)
					{
						if (!step.completed)
							return false;
					}
					return true;
				}
			}

			public bool IsReported
			{
				get
				{
					foreach (StepSave step in save.steps)
					{
						if (!step.commited)
							return false;
					}
					return true;
				}
			}

			public void UpdateCompletion(bool forceReport)
			{
				foreach (StepSave stepSave in save.steps)
				{
					if (stepSave.commited)
						continue;
					Achievements.AchievementStep stepObjective = GetStepObjective(stepSave);
					if (stepObjective == null)
					{
						Kilogger.Warn("UNKNOWN ACHIEVEMENT STEP SAVE WAS FOUND");
						continue;
					}

					bool wasCompleted = stepSave.completed;
					if (save.progress >= stepObjective.objective)
					{
						stepSave.completed = true;
					}

					if (stepSave.completed)
					{
						if (!wasCompleted || forceReport)
							ReportStep(stepSave, stepObjective);
					}
					else
					{
						if (!stepObjective.oneShot && forceReport)
							ReportStep(stepSave, stepObjective);
					}
				}
			}

			private void ReportStep(StepSave stepSave, Achievements.AchievementStep stepObjective)
			{
				Kilogger.Debug("ACHIEVEMENTS MANAGER :: REPORTING STEP " + stepObjective.name + " AT " + save.progress);
				if (!DataManager.Instance.IsUserAuthenticated)
				{
					Kilogger.Debug("ACHIEVEMENT MANAGER :: CANNOT REPORT STEP OF UNAUTHENTICATED USER");
					return;
				}

				if (stepSave.commited)
				{
					Kilogger.Debug("ACHIEVEMENTS MANAGER :: TRYING TO REPORT ALREADY COMMITED STEP");
					return;
				}

				if (stepSave.LastReported == save.progress)
				{
					Kilogger.Debug("ACHIEVEMENTS MANAGEr :: NOT REPORTING BECAUSE NO PROGRESS");
					return;
				}

				stepSave.LastReported = save.progress;

				float globalPercentiles = Mathf.Clamp(save.progress / stepObjective.objective * 100f, 0, 100);

				if (globalPercentiles < 1)
				{
					Kilogger.Debug("ACHIEVEMENTS MANAGER :: NOT REPORTING SUCCES AT LESS THAN 1 PERCENT");
					return;
				}

				Social.ReportProgress(stepObjective.achievementId, globalPercentiles, success =>
				{
					if (success)
					{
						if (stepSave.completed)
						{
							Services.GetService<AnalyticsService>().SendEvent(
								new AchievementEvent()
								{
									achievement = stepObjective.name
								}
							);
							stepSave.commited = true;
						}
					}
					else
					{
						Kilogger.Debug("ACHIEVEMENTS MANAGER :: ERROR WHEN UPDATING ACHIEVEMENT " + stepObjective.name);
						// Nothing was reported, so the same progress is sent again next time.
						stepSave.LastReported = 0f;
					}
				});
			}

			public void ReportAchievement()
			{
				Kilogger.Debug("ACHIEVEMENTS MANAGER :: REPORTING ACHIEVEMENT " + objective.name);

				UpdateCompletion(true);
			}

			private Achievements.AchievementStep GetStepObjective(StepSave stepSave)
			{
				if (objective.steps.Any(so => so.achievementId == stepSave.id))
				{
					return objective.steps.Find(so => so.achievementId == stepSave.id);
				}
				return null;
			}

			public void UpdateFromStore(List<IAchievement> achievementsFromStore)
			{
				foreach (StepSave stepSave in save.steps)
				{
					Kilogger.Debug("ACHIVEMENTS :: UPDATING FROM STORE " + stepSave.name);
					IAchievement storeAchievement = achievementsFromStore.Find(a => a.id == stepSave.id);
					if(storeAchievement == null)
					{
						Kilogger.Error("ACHIEVEMENTS :: COULD NOT FIND " + stepSave.name + " IN STORE");
						continue;
					}

					Achievements.AchievementStep stepObjective = GetStepObjective(stepSave);
					if(stepObjective == null)
					{
						Kilogger.Error("ACHIVEMENETS :: COULD NOT FIND " + stepSave.name + " IN OBJECTIVES");
						continue;
					}

					if (storeAchievement.completed)
					{
						Kilogger.Debug("ACHIEVEMENTS :: DROPPING " + stepObjective.name + ", ALREADY COMPLETED");
						stepSave.commited = true;
						stepSave.completed = true;
						continue;
					}

					if (stepObjective.oneShot)
					{
						if (stepSave.completed && !stepSave.commited)
						{
							Kilogger.Debug("ACHIEVEMENTS :: "+ stepObjective.name + " WAS COMPLETED BUT NOT COMMITED, RESENDING");
							ReportStep(stepSave, stepObjective);
						}
						else
						{
							Kilogger.Debug("ACHIEVEMENTS :: RESET FROM STORE " + stepObjective.name);
							stepSave.commited = false;
							stepSave.completed = false;
							save.progress = 0;
						}
					}
					else
					{
						stepSave.commited = false;

						float percentages = Mathf.Clamp(save.progress / stepObjective.objective * 100f, 0, 100);

						if (percentages < storeAchievement.percentCompleted)
						{
							int currentProg = Mathf.RoundToInt((float)storeAchievement.percentCompleted * 0.01f * stepObjective.objective);
							Kilogger.Debug("ACHIEVEMENTS :: UPDATING " + stepObjective.name + " AS IT IS MORE ADVANCED THAN SAVE : "+save.progress+" IN SAVE AND "+currentProg+" IN STORE ACHIEVEMNTS ("+storeAchievement.percentCompleted + "%)");
							save.progress = currentProg;
							continue;
						}

						if (save.progress >= stepObjective.objective)
						{
							Kilogger.Debug("ACHIEVEMENTS :: MARKING " + stepObjective.name + " COMPLETED");
							stepSave.completed = true;
						}
						ReportStep(stepSave, stepObjective);
					}
				}
			}
		}
		#region gameCenter
		public void RetrieveAchievements()
		{
			Social.LoadAchievementDescriptions(RetrieveAchievementsCallback);
		}

		private void RetrieveAchievementsCallback(IAchievementDescription[] descriptions)
		{
			achievementsDescriptions = descriptions;
		}

		private string GetAchievementName(string id)
		{
			foreach (var description in achievementsDescriptions)
			{
				if(description.id == id){
					return description.title;
				}
			}
			return "achievement name not found";
		}

		#endregion
	}
}
