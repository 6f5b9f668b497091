// A stand-in for the Unity engine: colliders and the physics queries over the colliders of active
// objects, filtered by layer mask.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public abstract class Collider : Component {
		public bool enabled = true;
		/// <summary>The world-space box the collider fills, for box-shaped colliders.</summary>
		internal abstract Bounds WorldBox { get; }
		/// <summary>Distance from a point to the collider's surface, 0 inside.</summary>
		internal virtual float DistanceTo(Vector3 p) {
			Bounds b = WorldBox;
			Vector3 q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
			return (p - q).magnitude;
		}
		internal virtual bool Intersect(Ray ray, out float distance) {
			Bounds b = WorldBox;
			float tMin = 0, tMax = float.PositiveInfinity;
			distance = 0;
			for (int axis = 0; axis < 3; axis++) {
				float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
				float lo = Axis(b.min, axis), hi = Axis(b.max, axis);
				if (Math.Abs(d) < 1e-9f) {
					if (o < lo || o > hi) {
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) {
					return false;
				}
			}
			distance = tMin;
			return true;
		}
		private static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : (axis == 1 ? v.y : v.z); }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		/// <summary>Axis-aligned in world space, scaled by the transform.</summary>
		internal override Bounds WorldBox {
			get {
				// The box follows the transform's position and scale but not its rotation, unlike
				// Unity, whose box collider turns with its transform.
				Vector3 s = transform.lossyScale;
				Vector3 half = Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
				Vector3 c = transform.position + Vector3.Scale(center, s);
				return new Bounds(c - half, c + half);
			}
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The centre is neither scaled nor rotated and the radius is not scaled, unlike Unity,
		/// which applies the transform's scale and rotation to both.
		/// </summary>
		private Vector3 WorldCenter { get { return transform.position + center; } }
		internal override Bounds WorldBox {
			get { Vector3 r = new Vector3(radius, radius, radius); return new Bounds(WorldCenter - r, WorldCenter + r); }
		}
		internal override float DistanceTo(Vector3 p) { return Math.Max(0, (p - WorldCenter).magnitude - radius); }
		internal override bool Intersect(Ray ray, out float distance) {
			Vector3 m = ray.origin - WorldCenter;
			float b = Vector3.Dot(m, ray.direction);
			float c = m.sqrMagnitude - radius * radius;
			distance = 0;
			if (c > 0 && b > 0) {
				return false;
			}
			float disc = b * b - c;
			if (disc < 0) {
				return false;
			}
			distance = Math.Max(0, -b - (float)Math.Sqrt(disc));
			return true;
		}
	}

	/// <summary>Collides as the box around its mesh's bounds.</summary>
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
		internal override Bounds WorldBox {
			get {
				Bounds local = sharedMesh == null ? new Bounds() : sharedMesh.bounds;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++) {
					Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					Vector3 w = transform.TransformPoint(corner);
					min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
					max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
				}
				return new Bounds(min, max);
			}
		}
	}

	public static class Physics {
		private static IEnumerable<Collider> Colliders(int layerMask) {
			foreach (GameObject go in Host.SceneObjects.ToArray()) {
				if (!go.IsLive || (layerMask & (1 << go.layer)) == 0) {
					continue;
				}
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col != null && !col.isDestroyed && col.enabled) {
						yield return col;
					}
				}
			}
		}

		/// <summary>The nearest hit within distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders(layerMask)) {
				float d;
				// A ray that starts inside a collider hits it here at distance 0, unlike Unity,
				// where a raycast does not detect colliders that contain its origin.
				if (c.Intersect(ray, out d) && d <= distance && (!found || d < hitInfo.distance)) {
					found = true;
					hitInfo.distance = d;
					hitInfo.point = ray.GetPoint(d);
					hitInfo.collider = c;
				}
			}
			return found;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) {
			foreach (Collider c in Colliders(layerMask)) {
				if (c.DistanceTo(position) <= radius) {
					return true;
				}
			}
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask)) {
				if (c.DistanceTo(position) <= radius) {
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// The distance to a convex collider along the segment has one minimum, found by ternary
		/// search.
		/// </summary>
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask) {
			foreach (Collider c in Colliders(layerMask)) {
				float lo = 0, hi = 1;
				for (int i = 0; i < 60; i++) {
					float a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
					if (c.DistanceTo(start + (end - start) * a) <= c.DistanceTo(start + (end - start) * b)) {
						hi = b;
					} else {
						lo = a;
					}
				}
				if (c.DistanceTo(start + (end - start) * lo) <= radius) {
					return true;
				}
			}
			return false;
		}
	}
}
