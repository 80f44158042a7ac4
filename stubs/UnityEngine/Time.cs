// Stand-in for Unity's Time (UnityEngine): simulated frame time, advanced by PlayerLoop.Tick.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			// Simulated ticks here; Unity reads the real clock.
			realtimeSinceStartup += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
