// Stand-in for Unity's Debug (UnityEngine): the game's log, written to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static event Action<string> onLog;

		static void Write(string line)
		{
			Console.WriteLine(line);
			onLog?.Invoke(line);
		}

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}
}
