// Stand-in for UnityEngine (engine modules): physics (Rigidbody, colliders, Physics) with motion by velocity and trigger overlaps only.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct RaycastHit {
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	// What a solid contact reports; the stand-in has no solid contacts, so only a caller builds one.
	public class Collision {
		public Collider collider { get; set; }
		public Vector3 impulse { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public GameObject gameObject { get { return collider ? collider.gameObject : null; } }
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	// Moves its transform by its velocity at each physics step unless kinematic (no gravity: the game sets its
	// bodies' velocities itself). Angular velocity is in radians per second; inertia is taken as one.
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public bool isKinematic;

		public Rigidbody() { Physics.bodies.Add(this); }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) {
			if (isKinematic) return;
			velocity += Change(force, mode);
		}
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) {
			if (isKinematic) return;
			angularVelocity += Change(torque, mode);
		}
		public void AddRelativeTorque(Vector3 torque) { AddRelativeTorque(torque, ForceMode.Force); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }
		Vector3 Change(Vector3 amount, ForceMode mode) {
			switch (mode) {
				case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse: return amount / mass;
				case ForceMode.VelocityChange: return amount;
				default: return amount / mass * Time.fixedDeltaTime;
			}
		}
		/// <summary>
		/// MovePosition and MoveRotation set the transform at once in this stub, while Unity
		/// applies the move to the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 target) { transform.position = target; }
		public void MoveRotation(Quaternion target) { transform.rotation = target; }
		public void ResetInertiaTensor() { }
		/// <summary>
		/// Sleep here only zeroes both velocities, and WakeUp does nothing. The stub keeps no
		/// sleeping state, so the body moves again on the next step once any velocity is set.
		/// </summary>
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { }

		internal void Step(float step) {
			velocity *= Mathf.Max(0f, 1f - drag * step);
			angularVelocity = Vector3.ClampMagnitude(angularVelocity * Mathf.Max(0f, 1f - angularDrag * step), maxAngularVelocity);
			if (velocity != Vector3.zero) transform.position += velocity * step;
			float angle = angularVelocity.magnitude * step * Mathf.Rad2Deg;
			if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		public Collider() { Physics.colliders.Add(this); }

		// The rigidbody on this object or the nearest one above it.
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body) return body;
				}
				return null;
			}
		}

		public Bounds bounds {
			get {
				Physics.Shape s = Physics.ShapeOf(this);
				if (s.isBox) {
					Vector3 e = Vector3.zero;
					for (int i = 0; i < 3; i++) {
						Vector3 axis = s.axes[i] * s.half[i];
						e += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
					}
					return new Bounds(s.center, e * 2f);
				}
				return new Bounds(s.center, Vector3.one * (2f * s.radius));
			}
		}

		// Rays find nothing in the stand-in's world.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			return false;
		}

		internal bool Live { get { return this && enabled && gameObject.activeInHierarchy; } }
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics {
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		// Pairs of colliders now overlapping, in the registry's order (which is stable).
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Rays and sweeps find nothing: the world's solids are blank placeholders.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }

		// One physics step (the frame loop calls it after FixedUpdate): bodies move by their velocity, then
		// OnTriggerEnter / OnTriggerExit go out for trigger overlaps that began or ended.
		public static void Simulate(float step) {
			bodies.RemoveAll(b => !b);
			colliders.RemoveAll(c => !c);
			foreach (Rigidbody body in bodies.ToArray()) {
				if (body && !body.isKinematic && body.gameObject.activeInHierarchy) body.Step(step);
			}

			List<Collider> live = colliders.FindAll(c => c.Live && (c is SphereCollider || c is BoxCollider));
			Dictionary<Collider, Shape> shapes = new Dictionary<Collider, Shape>();
			Dictionary<Collider, Rigidbody> owners = new Dictionary<Collider, Rigidbody>();
			foreach (Collider c in live) {
				shapes[c] = ShapeOf(c);
				owners[c] = c.attachedRigidbody;
			}

			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					Collider a = live[i], b = live[j];
					Rigidbody ra = owners[a], rb = owners[b];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (!ra && !rb) continue;
					if (ra && ra == rb) continue;
					if (!Overlap(shapes[a], shapes[b])) continue;
					(Collider, Collider) pair = (a, b);
					now.Add(pair);
					if (!touching.Contains(pair)) entered.Add(pair);
				}
			}

			List<(Collider, Collider)> left = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) pair in touching) {
				if (now.Contains(pair)) continue;
				// A pair whose collider was destroyed, disabled or deactivated ends silently, as in Unity.
				if (pair.Item1.Live && pair.Item2.Live) left.Add(pair);
			}
			touching.Clear();
			touching.UnionWith(now);

			// Only enter and exit messages go out. Unlike Unity, this stub never sends
			// OnTriggerStay while a pair keeps overlapping, and it never sends any OnCollision
			// message.
			foreach ((Collider, Collider) pair in entered) Notify(pair, "OnTriggerEnter");
			foreach ((Collider, Collider) pair in left) Notify(pair, "OnTriggerExit");
		}

		// Each side hears of the other: on the collider's object and, if elsewhere, on its rigidbody's object.
		static void Notify((Collider, Collider) pair, string message) {
			Send(pair.Item1, pair.Item2, message);
			Send(pair.Item2, pair.Item1, message);
		}
		static void Send(Collider self, Collider other, string message) {
			if (!self || !other) return;
			GameObject own = self.gameObject;
			own.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body && body.gameObject != own && self && other) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		internal struct Shape {
			public bool isBox;
			public Vector3 center;
			public float radius;
			public Vector3[] axes;
			public Vector3 half;
		}

		// The collider's shape in world space, from its transform's position, rotation and lossy scale.
		internal static Shape ShapeOf(Collider c) {
			Transform t = c.transform;
			Vector3 scale = t.lossyScale;
			Quaternion rotation = t.rotation;
			Shape s = new Shape();
			BoxCollider box = c as BoxCollider;
			if (box != null) {
				s.isBox = true;
				s.center = t.position + rotation * Vector3.Scale(box.center, scale);
				Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
				s.half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
				s.axes = new Vector3[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
			} else {
				SphereCollider sphere = c as SphereCollider;
				Vector3 center = sphere != null ? sphere.center : Vector3.zero;
				float radius = sphere != null ? sphere.radius : 0f;
				s.center = t.position + rotation * Vector3.Scale(center, scale);
				s.radius = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			}
			return s;
		}

		static bool Overlap(Shape a, Shape b) {
			if (!a.isBox && !b.isBox) return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
			if (a.isBox && b.isBox) return BoxesOverlap(a, b);
			Shape box = a.isBox ? a : b, sphere = a.isBox ? b : a;
			Vector3 d = sphere.center - box.center, closest = box.center;
			for (int i = 0; i < 3; i++) closest += box.axes[i] * Mathf.Clamp(Vector3.Dot(d, box.axes[i]), -box.half[i], box.half[i]);
			return (sphere.center - closest).sqrMagnitude <= sphere.radius * sphere.radius;
		}

		// Separating-axis test between two oriented boxes.
		static bool BoxesOverlap(Shape a, Shape b) {
			List<Vector3> tests = new List<Vector3>(a.axes);
			tests.AddRange(b.axes);
			foreach (Vector3 u in a.axes) {
				foreach (Vector3 v in b.axes) {
					Vector3 cross = Vector3.Cross(u, v);
					if (cross.sqrMagnitude > 1e-8f) tests.Add(cross.normalized);
				}
			}
			Vector3 d = b.center - a.center;
			foreach (Vector3 axis in tests) {
				if (Mathf.Abs(Vector3.Dot(d, axis)) > Extent(a, axis) + Extent(b, axis)) return false;
			}
			return true;
		}
		static float Extent(Shape s, Vector3 axis) {
			float e = 0f;
			for (int i = 0; i < 3; i++) e += Mathf.Abs(Vector3.Dot(s.axes[i], axis)) * s.half[i];
			return e;
		}
	}
}
