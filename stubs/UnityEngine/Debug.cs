// Stand-in for Unity's Debug (UnityEngine): the game's log, written to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static event Action<string> onLog;

		static void Write(string line)
		{
			Console.WriteLine(line);
			onLog?.Invoke(line);
		}

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
	}
}
