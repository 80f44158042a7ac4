// Stand-in for Unity's Application and Screen (UnityEngine): the data and save folders of this machine, a fixed screen.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string version = "1.0";

		// The game's shipped data: GAME_DATA_DIR, else the nearest "data" folder above the program.
		public static string dataPath
		{
			get
			{
				string configured = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (!string.IsNullOrEmpty(configured)) return configured;
				foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				{
					for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					{
						string candidate = Path.Combine(dir.FullName, "data");
						if (Directory.Exists(Path.Combine(candidate, "Resources"))) return candidate;
					}
				}
				return Path.Combine(Directory.GetCurrentDirectory(), "data");
			}
		}

		// The save folder: GAME_SAVE_DIR, else a folder under the user's home.
		public static string persistentDataPath
		{
			get
			{
				string configured = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
				string path = !string.IsNullOrEmpty(configured) ? configured
					: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-save");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}
}
