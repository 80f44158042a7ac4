// Stand-in for Unity's renderers, lights, particles and Graphics (UnityEngine): renderers and lights keep their state, particles keep none; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material sharedMaterial;

		// No geometry: the bounds sit on the object, as large as its scale.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class ParticleSystem : Component
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, RenderTexture texture, Material mat)
		{
		}
	}

	public enum EventType { Repaint }

	// The immediate-mode GUI event: the stand-in runs OnGUI once a frame, as its repaint.
	public class Event
	{
		static readonly Event repaint = new Event { type = EventType.Repaint };

		public EventType type;

		public static Event current
		{
			get { return repaint; }
		}
	}
}
