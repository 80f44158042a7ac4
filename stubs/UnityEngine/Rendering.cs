// Stand-in for Unity's renderers, lights, particles and Graphics (UnityEngine): they keep their state; nothing is drawn.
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
		bool playing;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		// Sets the system to t seconds in and leaves it paused.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			playing = false;
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
		{
		}
	}

	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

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
