// Stand-in for Unity's physics: rigid bodies with sphere colliders move, fall, bounce off solid
// boxes, spheres and mesh triangles and enter triggers; raycasts hit every enabled collider; 2D
// point queries test box and circle colliders in world XY. Written for the game's needs, not as a
// general physics engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody : Component {
		Vector3 linear, angular;
		internal Vector3 force, torque;
		internal bool sleeping = true;
		internal HashSet<Collider> touching = new HashSet<Collider>(), inside = new HashSet<Collider>();

		public float mass = 1;
		public bool useGravity = true;
		public bool isKinematic;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7;

		// A body at rest stays put until a force or a velocity moves it.
		public Vector3 velocity { get { return linear; } set { linear = value; Wake(); } }
		public Vector3 angularVelocity { get { return angular; } set { angular = value; Wake(); } }
		/// <summary>
		/// The body counts as asleep when velocity, angular velocity and pending force are all
		/// zero. So setting velocity or angularVelocity to zero can put it to sleep here, while in
		/// Unity setting either one wakes the body.
		/// </summary>
		void Wake() { sleeping = linear.sqrMagnitude == 0 && angular.sqrMagnitude == 0 && force.sqrMagnitude == 0; }
		public void AddForce(Vector3 f) { force += f; sleeping = false; }
		public void AddTorque(Vector3 t) { torque += t; sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void Simulate(float dt, Collider[] colliders) {
			var sphere = GetComponent<SphereCollider>();
			var r = sphere != null ? sphere.worldRadius : 0.5f;
			linear += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			angular += torque / (0.4f * mass * r * r) * dt;
			force = torque = Vector3.zero;
			angular = Vector3.ClampMagnitude(angular * Mathf.Clamp01(1 - angularDrag * dt), maxAngularVelocity);
			var steps = Mathf.Max(1, Mathf.CeilToInt(linear.magnitude * dt / (0.25f * r)));
			var h = dt / steps;
			var touched = new HashSet<Collider>();
			var entered = new HashSet<Collider>();
			var resting = false;
			for (var i = 0; i < steps; i++) {
				transform.position += linear * h;
				if (angular.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(angular.magnitude * h * Mathf.Rad2Deg, angular) * transform.rotation;
				if (sphere == null) continue;
				foreach (var c in colliders) {
					if (c.isTrigger || c.gameObject == gameObject || !c.Contact(transform.position, r, out var normal, out var depth) || depth <= 0) continue;
					transform.position += normal * depth;
					var before = linear;
					var into = Vector3.Dot(linear, normal);
					if (into < 0) {
						var tangent = linear - into * normal;
						var bounce = -into > 1 ? -into * Physics.bounciness : 0;
						linear = tangent * (bounce > 0 ? 1 - Physics.friction : Mathf.Clamp01(1 - Physics.rollingFriction * h)) + normal * bounce;
					}
					resting |= normal.y > 0.7f;
					if (touched.Add(c) && !touching.Contains(c)) {
						// Both messages carry the moving body's own velocity from before the
						// contact, whatever the other object is doing; Unity's relativeVelocity is
						// the velocity of the two objects relative to each other.
						c.gameObject.SendMessage("OnCollisionEnter", new Collision(sphere, before), SendMessageOptions.DontRequireReceiver);
						gameObject.SendMessage("OnCollisionEnter", new Collision(c, before), SendMessageOptions.DontRequireReceiver);
					}
				}
				foreach (var t in colliders) {
					if (!t.isTrigger || !t.Contact(transform.position, r, out _, out var depth) || depth < -0.001f) continue;
					if (entered.Add(t) && !inside.Contains(t)) {
						gameObject.SendMessage("OnTriggerEnter", t, SendMessageOptions.DontRequireReceiver);
						t.gameObject.SendMessage("OnTriggerEnter", sphere, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			touching = touched;
			inside = entered;
			if (resting && linear.magnitude < 0.05f) {
				linear = angular = Vector3.zero;
				sleeping = true;
			}
		}
	}

	public class Collision {
		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		internal Collision(Collider collider, Vector3 relativeVelocity) {
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public abstract class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// How deep a sphere reaches into this collider (negative: how far apart) and the direction
		// that pushes it out.
		internal abstract bool Contact(Vector3 center, float radius, out Vector3 normal, out float depth);
		internal abstract bool Raycast(Ray ray, out float distance);
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
		public Vector3 center;
		internal float worldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }

		internal override bool Contact(Vector3 p, float r, out Vector3 normal, out float depth) {
			var d = p - transform.TransformPoint(center);
			normal = d.magnitude > 1e-6f ? d.normalized : Vector3.up;
			depth = worldRadius + r - d.magnitude;
			return true;
		}
		internal override bool Raycast(Ray ray, out float distance) {
			var c = transform.TransformPoint(center);
			var R = worldRadius;
			var m = ray.origin - c;
			var b = Vector3.Dot(m, ray.direction);
			var disc = b * b - (m.sqrMagnitude - R * R);
			distance = disc < 0 ? -1 : -b - Mathf.Sqrt(disc);
			if (distance < 0 && disc >= 0 && m.sqrMagnitude < R * R) distance = 0;
			return distance >= 0;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		public Vector3 center;

		internal override bool Contact(Vector3 p, float r, out Vector3 normal, out float depth) {
			var local = transform.InverseTransformPoint(p) - center;
			var half = size * 0.5f;
			var clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
			if (clamped != local) {
				var d = p - transform.TransformPoint(center + clamped);
				normal = d.normalized;
				depth = r - d.magnitude;
				return true;
			}
			// The center is inside: push out through the nearest face.
			var axis = 0;
			var least = float.MaxValue;
			for (var i = 0; i < 3; i++) {
				var gap = (half[i] - Mathf.Abs(local[i])) * Mathf.Abs(transform.lossyScale[i]);
				if (gap < least) { least = gap; axis = i; }
			}
			var face = Vector3.zero;
			face[axis] = Mathf.Sign(local[axis]);
			normal = transform.TransformDirection(face).normalized;
			depth = r + least;
			return true;
		}
		internal override bool Raycast(Ray ray, out float distance) {
			var o = transform.InverseTransformPoint(ray.origin) - center;
			var d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			var half = size * 0.5f;
			float near = float.MinValue, far = float.MaxValue;
			for (var i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1e-8f) {
					if (Mathf.Abs(o[i]) > half[i]) { distance = -1; return false; }
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			distance = Mathf.Max(near, 0);
			return near <= far && far >= 0;
		}
	}

	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }

		IEnumerable<Vector3[]> Triangles() {
			if (sharedMesh == null) yield break;
			var v = sharedMesh.vertices.Select(transform.TransformPoint).ToArray();
			var t = sharedMesh.triangles;
			for (var i = 0; i + 2 < t.Length; i += 3) yield return new[] { v[t[i]], v[t[i + 1]], v[t[i + 2]] };
		}

		internal override bool Contact(Vector3 p, float r, out Vector3 normal, out float depth) {
			normal = Vector3.up;
			depth = float.MinValue;
			foreach (var tri in Triangles()) {
				var d = p - ClosestPoint(p, tri[0], tri[1], tri[2]);
				if (r - d.magnitude <= depth) continue;
				depth = r - d.magnitude;
				normal = d.magnitude > 1e-6f ? d.normalized : Vector3.Cross(tri[1] - tri[0], tri[2] - tri[0]).normalized;
			}
			return depth > float.MinValue;
		}

		internal override bool Raycast(Ray ray, out float distance) {
			distance = float.MaxValue;
			foreach (var tri in Triangles()) {
				Vector3 e1 = tri[1] - tri[0], e2 = tri[2] - tri[0], p = Vector3.Cross(ray.direction, e2);
				var det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-8f) continue;
				var s = ray.origin - tri[0];
				var u = Vector3.Dot(s, p) / det;
				var q = Vector3.Cross(s, e1);
				var v = Vector3.Dot(ray.direction, q) / det;
				var t = Vector3.Dot(e2, q) / det;
				if (u < 0 || v < 0 || u + v > 1 || t < 0 || t >= distance) continue;
				distance = t;
			}
			return distance < float.MaxValue;
		}

		static Vector3 ClosestPoint(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0 && d2 <= 0) return a;
			var bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0 && d4 <= d3) return b;
			var vc = d1 * d4 - d3 * d2;
			if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
			var cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0 && d5 <= d6) return c;
			var vb = d5 * d2 - d1 * d6;
			if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
			var va = d3 * d6 - d5 * d4;
			if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			var denom = 1 / (va + vb + vc);
			return a + ab * (vb * denom) + ac * (vc * denom);
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		// The material every contact uses: share of the speed into a surface that bounces back,
		// share of the speed along it lost in a bounce, and rolling loss per second.
		public static float bounciness = 0.5f, friction = 0.2f, rollingFriction = 0.8f;

		static Collider[] Colliders() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray(); }

		internal static void Step(float dt) {
			var colliders = Colliders();
			foreach (var body in Object.FindObjectsOfType<Rigidbody>()) {
				if (body.isKinematic || body.sleeping) body.force = body.torque = Vector3.zero;
				else body.Simulate(dt, colliders);
			}
		}

		/// <summary>
		/// This stub tests every enabled collider on every layer; Unity's default layer mask skips
		/// colliders on the Ignore Raycast layer.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity) {
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (var c in Colliders()) {
				if (c.Raycast(ray, out var distance) && distance <= maxDistance && distance < hit.distance)
					hit = new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance) };
			}
			return hit.collider != null;
		}
	}

	public abstract class Collider2D : Component {
		public bool enabled { get; set; } = true;
		public Vector2 offset;
		internal abstract bool OverlapPoint(Vector2 point);
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		/// <summary>
		/// This stub treats the box as aligned with the world axes and ignores the transform's
		/// rotation; Unity tests the point against the rotated box.
		/// </summary>
		internal override bool OverlapPoint(Vector2 p) {
			var c = transform.TransformPoint(offset);
			var s = transform.lossyScale;
			return Mathf.Abs(p.x - c.x) <= Mathf.Abs(size.x * s.x) / 2 && Mathf.Abs(p.y - c.y) <= Mathf.Abs(size.y * s.y) / 2;
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override bool OverlapPoint(Vector2 p) {
			var s = transform.lossyScale;
			return Vector2.Distance(p, transform.TransformPoint(offset)) <= radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
		}
	}

	public static class Physics2D {
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) {
			return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.OverlapPoint(point)).ToArray();
		}
	}
}
