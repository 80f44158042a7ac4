// Stand-in for Unity's NavMeshAgent (UnityEngine.AI): walks its object in a straight line to the destination; there is no mesh.
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		internal bool hasPath;
		internal Vector3 target;

		// Disabling takes the agent off the mesh and drops its path, as in Unity.
		public new bool enabled
		{
			get { return base.enabled; }
			set
			{
				if (!value) hasPath = false;
				base.enabled = value;
			}
		}

		bool Active(string call)
		{
			if (base.enabled && owner != null && owner.activeInHierarchy) return true;
			Debug.LogError("\"" + call + "\" can only be called on an active agent that has been placed on a NavMesh.");
			return false;
		}

		public bool SetDestination(Vector3 target)
		{
			if (!Active("SetDestination")) return false;
			this.target = target;
			hasPath = true;
			return true;
		}

		public void Move(Vector3 offset)
		{
			if (Active("Move")) transform.position += offset;
		}

		// Run each frame by Physics.Step while the agent is enabled on an active object.
		internal void Step(float dt)
		{
			if (!hasPath) return;
			Vector3 position = transform.position;
			Vector3 toTarget = target - position;
			float distance = toTarget.magnitude;
			if (distance < 1e-4f)
			{
				hasPath = false;
				return;
			}
			float step = Mathf.Min(speed * dt, distance);
			transform.position = position + toTarget / distance * step;
			var flat = new Vector3(toTarget.x, 0f, toTarget.z);
			if (angularSpeed > 0f && flat.sqrMagnitude > 1e-8f)
			{
				Vector3 forward = Vector3.RotateTowards(transform.forward, flat.normalized, angularSpeed * Mathf.Deg2Rad * dt, 0f);
				if (forward != Vector3.zero) transform.rotation = Quaternion.LookRotation(forward);
			}
		}
	}
}
