/*
 * Raises a fire level through an ordered list of score steps as the score grows, and updates the
 * flames, the screen effect and the UI at each new step. On enable it subscribes to game events:
 * game init and a lost game return to step 0, while pause and resume pass through to the flames
 * and the screen effect. Challenge mode stops the progression and forces the step named Purple.
 * The manager is a scene singleton that is found on first access.
 */
using System.Linq;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.ui;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
	public class ScoreStepsManager : MonoBehaviour
	{
		private static ScoreStepsManager instance;

		private int currentStepIndex;

		[SerializeField] private ScoreSteps scoreSteps;

		[SerializeField] private AmbianceFlammesManager fireManager;

		public static ScoreStepsManager Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<ScoreStepsManager>();
					if (!instance) Kilogger.Warn("There is no ScoreStepsManager but one script is trying to access it");
				}
				return instance;
			}
		}

		void Awake()
		{
			if (instance != null)
			{
				// Destroy(this) removes only this duplicate component and leaves its GameObject.
				if (instance != this) Destroy(this);
			}
			else instance = this;
		}

		void OnEnable()
		{
			GameManager.Instance.OnScoreChanged += OnScoreChanged;
			GameManager.Instance.OnGameInit += ResetScore;
			GameManager.Instance.OnGamePaused += PauseScoreUpdate;
			GameManager.Instance.OnGameResumed += ResumeScoreUpdate;
			GameManager.Instance.OnGameLostEvent += EndScoreUpdate;
		}

		private bool enabledForThisGame;

		public void ResetScore()
		{
			enabledForThisGame = true;
			currentStepIndex = 0;
			fireManager.StopFlammes(scoreSteps.steps[0]);
			UIManager.Instance.GameUI.ScreenEffectManager.Set(scoreSteps.steps[0]);
		}

		public void SetChallengeStep()
		{
			enabledForThisGame = false;
			var challengeStep = scoreSteps.steps.Find(s => s.name == "Purple");
			UIManager.Instance.GameUI.ScreenEffectManager.Set(challengeStep);
			fireManager.SetFlammesColor(challengeStep);
		}

		void OnScoreChanged(float newScore)
		{
			if (enabledForThisGame == false) return;
			var currentStep = scoreSteps.steps[currentStepIndex];
			// Each score change moves at most one step. With thresholds 100 and 300, a score of
			// 350 moves from step 0 to step 1, and only the next change checks 300. Past the last
			// entry the index is put back, so it stays on the last step.
			if (newScore >= currentStep.step)
			{
				currentStepIndex++;
				if (currentStepIndex < scoreSteps.steps.Count)
				{
					MissionsAndAchievementsManager.Instance.OnFireLevel();
					UpdateStep(currentStep.step, scoreSteps.steps[currentStepIndex]);
				}
				else
				{
					currentStepIndex--;
				}
			}
		}

		void Update()
		{
			// Any step above the first counts as time on fire for missions.
			if (currentStepIndex > 0)
				MissionsAndAchievementsManager.Instance.OnTimeSpentOnFire(Time.deltaTime);
		}

		void UpdateStep(int oldStepScore, ScoreSteps.ScoreStep stepData)
		{
			fireManager.SetFlammesColor(stepData);
			UIManager.Instance.GameUI.ScreenEffectManager.Set(stepData);
			UIManager.Instance.GameUI.FireManager.ShowScoreFlammesDisplay(oldStepScore, stepData);
		}

		public void PauseScoreUpdate()
		{
			fireManager.PauseFlammes(scoreSteps.steps[0]);
			UIManager.Instance.GameUI.ScreenEffectManager.Pause(scoreSteps.steps[0]);
		}

		public void ResumeScoreUpdate()
		{
			fireManager.ResumeFlammes();
			UIManager.Instance.GameUI.ScreenEffectManager.Resume();
		}

		public void EndScoreUpdate()
		{
			currentStepIndex = 0;
			fireManager.StopFlammes(1f, scoreSteps.steps[0]);
			UIManager.Instance.GameUI.ScreenEffectManager.Set(scoreSteps.steps[0]);
		}
	}
}
