/*
 * Turns pointer drags into the falling fluffy's motion and reports what it runs into. Update
 * accumulates the scaled pointer movement since the last physics step into a capped velocity.
 * FixedUpdate then applies any pending physics reset, writes that velocity plus a constant fall
 * onto the body, pushes each bone, raycasts below, checks the tube radius and adds a noise spin.
 * The inputConsumed flag links the two loops: each physics step marks the input as used, and the
 * next Update starts a fresh sum. Contacts found by the raycast, bone colliders, triggers and the
 * tube edge are all raised through OnCollideObstacle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using quarefen.tools.editortools;

using telvivik.fluffyfall.data;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.skins;

using DG.Tweening;
using quarefen.core;
using telvivik.fluffyfall.services.save;

using Attribute = telvivik.fluffyfall.skins.Attribute;

namespace telvivik.fluffyfall.game {
	public class FluffyGameController : MonoBehaviour {
		#region Cache

		/// <summary>
		/// Horizontal radius, measured in local x and z from the parent origin, at or beyond which
		/// every physics step reports an Obstacle collision.
		/// </summary>
		private static float TUBE_RANGE = 15;

		/// <summary>
		/// Outcome of the downward raycast; NONE is also what lets a bone contact play hit feedback
		/// in OnBoneCollided.
		/// </summary>
		private enum CollisionObstacleResult {
			SAW,
			OBSTACLE,
			NONE
		}

		/// <summary>
		/// Can fire several times in one physics step, since the raycast, bone contacts, triggers,
		/// the tube edge and the fragile skin each raise it on their own.
		/// </summary>
		public event System.Action<ObstacleType> OnCollideObstacle;
		/// <summary>
		/// Raised at most once per coolDownTime window, only for bone contacts while the raycast
		/// finds no Obstacle or Saw below.
		/// </summary>
		public event System.Action OnHitObstacle;

		private FluffyAppearanceController appearance;
		private Rigidbody fluffyRgbd;

		private Quaternion lastRotation;

		/// <summary>
		/// Pointer positions are divided by Screen.height so that x and z share one scale. For
		/// example, on a 1080-pixel-high screen, pixel (540, 1080) becomes (0.5, 0, 1).
		/// </summary>
		private Vector3 lastMousePos;
		private Vector3 mousePos;

		/// <summary>
		/// Vertical speed written each physics step is -fallSpeed * 0.02, so 500 gives a downward
		/// velocity of 10.
		/// </summary>
		[HideInInspector]
		public float fallSpeed;

		// Controls

		#region ClassicControls

		[SerializeField]
		private bool smoothMouse;
		private Vector3 randomDirection = Vector3.zero;
		/// <summary>
		/// Re-rolled on each enable so the Perlin spin in AutomaticRotateFluffy differs between
		/// runs.
		/// </summary>
		private float randomStart = 0;

		[Space]
		[SerializeField]
		private bool smoothWithDamp = false;

		[ActivatedBy("smoothWithDamp"), Range(0, 0.1f), SerializeField]
		private float velocitySmoothTime;

		[Space]
		[SerializeField]
		private bool smoothWithLerp;

		/// <summary>
		/// Used as a per-frame Lerp factor of Time.fixedDeltaTime * mouseSmoothTime. For example,
		/// 0.02 * 20 closes 40% of the remaining gap per frame.
		/// </summary>
		[ActivatedBy("smoothWithLerp"), Range(0, 40), SerializeField]
		private float mouseSmoothTime;

		/// <summary>
		/// Used as the drag target instead of mousePos only when smoothMouse is set.
		/// </summary>
		private Vector3 smoothedMousePos;
		private Vector3 smoothedMousePosVelocity;

		[Header("Controls")]
		[Space]
		[SerializeField, Range(0, 10)]
		private float sensivity = 1;

		#endregion ClassicControls

		// Physics

		#region Physics

		[Header("Physics")]
		[Space]
		private Vector3 computedDelta;
		/// <summary>
		/// Accumulated delta divided by the time since the last physics step, capped at magnitude
		/// 200.
		/// </summary>
		private Vector3 mouseVelocity;
		/// <summary>
		/// bounceVelocity is set on a bouncing-skin hit and decays toward zero every physics step.
		/// </summary>
		private Vector3 acceleration, bounceVelocity;

		[SerializeField, Range(0, 3)]
		private float collisionDistance;

		/// <summary>
		/// Each bone needs a BoneColliderHandler, since OnEnable and OnDisable subscribe through it
		/// without a null check.
		/// </summary>
		[SerializeField]
		private List<Rigidbody> bones;

		/// <summary>
		/// Cleared and refilled in Awake, index-aligned with bones, so any serialized content is
		/// replaced.
		/// </summary>
		public List<Vector3> bonesInitialRotation;

		#endregion Physics

		// Fx

		#region Fx

		[SerializeField]
		private ParticleSystem collisionFxTemplate;

		/// <summary>
		/// Created lazily by Init and reused; PopHitParticle needs Init to have run first.
		/// </summary>
		private ParticleSystem collisionFxInstance;
		private AudioSource collisionAudio;
		/// <summary>
		/// Cooldown gate for hit feedback, closed on a hit and reopened by resetTriggerCollision.
		/// </summary>
		private bool canTriggerCollision = true;

		/// <summary>
		/// Scales the pointer velocity applied to each bone as acceleration every physics step.
		/// </summary>
		[Header("Force propagation")]
		[Space]
		[SerializeField, Range(0, 100)]
		private float boneVelAttenuation = .5f;

		/// <summary>
		/// Seconds before another bone contact can play hit sound, particles and OnHitObstacle
		/// again.
		/// </summary>
		[Header("Collsision Fx")]
		[Space]
		[SerializeField]
		private float coolDownTime = .25f;

		[SerializeField]
		private ParticleSystem coinFX;

		[SerializeField]
		private AudioSource coinAudio;

		#endregion Fx

		#region Sound

		[Header("Sound")]
		[Space]
		private AudioSource fluffySource;

		[SerializeField]
		private List<AudioClip> fluffyHitSounds;

		[SerializeField]
		private List<AudioClip> fluffyDeathSounds;

		#endregion Sound

		// ControlMode

		#region Gyro

		[Header("Gyro")]
		[SerializeField]
		private float InitialPitch = 0;

		[SerializeField]
		private AnimationCurve accelerometerSensitivity;

		[SerializeField]
		private Transform PhoneOrientationHandler;

		[SerializeField]
		private Transform PhoneOrientationFilterHandler;

		/// <summary>
		/// Set on enable or by ResetPhysics and applied at the start of the next FixedUpdate, so
		/// the reset happens inside the physics loop.
		/// </summary>
		private bool resetPhysics;
		private services.save.SaveService saveService;

		/// <summary>
		/// Decided on each press: a press that starts over UI never steers, even after the pointer
		/// leaves the UI.
		/// </summary>
		private bool canControl;
		private float timeSinceConsumed;
		/// <summary>
		/// Handshake with FixedUpdate: when several physics steps run between two Updates, the
		/// later steps reuse the same mouseVelocity.
		/// </summary>
		private bool inputConsumed;
		#endregion Gyro

		#endregion Cache

		#region Property

		/// <summary>
		/// False on each enable until a press outside UI; it gates the noise spin and is read by
		/// FluffyManager.
		/// </summary>
		public bool HasMoved { get; private set; }

		#endregion Property

		#region MonoBehaviour

		private void Awake() {
			fluffyRgbd = GetComponent<Rigidbody>();
			fluffySource = GetComponent<AudioSource>();

			appearance = GetComponent<FluffyAppearanceController>();
			saveService = Services.GetService<SaveService>();

			bonesInitialRotation.Clear();

			foreach (var bone in bones) {
				bonesInitialRotation.Add(bone.gameObject.transform.localEulerAngles);
			}
		}

		/// <summary>
		/// Guarded so repeated calls from FluffyManager create the fx instance only once.
		/// </summary>
		public void Init() {
			if (!collisionFxInstance) {
				collisionFxInstance = Instantiate(collisionFxTemplate);
				collisionFxInstance.Stop();

				collisionAudio = collisionFxInstance.GetComponent<AudioSource>();
				collisionAudio.Stop();
			}
		}

		#region Enable/Disable

		private void OnEnable() {
			HasMoved = false;
			lastRotation = transform.rotation;

			// instantly reset bone to current position the the fluffy's rigidbody
			// to avoid physics issues
			resetPhysics = true;

			// Balanced by the same loop in OnDisable, so handlers are not added twice across
			// enable cycles.
			BoneColliderHandler bch = null;
			foreach (var bone in bones) {
				bch = bone.GetComponent<BoneColliderHandler>();
				bch.OnBoneCollided += OnBoneCollided;
			}

			randomStart = Random.Range(0, 10000);
		}

		public void ResetPhysics() {
			resetPhysics = true;
		}

		private void InternalResetPhysics() {
			resetPhysics = false;
			fluffyRgbd.drag = 0F;
			fluffyRgbd.velocity = Vector3.zero;
			fluffyRgbd.angularVelocity = Vector3.zero;
			fluffyRgbd.ResetInertiaTensor();

			// Re-seeds the pointer baseline at its current position so the first delta after a
			// reset is zero rather than a jump.
			lastMousePos = new Vector3(Input.mousePosition.x, 0, Input.mousePosition.y) / Screen.height;
			smoothedMousePos = lastMousePos;

			int idx = 0;

			foreach (var bone in bones) {
				bone.drag = 0.05F;
				bone.transform.localPosition = Vector3.zero;
				// idx follows the same bone order Awake used to record the rotations.
				bone.transform.localEulerAngles = bonesInitialRotation[idx];
				bone.velocity = Vector3.zero;
				bone.angularVelocity = Vector3.zero;
				bone.ResetInertiaTensor();
				++idx;
			}
		}

		public void OnDisable() {
			BoneColliderHandler bch = null;
			foreach (var bone in bones) {
				bch = bone.GetComponent<BoneColliderHandler>();
				bch.OnBoneCollided -= OnBoneCollided;
			}
		}

		#endregion Enable/Disable

		private void PlayHitSound() {
			// Needs at least one clip; Random.Range with ints excludes the upper bound, so every
			// index is valid.
			int rnd = Random.Range(0, fluffyHitSounds.Count);
			fluffySource.clip = fluffyHitSounds[rnd];
			fluffySource.Play();
		}

		public void DeathSound() {
			int rnd = Random.Range(0, fluffyDeathSounds.Count);
			fluffySource.clip = fluffyDeathSounds[rnd];
			fluffySource.Play();
		}

		#region Unity Events

		/// <summary>
		/// Control input is read before rotation is sampled, and both run per rendered frame, not
		/// per physics step.
		/// </summary>
		private void Update() {
			UpdateClassicControls();

			UpdateRotation();
		}

		private void UpdateRotation() {
			// Angle change since last frame feeds rotation missions; lastRotation is taken on
			// enable, so the first frame counts no turn.
			float deltaAngle = Quaternion.Angle(transform.rotation, lastRotation);
			MissionsAndAchievementsManager.Instance.OnFluffyRotation(Mathf.Abs(deltaAngle));
			lastRotation = transform.rotation;
		}

		#endregion Unity Events

		/// <summary>
		/// Order matters: the reset runs before the move so the move acts on zeroed bodies, and the
		/// move marks input consumed before the collision checks.
		/// </summary>
		private void FixedUpdate() {
			if (resetPhysics) {
				InternalResetPhysics();
			}
			MoveFluffyWithClassicControls();
			CheckRaycastCollisions();
			CheckFluffyIsInTubeRange();
			AutomaticRotateFluffy();
		}

		private void AutomaticRotateFluffy() {
			// rotate slightly the fluffy even if it didn't play yet
			if (HasMoved) {
				// Noise is sampled along fall height, so the spin changes smoothly as the fluffy
				// drops. Each component lies roughly in [-0.5, 0.5] before the factor of 6.
				float time = randomStart + transform.position.y;
				randomDirection = new Vector3(
					Mathf.PerlinNoise(time / 50, (time + 100) / 50) - .5f,
					Mathf.PerlinNoise((time + 200) / 50, (time + 300) / 50) - .5f,
					Mathf.PerlinNoise((time + 400) / 50, (time + 500) / 50) - .5f
				);
				fluffyRgbd.AddRelativeTorque(randomDirection * 6);
			}
		}

		private void UpdateClassicControls() {
			if (Input.GetMouseButtonDown(0)) {
				if (IsPointerOverUIObject()) {
					canControl = false;
				} else {
					canControl = true;

					HasMoved = true;
					// Resyncs the baseline on press so the jump from the last release position
					// does not count as a drag.
					lastMousePos = new Vector3(Input.mousePosition.x, 0, Input.mousePosition.y) / Screen.height;					
					smoothedMousePos = lastMousePos;
				}
			}
			if (Input.GetMouseButton(0) && canControl) {
				// here we get pos in pixels so we divide by screen dimensions to
				// normalize it
				mousePos = new Vector3(Input.mousePosition.x, 0, Input.mousePosition.y) / Screen.height;

				// mousePos is the target, smoothedMousePos is the value used for the physics
				// modifying this will result in the drift
				if (smoothWithLerp) {
					smoothedMousePos = Vector3.Lerp(
						smoothedMousePos,
						mousePos,
						Time.fixedDeltaTime * mouseSmoothTime
					);
				}
				if (smoothWithDamp) {
					smoothedMousePos = Vector3.SmoothDamp(
							smoothedMousePos,
							mousePos,
							ref smoothedMousePosVelocity,
							velocitySmoothTime
						);
				}
			}

			// The previous physics step has used the sum, so accumulation restarts from this
			// frame.
			if (inputConsumed) {
				inputConsumed = false;
				computedDelta = Vector3.zero;
				mouseVelocity = Vector3.zero;
				timeSinceConsumed = 0;
			}

			// mousePos only changes while a valid press is held, so after release the delta is
			// zero and the velocity drops to zero.
			var cTarget = smoothMouse ? smoothedMousePos : mousePos;
			Vector3 target = cTarget - lastMousePos;

			if (appearance.Skin.HasAttribute(Attribute.drunk)) {
				target *= -1;
			}

			lastMousePos = cTarget;
			// For example, with sensivity 1, a move of 0.01 screen heights becomes 0.5; over one
			// 60 fps frame (about 0.0167 s) that gives a velocity near 30.
			target *= sensivity * 50;
			computedDelta += target;
			timeSinceConsumed += Time.deltaTime;

			// Delta over the time since the last physics step gives a speed, capped at 200 to
			// avoid launches after hitches or long frames.
			mouseVelocity = computedDelta / timeSinceConsumed;
			mouseVelocity = Vector3.ClampMagnitude(mouseVelocity, 200F);
		}

		private void MoveFluffyWithClassicControls() {
			// Set before the NaN check so the next Update always restarts accumulation.
			inputConsumed = true;

			if (float.IsNaN(mouseVelocity.x) ||
				float.IsNaN(mouseVelocity.y) ||
				float.IsNaN(mouseVelocity.z)) {
				return;
			}

			// With a 0.02 s step, the factor 0.2 keeps 80% of the bounce per step.
			bounceVelocity = Vector3.Lerp(bounceVelocity, Vector3.zero, Time.fixedDeltaTime * 10);
			// Velocity is overwritten each step, so horizontal motion follows the pointer speed
			// directly and the fall rate stays constant.
			fluffyRgbd.velocity = new Vector3(mouseVelocity.x, -fallSpeed * .02F, mouseVelocity.z);

			if (appearance.Skin.HasAttribute(Attribute.bouncing)) {
				fluffyRgbd.velocity += bounceVelocity;
			}

			foreach (var b in bones) {
				// Bones receive a scaled share of the same velocity as acceleration, so they trail
				// the body.
				b.AddForce(mouseVelocity * Time.fixedDeltaTime * boneVelAttenuation, ForceMode.Acceleration);
			}
		}

		private void UpdateGyroControls() {
			PhoneOrientationHandler.rotation = GyroToUnity(Input.gyro.attitude);

			Vector3 vNorth = Vector3.ProjectOnPlane(PhoneOrientationHandler.transform.forward, Vector3.up);
			float yaw = Vector3.Angle(vNorth, Vector3.forward);
			if (vNorth.x < 0) yaw = -yaw;
			PhoneOrientationFilterHandler.transform.rotation = Quaternion.Euler(0, yaw, 0);

			Vector3 vUp = Vector3.ProjectOnPlane(PhoneOrientationHandler.transform.up, PhoneOrientationFilterHandler.transform.right);
			Vector3 vUp2 = Vector3.ProjectOnPlane(PhoneOrientationHandler.transform.up, PhoneOrientationFilterHandler.transform.forward);
			float pitch = Vector3.Angle(vUp, PhoneOrientationFilterHandler.transform.up);
			float pitch2 = Vector3.Angle(vUp2, PhoneOrientationFilterHandler.transform.up);
			pitch *= vUp.magnitude;
			pitch2 *= vUp2.magnitude;
			if (Vector3.Dot(vUp, PhoneOrientationFilterHandler.transform.forward) > 0) {
				pitch = -pitch;
			}
			if (Vector3.Dot(vUp2, PhoneOrientationFilterHandler.transform.right) < 0) {
				pitch2 = -pitch2;
			}

			pitch2 -= InitialPitch;

			HasMoved = true;

			mousePos = new Vector3(pitch / 90, 0, pitch2 / 90);
		}

		private void MoveFluffyWithGyroControls() {
			Vector3 nextPos = new Vector3(mousePos.x * accelerometerSensitivity.Evaluate(mousePos.x),
					transform.localPosition.y, mousePos.z * accelerometerSensitivity.Evaluate(mousePos.z));

			Vector3 targetPos = Vector3.down * fallSpeed * Time.fixedDeltaTime;
			Vector3 currentVelocity = targetPos;
			Vector3.SmoothDamp(transform.localPosition, nextPos, ref currentVelocity, 0.05f);

			fluffyRgbd.velocity = new Vector3(currentVelocity.x, targetPos.y, currentVelocity.z);
		}

		private float ComputeInitialPitch() {
			Input.gyro.enabled = true;
			PhoneOrientationHandler.rotation = GyroToUnity(Input.gyro.attitude);

			Vector3 vNorth = Vector3.ProjectOnPlane(PhoneOrientationHandler.transform.forward, Vector3.up);
			float yaw = Vector3.Angle(vNorth, Vector3.forward);
			if (vNorth.x < 0) yaw = -yaw;
			PhoneOrientationFilterHandler.transform.rotation = Quaternion.Euler(0, yaw, 0);

			Vector3 vUp2 = Vector3.ProjectOnPlane(PhoneOrientationHandler.transform.up, PhoneOrientationFilterHandler.transform.forward);

			float pitch2 = Vector3.Angle(vUp2, PhoneOrientationFilterHandler.transform.up);

			pitch2 *= vUp2.magnitude;

			if (Vector3.Dot(vUp2, PhoneOrientationFilterHandler.transform.right) < 0) {
				pitch2 = -pitch2;
			}

			return pitch2;
		}

		private static Quaternion GyroToUnity(Quaternion q) {
			return new Quaternion(q.y, q.z, -q.x, -q.w);
		}

		public void CollectGold() {
			// Stopping before Play restarts the sound and particles even when they are already
			// playing.
			coinAudio.Stop();
			coinAudio.Play();
			coinFX.Stop();
			coinFX.Play();
		}

		private void CheckRaycastCollisions() {
			CollisionObstacleResult obstacle = TestObstacleCollision();
			if (obstacle == CollisionObstacleResult.OBSTACLE) {
				OnCollideObstacle?.Invoke(ObstacleType.Obstacle);
			} else if (obstacle == CollisionObstacleResult.SAW) {
				OnCollideObstacle?.Invoke(ObstacleType.Saw);
			}
		}

		private CollisionObstacleResult TestObstacleCollision() {
			// Only the first hit within collisionDistance straight below the centre counts; its
			// tag must match the enum name.
			if (Physics.Raycast(new Ray(transform.position, Vector3.down), out RaycastHit hit, collisionDistance)) {
				if (hit.collider.CompareTag(ObstacleType.Obstacle.ToString())) {
					return CollisionObstacleResult.OBSTACLE;
				}
				if (hit.collider.CompareTag(ObstacleType.Saw.ToString())) {
					return CollisionObstacleResult.SAW;
				}
			}
			return CollisionObstacleResult.NONE;
		}

		/// <summary>
		/// Maps the tag of a bone contact to an obstacle. Resistance is reported as Lava, and Fire
		/// is reported as Lava only when the saved skin lacks lavaResistant, without the hit
		/// particle. A fragile skin also reports Obstacle on any contact, even one already
		/// reported.
		/// </summary>
		private void OnBoneCollided(Collision collision) {
			bool popHit = true;
			ObstacleType? obstacle = default;
			if (collision.gameObject.CompareTag(ObstacleType.Ice.ToString())) {
				obstacle = ObstacleType.Ice;

			} else if (collision.gameObject.CompareTag(ObstacleType.Saw.ToString())) {
				obstacle = ObstacleType.Saw;

			} else if (collision.gameObject.CompareTag(ObstacleType.Resistance.ToString())) {
				obstacle = ObstacleType.Lava;

			} else if (collision.gameObject.CompareTag(
					ObstacleType.Fire.ToString()
				) && !saveService.Save.Skin.HasAttribute(Attribute.lavaResistant)) {
					obstacle = ObstacleType.Lava;
					popHit = false;
			}

			if (obstacle != null) {
				OnCollideObstacle?.Invoke(obstacle.Value);
			}

			if (appearance.Skin.HasAttribute(Attribute.fragile)) {
				OnCollideObstacle?.Invoke(ObstacleType.Obstacle);
			}

			if (canTriggerCollision && TestObstacleCollision() == CollisionObstacleResult.NONE) {
				canTriggerCollision = false;

				if (appearance.Skin.HasAttribute(Attribute.bouncing)) {
					// Only the horizontal direction of the impulse is kept, scaled to the skin
					// multiplier; a purely vertical impulse gives zero.
					bounceVelocity = Vector3.ProjectOnPlane(collision.impulse, Vector3.up).normalized * DataManager.Instance.Skins.bouncingMultiplier;
				}
				PlayHitSound();
				if (popHit) {
					// Uses only the first contact point of the collision.
					PopHitParticle(collision.contacts[0].point);
				}
				StartCoroutine(resetTriggerCollision());
				MissionsAndAchievementsManager.Instance.OnObstacleHit();
				OnHitObstacle?.Invoke();
			}
		}

		private void CheckFluffyIsInTubeRange() {
			var vec2 = new Vector2(transform.localPosition.x, transform.localPosition.z);

			// For example, local (9, y, 12) has magnitude 15 and already triggers, since the test
			// is inclusive.
			if (vec2.magnitude >= TUBE_RANGE) {
				OnCollideObstacle?.Invoke(ObstacleType.Obstacle);
			}
		}

		private void PopHitParticle(Vector3 hitPoint) {
			collisionFxInstance.transform.position = hitPoint;
			collisionFxInstance.Stop();
			collisionFxInstance.Play();
			collisionAudio.Stop();
			collisionAudio.Play();
		}

		private void OnTriggerEnter(Collider other) {
			// Reports a passed obstacle to missions; the same collider can still carry a Laser or
			// Fire tag.
			if (other.GetComponent<ObstacleAvoidedTrigger>()) {
				var trigger = other.GetComponent<ObstacleAvoidedTrigger>();
				MissionsAndAchievementsManager.Instance.OnAvoidObstacle(trigger.ObstacleType);
			}

			ObstacleType? obstacle = default;

			if (other.gameObject.CompareTag(ObstacleType.Laser.ToString())) {
				obstacle = ObstacleType.Laser;
			} else if (other.gameObject.CompareTag(ObstacleType.Fire.ToString())) {
				obstacle = ObstacleType.Fire;
			}

			if (obstacle != null) {
				OnCollideObstacle?.Invoke(obstacle.Value);
			}
		}

		private IEnumerator resetTriggerCollision() {
			yield return new WaitForSeconds(coolDownTime);
			canTriggerCollision = true;
		}

		/// <summary>
		/// Cheks if the UI is under the pointer (for controls)
		/// </summary>
		private bool IsPointerOverUIObject() {
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

			// A result from any raycaster counts, not only interactive controls.
			return results.Count > 0;
		}

		#endregion MonoBehaviour
	}
}
