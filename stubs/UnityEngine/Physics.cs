// Stand-in for Unity's 3D physics queries and contact messages (UnityEngine): each collider is a sphere (a BoxCollider a box), no forces or solving.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The built-in layers and the ones the scripts name; a Host object joins a layer through gameObject.layer = NameToLayer(...).
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Zombie" };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(names, layerName);
		}
	}

	public struct Ray
	{
		Vector3 rayOrigin;
		Vector3 rayDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			rayOrigin = origin;
			rayDirection = direction.normalized;
		}

		public Vector3 origin { get { return rayOrigin; } }
		public Vector3 direction { get { return rayDirection; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;

		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;

		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders(int layerMask)
		{
			var found = new List<Collider>();
			foreach (GameObject go in PlayerLoop.LiveGameObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					if (c is Collider col && col.Live) found.Add(col);
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders(AllLayers).Where(c => c.Distance(position) <= radius).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(new Ray(origin, direction));
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Sorted nearest first; a collider the ray starts inside is not hit (as in Unity).
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
		{
			var hits = new List<RaycastHit>();
			if (ray.direction == Vector3.zero) return hits.ToArray();
			foreach (Collider c in Colliders(DefaultRaycastLayers))
			{
				float t;
				if (c.RayEntry(ray.origin, ray.direction, out t) && t <= maxDistance)
				{
					hits.Add(new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = c });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// A capsule (p0-p1, radius) swept along direction; colliders it overlaps at the start come back with distance 0 and point zero (as in Unity).
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			// An infinite maxDistance sweeps only 100000 units in this stub, while Unity's cast
			// has no such limit.
			float length = float.IsInfinity(maxDistance) ? 100000f : Math.Max(0f, maxDistance);
			foreach (Collider c in Colliders(layerMask))
			{
				Vector3 center = c.WorldCenter;
				float reach = radius + c.WorldRadius;
				Func<float, float> gap = t => SegmentDistance(center, point1 + d * t, point2 + d * t);
				if (gap(0f) <= reach)
				{
					hits.Add(new RaycastHit { point = Vector3.zero, distance = 0f, collider = c });
					continue;
				}
				float lo = 0f, hi = length;
				for (int i = 0; i < 60; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (gap(m1) <= gap(m2)) hi = m2;
					else lo = m1;
				}
				float closest = (lo + hi) * 0.5f;
				if (gap(closest) > reach) continue;
				lo = 0f;
				hi = closest;
				for (int i = 0; i < 40; i++)
				{
					float mid = (lo + hi) * 0.5f;
					if (gap(mid) <= reach) hi = mid;
					else lo = mid;
				}
				Vector3 onAxis = ClosestOnSegment(center, point1 + d * hi, point2 + d * hi);
				Vector3 toAxis = onAxis - center;
				Vector3 point = toAxis == Vector3.zero ? center : center + toAxis.normalized * c.WorldRadius;
				hits.Add(new RaycastHit { point = point, distance = hi, collider = c });
			}
			return hits.ToArray();
		}

		static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float lengthSq = ab.sqrMagnitude;
			if (lengthSq == 0f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSq);
		}

		static float SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
		{
			return (p - ClosestOnSegment(p, a, b)).magnitude;
		}

		// Run by PlayerLoop.Tick after FixedUpdate: bodies and agents move, contact messages go out,
		// then Animators and Animations advance (their clip events fire here).
		internal static void Step(float dt)
		{
			var bodies = new List<Rigidbody>();
			var bodies2D = new List<Rigidbody2D>();
			var agents = new List<NavMeshAgent>();
			var animated = new List<Component>();
			foreach (GameObject go in PlayerLoop.LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c.destroyed) continue;
					if (c is Rigidbody rb) bodies.Add(rb);
					else if (c is Rigidbody2D rb2) bodies2D.Add(rb2);
					else if (c is NavMeshAgent agent) agents.Add(agent);
					else if (c is Animator || c is Animation) animated.Add(c);
				}
			}
			foreach (Rigidbody rb in bodies)
			{
				if (!rb.isKinematic && rb.velocity != Vector3.zero) rb.transform.position += rb.velocity * dt;
			}
			foreach (Rigidbody2D rb in bodies2D) rb.Step(dt);
			foreach (NavMeshAgent agent in agents)
			{
				if (!agent.destroyed && agent.enabled && agent.gameObject.activeInHierarchy) agent.Step(dt);
			}
			Contacts();
			foreach (Component c in animated)
			{
				if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
				if (c is Animator animator && animator.enabled) animator.Step(dt);
				else if (c is Animation animation && animation.enabled) animation.Step(dt);
			}
		}

		// Pairs of live colliders that overlap, where one side has a Rigidbody or is a CharacterController (Unity's rule).
		static void Contacts()
		{
			List<Collider> all = Colliders(AllLayers);
			GameObject[] body = all.Select(c => c.Body).ToArray();
			// A kinematic body counts as moving here, so a kinematic body touching a static
			// collider gets OnCollision messages. Unity's collision matrix never sends those for
			// that pair.
			bool[] moving = all.Select(c => c is CharacterController || c.attachedRigidbody != null).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (body[i] == body[j] || !moving[i] && !moving[j] || !a.Overlaps(b)) continue;
					now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			}
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
			{
				touching.Add(pair);
				Notify(pair.Item1, pair.Item2, "Enter");
			}
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
			{
				touching.Remove(pair);
				if (pair.Item1.Live && pair.Item2.Live) Notify(pair.Item1, pair.Item2, "Exit");
			}
		}

		static void Notify(Collider a, Collider b, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Trigger(a, b, "OnTrigger" + phase);
				Trigger(b, a, "OnTrigger" + phase);
			}
			else
			{
				Send(a.Body, "OnCollision" + phase, new Collision { collider = b, rigidbody = b.attachedRigidbody });
				Send(b.Body, "OnCollision" + phase, new Collision { collider = a, rigidbody = a.attachedRigidbody });
			}
		}

		// A trigger message goes to the collider's object and to its Rigidbody's object when that is another one.
		static void Trigger(Collider self, Collider other, string message)
		{
			GameObject own = self.gameObject;
			GameObject body = self.Body;
			Send(own, message, other);
			if (body != own) Send(body, message, other);
		}

		static void Send(GameObject go, string message, object value)
		{
			if (go != null && go.activeInHierarchy) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
