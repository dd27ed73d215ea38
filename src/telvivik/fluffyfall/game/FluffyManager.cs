/*
 * Switches the fluffy between an Idle state, which runs the idle controller, and a Controlled
 * state, which runs the game controller. Entering Controlled resets the transform, stays kinematic
 * for three physics steps and then subscribes to controller events. Obstacle events start an
 * appearance animation whose callback calls Death, which plays the sound and raises OnFluffyDeath;
 * all but Ice also switch to Idle. While controlled, each frame's displacement is split into
 * vertical and horizontal parts.
 */
using System.Collections;

using UnityEngine;
using quarefen.core;

namespace telvivik.fluffyfall.game { 
	public class FluffyManager : StateMachine<FluffyState> {
		private FluffyGameController gameController;
		private FluffyIdleController idleController;
		private FluffyAppearanceController appearance;
		private Vector3 lastPos;
		public FluffyAppearanceController Appearance => appearance;

		/// <summary>
		/// For example, a move of (1, -3, 0) gives FallDeltaPosition (0, -3, 0) and
		/// HorizontalDeltaPosition (1, 0, 0); all three are zeroed on entering Idle.
		/// </summary>
		public Vector3 DeltaPosition { get; private set; }
		public Vector3 FallDeltaPosition { get; private set; }
		public Vector3 HorizontalDeltaPosition { get; private set; }

		public bool HasMoved {
			get {
				return gameController.HasMoved;
			}
		}

		public event System.Action<ObstacleType> OnFluffyDeath;
		public event System.Action OnIceCollision;

		#region Unity Events

		private void Awake() {
			gameController = GetComponentInChildren<FluffyGameController>();
			idleController = GetComponentInChildren<FluffyIdleController>();
			appearance = GetComponent<FluffyAppearanceController>();
			// Both controllers start disabled so that only the active state turns one on.
			idleController.enabled = false;
			gameController.enabled = false;
		}

		#endregion

		#region Idle

		public void SetIdle() {
			SetState(FluffyState.Idle);
		}

		private void Idle_EnterState() {
			FallDeltaPosition = Vector3.zero;
			DeltaPosition = Vector3.zero;
			HorizontalDeltaPosition = Vector3.zero;
			
			lastPos = transform.position;
			idleController.enabled = true;
		}

		private void Idle_ExitState() {
			idleController.enabled = false;
		}

		#endregion

		#region Controlled

		/// <summary>
		/// Enabling the controller queues its physics reset. The body stays kinematic for three
		/// fixed steps so the reset lands before it moves, and events raised during those steps are
		/// not yet handled.
		/// </summary>
		private IEnumerator Controlled_EnterState() {
			var body = GetComponent<Rigidbody>();
			body.isKinematic = true;

			ResetPosition();

			appearance.ResetEffects();
			appearance.ResetFace();
			gameController.enabled = true;

			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			body.isKinematic = false;

			gameController.OnCollideObstacle += OnControllerCollideObstacle;
			// Subscribed on each entry and removed in Controlled_ExitState, so handlers never
			// stack.
			gameController.OnHitObstacle += OnControllerHitObstacle;
		}

		private void ResetPosition() {
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			lastPos = transform.position;
			gameController.Init();
		}

		public void UnPauseControl() {
			gameController.Init();
		}

		public void SetFallSpeed(float v) {
			gameController.fallSpeed = v;
		}

		#region Handle Controller Events

		/// <summary>
		/// Death waits for each animation callback. Laser, Saw and Obstacle call StopFluffy first
		/// so Idle freezes the body, while Fire and Lava only slow it with drag. Ice keeps control.
		/// </summary>
		private void OnControllerCollideObstacle(ObstacleType obstacleType) {
			switch (obstacleType) {
				case ObstacleType.Fire:
					appearance.Burn(() => {
						Death(obstacleType);
					});
					SetState(FluffyState.Idle);
					break;
				case ObstacleType.Laser:
					appearance.Laserized(() => {
						Death(obstacleType);
					});
					idleController.StopFluffy();
					SetState(FluffyState.Idle);
					break;
				case ObstacleType.Saw:
					appearance.Sawed(() => {
						Death(obstacleType);
					});
					idleController.StopFluffy();
					SetState(FluffyState.Idle);
					break;
				case ObstacleType.Ice:
					appearance.FrozenHit();
					OnIceCollision?.Invoke();
					break;
				case ObstacleType.Lava:
					appearance.Burn(() => {
						Death(obstacleType);
					});
					SetState(FluffyState.Idle);
					break;
				case ObstacleType.Obstacle:
					appearance.Death(() => {
						Death(obstacleType);
					});
					idleController.StopFluffy();
					SetState(FluffyState.Idle);
					break;
			}
		}

		private void Death(ObstacleType obstacleType) {
			gameController.DeathSound();
			OnFluffyDeath?.Invoke(obstacleType);
		}

		private void OnControllerHitObstacle() {
			appearance.Hit();
		}

		private void Controlled_Update() {
			// Measured per rendered frame from the position stored at the previous frame or at
			// reset.
			DeltaPosition = transform.position - lastPos;
			FallDeltaPosition = Vector3.Project(DeltaPosition, Vector3.up);
			HorizontalDeltaPosition = Vector3.ProjectOnPlane(DeltaPosition, Vector3.up);
			lastPos = transform.position;
		}

		#endregion

		/// <summary>
		/// Disabling the controller also runs its OnDisable, which detaches the bone handlers.
		/// </summary>
		private void Controlled_ExitState() {
			gameController.enabled = false;
			gameController.OnCollideObstacle -= OnControllerCollideObstacle;
			gameController.OnHitObstacle -= OnControllerHitObstacle;
		}

		public void SetControlled() {
			SetState(FluffyState.Controlled);
		}

		#endregion

		public void ResetPhysics() {
			gameController.ResetPhysics();
		}
	}
}
