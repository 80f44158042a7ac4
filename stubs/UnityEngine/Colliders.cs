// Stand-in for Unity's colliders, Rigidbody, Rigidbody2D, CharacterController and CharacterJoint (UnityEngine): shapes as spheres (a BoxCollider as a box), velocity as plain motion.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get { return owner != null ? owner.GetComponentInParent<Rigidbody>() : null; }
		}

		internal bool Live
		{
			get { return !destroyed && enabled && owner != null && owner.activeInHierarchy; }
		}

		// The object that owns the contact: the Rigidbody's object, else the collider's own.
		internal GameObject Body
		{
			get
			{
				Rigidbody rb = attachedRigidbody;
				return rb != null ? rb.gameObject : owner;
			}
		}

		internal abstract Vector3 LocalCenter { get; }
		internal abstract float LocalRadius { get; }

		internal Vector3 WorldCenter
		{
			get { return transform.TransformPoint(LocalCenter); }
		}

		internal float WorldRadius
		{
			get { return LocalRadius * MaxScale(transform.lossyScale); }
		}

		internal static float MaxScale(Vector3 s)
		{
			return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		// Distance from a point to the shape (0 inside).
		internal virtual float Distance(Vector3 point)
		{
			return Mathf.Max(0f, (point - WorldCenter).magnitude - WorldRadius);
		}

		// Where a ray (unit direction) enters the shape; a ray starting inside does not hit it.
		internal virtual bool RayEntry(Vector3 origin, Vector3 direction, out float distance)
		{
			distance = 0f;
			Vector3 oc = origin - WorldCenter;
			float r = WorldRadius;
			float c = oc.sqrMagnitude - r * r;
			if (c <= 0f) return false;
			float b = Vector3.Dot(oc, direction);
			float disc = b * b - c;
			if (disc < 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			return distance >= 0f;
		}

		internal bool Overlaps(Collider other)
		{
			if (this is BoxCollider && other is BoxCollider)
			{
				return Distance(other.WorldCenter) <= other.WorldRadius && other.Distance(WorldCenter) <= WorldRadius;
			}
			if (other is BoxCollider) return other.Distance(WorldCenter) <= WorldRadius;
			return Distance(other.WorldCenter) <= other.WorldRadius;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return radius; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return 0.5f * Mathf.Max(Mathf.Abs(size.x), Mathf.Max(Mathf.Abs(size.y), Mathf.Abs(size.z))); } }

		// The box itself, in its object's rotation and scale (a flat box makes a ground that rays hit at the right point).
		internal override float Distance(Vector3 point)
		{
			Vector3 local = transform.InverseTransformPoint(point) - center;
			Vector3 half = size * 0.5f;
			var clamped = new Vector3(Mathf.Clamp(local.x, -Mathf.Abs(half.x), Mathf.Abs(half.x)), Mathf.Clamp(local.y, -Mathf.Abs(half.y), Mathf.Abs(half.y)), Mathf.Clamp(local.z, -Mathf.Abs(half.z), Mathf.Abs(half.z)));
			return (point - transform.TransformPoint(clamped + center)).magnitude;
		}

		internal override bool RayEntry(Vector3 origin, Vector3 direction, out float distance)
		{
			distance = 0f;
			Vector3 o = transform.InverseTransformPoint(origin) - center;
			Vector3 d = transform.InverseTransformPoint(origin + direction) - transform.InverseTransformPoint(origin);
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
				float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float h = Mathf.Abs(axis == 0 ? size.x : axis == 1 ? size.y : size.z) * 0.5f;
				if (Mathf.Abs(da) < 1e-9f)
				{
					if (oa < -h || oa > h) return false;
					continue;
				}
				float t1 = (-h - oa) / da, t2 = (h - oa) / da;
				tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
				tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
			}
			if (tMin > tMax || tMin < 0f) return false;
			distance = tMin;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return Mathf.Max(radius, height * 0.5f); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return Mathf.Max(radius, height * 0.5f); } }

		public void Move(Vector3 motion)
		{
			if (enabled && owner.activeInHierarchy) transform.position += motion;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}
	}

	public class Rigidbody2D : Component
	{
		public float angularVelocity;
		public float angularDrag = 0.05f;
		public float inertia = 1f;

		// ForceMode2D.Force: the torque acts for one fixed step; angularVelocity is in degrees per second.
		public void AddTorque(float torque)
		{
			if (inertia > 0f) angularVelocity += torque / inertia * Time.fixedDeltaTime * Mathf.Rad2Deg;
		}

		// Drag slows the spin; below 2 degrees per second the body goes to sleep and stops.
		internal void Step(float dt)
		{
			if (angularVelocity == 0f) return;
			angularVelocity /= 1f + dt * angularDrag;
			if (Mathf.Abs(angularVelocity) < 2f)
			{
				angularVelocity = 0f;
				return;
			}
			transform.Rotate(new Vector3(0f, 0f, angularVelocity * dt), Space.World);
		}
	}

	public class CharacterJoint : Component { }
}
